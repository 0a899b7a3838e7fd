namespace ME.Mime
{
	public class Convert
	{
		/// <summary>
		/// MIME typ souboru podle pripony (s teckou, napr. ".gif").
		/// </summary>
		public static string ExtToMIME(string strExt)
		{
			return System.Web.MimeMapping.GetMimeMapping("a" + strExt);
		}
	}
}
