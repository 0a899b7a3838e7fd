/*
 * Static random helpers sharing one System.Random instance, plus a 22-character identifier built
 * from a new GUID.
 */
using System;

namespace ME.Ut
{
    public class Random
    {
        private static System.Random rand = new System.Random();

        private Random() { }
        public static int RandomInt(int nMin, int nMax)
        {
            System.Diagnostics.Debug.Assert(nMin < nMax);
            int nRandom = rand.Next();
            // Both bounds are inclusive: for 3..5, nWide is 3, the remainder is 0..2 and the
            // result 3..5.
            int nWide = nMax - nMin + 1;
            nRandom = nRandom % nWide;
            return nMin + nRandom;
        }

        public static int RandomInt()
        {
            return rand.Next();
        }

        public static string RandomStr()
        {
            return Convert.ToString(RandomInt());
        }

        public static string GenerateUniqueID()
        {
            string strGUID = Convert.ToString(Guid.NewGuid());
            // Odstrán pomlčky //
            strGUID = strGUID.Replace("-", "");
            // The 32 hex digits left after removing dashes give 16 bytes, whose Base64 form is 24
            // characters ending in two '=' padding.
            byte[] arrBytes = DataConversion.HexToBytes(strGUID);
            string strB64 = Convert.ToBase64String(arrBytes);

            // Replace base64 character / //
            // RFC4648 says, that unix filesystem safe version of base64 should use _ instead of /
            strB64 = strB64.Replace("/", "_");

            // Keeping 22 characters drops that padding.
            string strUniqID = strB64.Substring(0, 22);
            // Odstrán = konec //
            return strUniqID;
        }
    }
}
