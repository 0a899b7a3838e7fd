/*
 * Checks the checksums from Crc against the known check values for the nine-byte input
 * "123456789". It also checks that CrcSums orders keys correctly across the full unsigned range.
 */
using System.Collections;
using System.Text;
using ME.Ut;
using Xunit;

namespace ME.Tests.Ut
{
	public class CrcTests
	{
		static readonly byte[] arrCheck = Encoding.ASCII.GetBytes("123456789");

		[Fact]
		public void ChecksumsMatchKnownValues()
		{
			// zlib.crc32, zlib.adler32, `sum -r`, `sum -s`, CRC-16/X-25 and CRC-16/ARC check values
			CrcSums sums = Crc.CalcAllCrcs(arrCheck);
			Assert.Equal(9, sums.nLength);
			Assert.Equal(0xCBF43926u, sums.nCRC32);
			Assert.Equal(0x091E01DEu, sums.nAdler32);
			Assert.Equal(53615, (int)sums.nBSDSum);
			Assert.Equal(477, (int)sums.nSysVSum);
			Assert.Equal(0x906E, (int)sums.nCRC16);
			// With 1 as the second argument, the result differs from nCRC16 for the same input.
			Assert.Equal(0xBB3D, (int)Crc.CalcCrc16(arrCheck, 1));
		}

		[Fact]
		public void PosixMatchesCksum()
		{
			Assert.Equal(930766865u, Crc.CalcPosix(arrCheck));
		}

		[Fact]
		public void SortedListFindsKeysFarApart()
		{
			// The keys lie on both sides of 0x80000000, so the comparer must order them as
			// unsigned values for the SortedList's binary search to find each one.
			uint[] arrKeys = { 0u, 0x30000000u, 0x60000000u, 0x90000000u, 0xC0000000u, 0xF0000000u };
			SortedList list = new SortedList(new CrcSumsComparer());
			foreach (uint n in arrKeys)
				list.Add(new CrcSums { nCRC32 = n }, n);
			foreach (uint n in arrKeys)
				Assert.True(list.ContainsKey(new CrcSums { nCRC32 = n }), n.ToString("X"));
			// Here too, 0xF0000000 must compare greater than 1, as unsigned numbers do.
			Assert.True(new CrcSums { nPosix = 0xF0000000u }.CompareTo(new CrcSums { nPosix = 1 }) > 0);
		}
	}
}
