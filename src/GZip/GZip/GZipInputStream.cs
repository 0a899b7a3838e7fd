using System.IO;

namespace ME.GZip.GZip
{
	/// <summary>
	/// Cteni gzip proudu, podtrida tridy balicku SharpZipLib.
	/// </summary>
	public class GZipInputStream : global::ICSharpCode.SharpZipLib.GZip.GZipInputStream
	{
		public GZipInputStream(Stream baseInputStream)
			: base(baseInputStream)
		{
		}
	}
}
