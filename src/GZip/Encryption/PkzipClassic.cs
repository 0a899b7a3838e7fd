using System;
using System.Security.Cryptography;

namespace ME.GZip.Encryption
{
	/// <summary>
	/// PkzipClassic embodies the classic or original encyrption facilities used in Pkzip archives.
	/// While it has been superceded by more recent and more sophisticated encryption mechanisms
	/// it is still widely used and forms the basis for traditional Zip encryption.
	/// </summary>
	/// <remarks>
	/// PkzipClassic is implemented as a <see cref="SymmetricAlgorithm"/>, in
	/// order to supply a familiar interface, and to allow it to be used with external
	/// classes.  In most cases its usage will be as a stream transformer
	/// which is not likely to be used directly.
	/// </remarks>
	public abstract class PkzipClassic : SymmetricAlgorithm
	{
		/// <summary>
		/// Generate a key suitable for encryption or decryption based on the contents of seed.
		/// </summary>
		/// <param name="seed">The seed to use.</param>
		/// <returns>Key generated from the input seed.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="seed">seed</paramref> is null.</exception>
		/// <exception cref="ArgumentException"><paramref name="seed">seed</paramref> is zero length.</exception>
		public static byte[] GenerateKeys(byte[] seed)
		{
			if (seed == null)
			{
				throw new ArgumentNullException("seed");
			}

			if (seed.Length == 0)
			{
				throw new ArgumentException("Length is zero", "seed");
			}

			// These three words are the fixed starting state; every key is derived from them and
			// the whole seed.
			uint[] keyValues = new uint[3] { 0x12345678, 0x23456789, 0x34567890 };

			// Each seed byte updates all three keys in order, and each step uses the value just
			// computed by the previous one, so reordering changes the key.
			for (int i = 0; i < seed.Length; ++i)
			{
				keyValues[0] = ME.GZip.Checksums.Crc32.ComputeCrc32(keyValues[0], seed[i]);
				keyValues[1] = (keyValues[1] + (byte)keyValues[0]);
				// Unsigned arithmetic wraps modulo 2^32 in the default unchecked context instead
				// of overflowing.
				keyValues[1] = keyValues[1] * 0x8088405 + 1;
				keyValues[2] = ME.GZip.Checksums.Crc32.ComputeCrc32(keyValues[2], (byte)(keyValues[1] >> 24));
			}

			// The three keys are stored little-endian, four bytes each: a key0 of 0x11223344 gives
			// result[0..3] = 44 33 22 11.
			byte[] result = new byte[12];
			result[0] = (byte)(keyValues[0] & 0xff);
			result[1] = (byte)((keyValues[0] >> 8) & 0xff);
			result[2] = (byte)((keyValues[0] >> 16) & 0xff);
			result[3] = (byte)((keyValues[0] >> 24) & 0xff);
			result[4] = (byte)(keyValues[1] & 0xff);
			result[5] = (byte)((keyValues[1] >> 8) & 0xff);
			result[6] = (byte)((keyValues[1] >> 16) & 0xff);
			result[7] = (byte)((keyValues[1] >> 24) & 0xff);
			result[8] = (byte)(keyValues[2] & 0xff);
			result[9] = (byte)((keyValues[2] >> 8) & 0xff);
			result[10] = (byte)((keyValues[2] >> 16) & 0xff);
			result[11] = (byte)((keyValues[2] >> 24) & 0xff);

			return result;
		}

	}

}
