using System.IO;

namespace ME.GZip.Core
{
	/// <summary>
	/// Predava volani statickym metodam StreamUtils balicku SharpZipLib.
	/// </summary>
	public sealed class StreamUtils
	{
		private StreamUtils()
		{
		}

		public static void Copy(Stream source, Stream destination, byte[] buffer)
		{
			global::ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(source, destination, buffer);
		}
	}
}
