namespace ME.GZip.Zip.Compression
{
	/// <summary>
	/// Buffer cekajiciho vystupu, podtrida tridy balicku SharpZipLib.
	/// </summary>
	public class PendingBuffer : global::ICSharpCode.SharpZipLib.Zip.Compression.PendingBuffer
	{
		public PendingBuffer(int bufferSize)
			: base(bufferSize)
		{
		}
	}
}
