namespace ME.Html.Interface
{
	/// <summary>
	/// Prevod URL pri prepisu odkazu (Doc.TranslateURL); predava ho volajici.
	/// </summary>
	public interface ITranslateURL
	{
		string Translate(string strURL, object obj);
	}
}
