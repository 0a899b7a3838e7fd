using System;
using System.Security.Cryptography;

namespace ME.GZip.Encryption
{
	/// <summary>
	/// PkzipClassic CryptoTransform for encryption.
	/// </summary>
	class PkzipClassicEncryptCryptoTransform : PkzipClassicCryptoBase, ICryptoTransform
	{
		
		/// <summary>
		/// Initialise a new instance of <see cref="PkzipClassicEncryptCryptoTransform"></see>
		/// </summary>
		/// <param name="keyBlock">The key block to use.</param>
		internal PkzipClassicEncryptCryptoTransform(byte[] keyBlock)
		{
			SetKeys(keyBlock);
		}

		#region ICryptoTransform Members

		/// <summary>
		/// Transforms the specified region of the specified byte array. 
		/// </summary>
		/// <param name="inputBuffer">The input for which to compute the transform.</param>
		/// <param name="inputOffset">The offset into the input byte array from which to begin using data.</param>
		/// <param name="inputCount">The number of bytes in the input byte array to use as data.</param>
		/// <returns>The computed transform.</returns>
		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			// With one-byte blocks the output is always exactly inputCount bytes long.
			byte[] result = new byte[inputCount];

			TransformBlock(inputBuffer, inputOffset, inputCount, result, 0);

			return result;
		}

		/// <summary>
		/// Transforms the specified region of the input byte array and copies 
		/// the resulting transform to the specified region of the output byte array. 
		/// </summary>
		/// <param name="inputBuffer">The input for which to compute the transform.</param>
		/// <param name="inputOffset">The offset into the byte array from which to begin using data.</param>
		/// <param name="inputCount">The number of bytes in the byte array to use as data.</param>
		/// <param name="outputBuffer">The output to which to write the transform.</param>
		/// <param name="outputOffset">The offset into the output byte array from which to begin writing data.</param>
		/// <returns>The number of bytes written.</returns>
		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// The key state carries over between calls, so consecutive blocks must be passed in
			// stream order.
			for (int i = inputOffset; i < inputOffset + inputCount; ++i)
			{
				// The plaintext byte is saved because the keys are advanced with the unencrypted
				// value, not with the ciphertext.
				byte oldbyte = inputBuffer[i];

				// The keystream byte must be taken before UpdateKeys runs; swapping the two calls
				// would produce different ciphertext.
				outputBuffer[outputOffset++] = (byte)(inputBuffer[i] ^ TransformByte());
				UpdateKeys(oldbyte);
			}
			return inputCount;
		}

		/// <summary>
		/// Gets a value indicating whether the current transform can be reused.
		/// </summary>
		public bool CanReuseTransform
		{
			get
			{
				return true;
			}
		}
		
		/// <summary>
		/// Gets the input block size.
		/// </summary>
		public int InputBlockSize
		{
			get
			{
				// Blocks are single bytes, so any input length can be transformed without padding.
				return 1;
			}
		}

		/// <summary>
		/// Gets the output block size.
		/// </summary>
		public int OutputBlockSize
		{
			get
			{
				return 1;
			}
		}

		/// <summary>
		/// Gets a value indicating if multiple blocks can be transformed.
		/// </summary>
		public bool CanTransformMultipleBlocks
		{
			get
			{
				return true;
			}
		}

		#endregion

		#region IDisposable Members
		/// <summary>
		/// Cleanup all resources.
		/// </summary>
		public void Dispose()
		{
			Reset();
		}
		#endregion
	}
}
