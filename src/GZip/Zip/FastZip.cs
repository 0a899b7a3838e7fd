namespace ME.GZip.Zip
{
	/// <summary>
	/// Jednoduche baleni a rozbalovani zip souboru, podtrida tridy balicku SharpZipLib.
	/// </summary>
	public class FastZip : global::ICSharpCode.SharpZipLib.Zip.FastZip
	{
	}
}
