namespace ME.GZip.Checksums
{
	/// <summary>
	/// CRC-32 (polynom 0xEDB88320) po jednotlivych bajtech.
	/// </summary>
	public sealed class Crc32
	{
		private Crc32()
		{
		}

		/// <summary>
		/// Zapocita jeden bajt do prubezneho CRC.
		/// </summary>
		public static uint ComputeCrc32(uint oldCrc, byte value)
		{
			return ME.Ut.Crc.UpdateCrc32(oldCrc, value);
		}
	}
}
