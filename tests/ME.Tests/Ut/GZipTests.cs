/*
 * Checks that ME.Compression.GZip reverses what the framework's GZipStream produces, both for a
 * byte array and for a file. It also checks that the PKZIP classic key generation and encryption
 * in ME.GZip.Encryption give the same bytes as SharpZipLib's.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace ME.Tests.Ut
{
	public class GZipTests
	{
		static byte[] Gzip(byte[] arrData)
		{
			// The gzip trailer is written only when the GZipStream closes, so the using block must
			// end before ToArray, which still works on a closed MemoryStream.
			MemoryStream ms = new MemoryStream();
			using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress))
				gz.Write(arrData, 0, arrData.Length);
			return ms.ToArray();
		}

		[Fact]
		public void DecompressBytesAndFile()
		{
			// 5000 repeated chars compress well, and the tail "konec" shows that the end of the
			// data is not lost.
			byte[] arrText = Encoding.UTF8.GetBytes(new string('x', 5000) + "konec");
			byte[] arrGz = Gzip(arrText);
			Assert.Equal(arrText, ME.Compression.GZip.Decompress(arrGz));

			string strSrc = Path.GetTempFileName(), strTgt = strSrc + ".out";
			try
			{
				System.IO.File.WriteAllBytes(strSrc, arrGz);
				ME.Compression.GZip.Decompress(strSrc, strTgt);
				Assert.Equal(arrText, System.IO.File.ReadAllBytes(strTgt));
			}
			finally
			{
				System.IO.File.Delete(strSrc);
				System.IO.File.Delete(strTgt);
			}
		}

		[Fact]
		public void PkzipKeysAndEncryptionMatchSharpZipLib()
		{
			// the NuGet package's own PKZIP classic code is the reference
			byte[] arrPassword = Encoding.ASCII.GetBytes("heslo123");
			byte[] arrKey = ME.GZip.Encryption.PkzipClassic.GenerateKeys(arrPassword);
			Assert.Equal(ICSharpCode.SharpZipLib.Encryption.PkzipClassic.GenerateKeys(arrPassword), arrKey);

			// The encryptor type is not public, so it is found by name and created through its
			// non-public constructor, which takes the key.
			Type t = typeof(ME.GZip.Encryption.PkzipClassic).Assembly.GetType("ME.GZip.Encryption.PkzipClassicEncryptCryptoTransform");
			ICryptoTransform enc = (ICryptoTransform)Activator.CreateInstance(t, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { arrKey }, null);
			ICryptoTransform reference = new ICSharpCode.SharpZipLib.Encryption.PkzipClassicManaged().CreateEncryptor(arrKey, null);
			byte[] arrPlain = Encoding.ASCII.GetBytes("Tajna zprava pro zip archiv");
			byte[] arrOut = new byte[arrPlain.Length];
			// The 27-byte text goes in as 10 bytes and then 17, so the key state must carry over
			// between calls to match the reference, which encrypts it all in one call.
			enc.TransformBlock(arrPlain, 0, 10, arrOut, 0);
			Array.Copy(enc.TransformFinalBlock(arrPlain, 10, arrPlain.Length - 10), 0, arrOut, 10, arrPlain.Length - 10);
			Assert.Equal(reference.TransformFinalBlock(arrPlain, 0, arrPlain.Length), arrOut);
		}
	}
}
