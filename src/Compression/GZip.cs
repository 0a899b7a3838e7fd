/*
 * Decompresses gzip data, either from one file into another or from a byte array into a new byte
 * array. Both paths wrap the source in a GZipInputStream and pipe it through a 4096-byte buffer
 * with StreamUtils.Copy. The nested using blocks dispose the output before the input, so the
 * target is closed before the method returns.
 */
using System.IO;

namespace ME.Compression
{
    public class GZip
    {
        public static void Decompress(string strSourceFilePath, string strTargetFilePath)
        {
            //creates a compressed GZip.GZipInputStream  for the file to be decompressed.
            using (Stream inStream = new ME.GZip.GZip.GZipInputStream(File.OpenRead(strSourceFilePath)))
            {
                //creates a FileStream for the decompressed target file.

                using (FileStream outStream = File.Create(strTargetFilePath))
                {
                    // The buffer size only bounds how much is moved per step; the whole stream is
                    // copied regardless of its size.
                    byte[] buf = new byte[4096];
                    ME.GZip.Core.StreamUtils.Copy(
                        inStream, //compressed gzip stream
                        outStream, //a filestream for the target file
                        buf //buffer used for piping between the input and output streams
                    );
                }
            }
        }

        public static byte[] Decompress(byte[] arrSrc)
        {
            //creates a compressed GZip.GZipInputStream  for the data
            using (Stream inStream = new ME.GZip.GZip.GZipInputStream(new MemoryStream(arrSrc, 0, arrSrc.Length, false, false)))
            {
                //create MemoryStream
                using (MemoryStream outStream = new MemoryStream())
                {
                    byte[] buf = new byte[4096];
                    ME.GZip.Core.StreamUtils.Copy(
                        inStream,  //compressed gzip stream
                        outStream, //MemoryStream
                        buf //buffer used for piping between the input and output streams
                    );

                    // After copying, the output position is at the end, so the stream is rewound
                    // before reading. Length bytes then fill arrData exactly; for example, 10000
                    // decompressed bytes give a 10000-byte array.
                    byte[] arrData = new byte[outStream.Length];
                    outStream.Seek(0, SeekOrigin.Begin);
                    outStream.Read(arrData, 0, arrData.Length);
                    return arrData;
                }
            }
        }

    }
}
