using ME.Ut;

namespace ME.Http
{
	/// <summary>
	/// Jedno pole formulare PostData.
	/// </summary>
	public class PostNameValue
	{
		private string strName;
		private string strValue;
		private string strType = null;
		private string strTagName = null;
		private bool bDisabled = false;
		private string strServerPath = null;
		private byte[] arrFileData = null;
		private ME.Html.Element elem = null;

		public PostNameValue(string strName, string strValue)
		{
			this.strName = strName;
			this.strValue = strValue;
		}

		/// <summary>
		/// Jmeno, typ a tag prevezme z elementu formulare.
		/// </summary>
		public PostNameValue(ME.Html.Element elem)
		{
			this.elem = elem;
			strName = elem["name"];
			strType = elem["type"];
			strTagName = elem.TagName;
		}

		public string Name
		{
			get { return strName; }
		}

		public string Value
		{
			get { return strValue; }
			set { strValue = value; }
		}

		public string Type
		{
			get { return strType; }
		}

		public string TagName
		{
			get { return strTagName; }
		}

		public bool Disabled
		{
			get { return bDisabled; }
			set { bDisabled = value; }
		}

		/// <summary>
		/// Cesta souboru, ktera se posle serveru jako jeho jmeno.
		/// </summary>
		public string ServerPath
		{
			get { return strServerPath; }
			set { strServerPath = value; }
		}

		public byte[] FileData
		{
			get { return arrFileData; }
			set { arrFileData = value; }
		}

		public ME.Html.Element Element
		{
			get { return elem; }
		}

		/// <summary>
		/// Pole se odesle: neni zakazane, ma jmeno a neni tlacitko reset ani button.
		/// </summary>
		public bool CanBePosted
		{
			get
			{
				if (bDisabled || Text.IsEmpty(strName)) return false;
				switch (Text.ToLower(strType))
				{
					case "reset":
					case "button":
						return false;
				}
				return true;
			}
		}
	}
}
