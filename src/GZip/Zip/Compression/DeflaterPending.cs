namespace ME.GZip.Zip.Compression
{
	/// <summary>
	/// This class stores the pending output of the Deflater.
	/// </summary>
	public class DeflaterPending : PendingBuffer
	{
		/// <summary>
		/// Fixes the pending buffer at 65536 bytes; the base class gets no other size from here.
		/// </summary>
		public DeflaterPending() : base(global::ICSharpCode.SharpZipLib.Zip.Compression.DeflaterConstants.PENDING_BUF_SIZE)
        {
        }
    }
}
