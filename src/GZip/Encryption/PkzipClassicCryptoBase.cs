using System;

namespace ME.GZip.Encryption
{
	/// <summary>
	/// Stav klicu klasickeho sifrovani PKZIP (tri 32bitove klice).
	/// </summary>
	class PkzipClassicCryptoBase
	{
		private uint[] keys;

		/// <summary>
		/// Dalsi bajt proudu klice.
		/// </summary>
		protected byte TransformByte()
		{
			uint temp = ((keys[2] & 0xFFFF) | 2);
			return (byte)((temp * (temp ^ 1)) >> 8);
		}

		/// <summary>
		/// Nastavi klice z 12bajtoveho bloku (PkzipClassic.GenerateKeys).
		/// </summary>
		protected void SetKeys(byte[] keyData)
		{
			if (keyData == null)
				throw new ArgumentNullException("keyData");
			if (keyData.Length != 12)
				throw new InvalidOperationException("Key length is not valid");
			keys = new uint[3];
			for (int i = 0; i < 3; ++i)
				keys[i] = BitConverter.ToUInt32(keyData, i * 4);
		}

		/// <summary>
		/// Posune klice o jeden bajt otevreneho textu.
		/// </summary>
		protected void UpdateKeys(byte ch)
		{
			keys[0] = Checksums.Crc32.ComputeCrc32(keys[0], ch);
			keys[1] = keys[1] + (byte)keys[0];
			keys[1] = keys[1] * 134775813 + 1;
			keys[2] = Checksums.Crc32.ComputeCrc32(keys[2], (byte)(keys[1] >> 24));
		}

		/// <summary>
		/// Zapomene klice.
		/// </summary>
		protected void Reset()
		{
			keys[0] = 0;
			keys[1] = 0;
			keys[2] = 0;
		}
	}
}
