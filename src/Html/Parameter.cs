/*
 * Holds an attribute's name and value as StringContent views, both set to decode entities when
 * read.
 */
namespace ME.Html
{
	public class Parameter
	{
		StringContent stcName;
		StringContent stcValue;

		public StringContent Name
		{
			get { return stcName; }
			set { stcName = value; }
		}
		public StringContent Value
		{
			get { return stcValue; }
			set { stcValue = value; }
		}
		public Parameter ()
		{
			stcName.ReplaceEntities = true;
			stcValue.ReplaceEntities = true;
		}
	}
}
