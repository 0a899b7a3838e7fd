using System.Collections;
namespace ME.Html
{
	/// <summary>
	/// Summary description for SelectElement.
	/// </summary>
	public class SelectElement: Element
	{
		/// <summary>
		/// Lists the inner text of each option, in the order GetElementsOfType returns them; an
		/// empty array when there are no options.
		/// </summary>
		public string[] OptionNames
		{
			get
			{
				ArrayList coll = new ArrayList();
				foreach( Element elem in GetElementsOfType("option"))
				{
                    coll.Add(elem.InnerText);
				}
				return coll.ToArray(typeof(string)) as string[];
			}
		}
		/// <summary>
		/// Returns the selected option
		/// </summary>
		public string SelectedValue
		{
			get
			{
				Element[] optionElements = GetElementsOfType("option");
				
				foreach( Element opt in optionElements)
				{
					if( opt.HasAttribute("selected"))
						return opt["value"];
				}
			
				// Just select the first option then
				if( optionElements.Length > 0)
					return optionElements[0]["value"];
				else
					return null;
			}
		}
		public SelectElement(Element elemParent, Doc doc) : base("select", elemParent, doc)
		{
			
		}
		/// <summary>
		/// Returns the value specified for an option
		/// </summary>
		public string GetOptionValue( string strName)
		{
			foreach( Element elem in GetElementsOfType("option"))
			{
				if( elem.InnerText == strName)
					return elem["value"];
			}

			return null;
		}
	}
}
