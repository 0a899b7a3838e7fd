using System;
using System.Text;
using System.Globalization;
using System.Diagnostics;
using System.Security.Cryptography;

namespace ME.Ut
{
	/// <summary>
	/// Utility class for managing conversions between ascii, unicode, hex strings and byte[] arrays.
	/// </summary>
	public class DataConversion
	{
		private DataConversion(){}

		//-------
		// UNITS
		//-------
		/// <summary>
		/// Example: ConvertToPoints("1pt", 2); 1
		/// Example: ConvertToPoints("1%", 100); 1
		/// </summary>
		public static decimal ConvertToPoints(string strValAndUnit, decimal defaultVal)
		{
			string strUnit;
			decimal val = Units.ReadNumberAndUnitDecimal(strValAndUnit, out strUnit);
			switch (Text.ToLower(strUnit))
			{
				case "pt": 
					return val;
				case "px":
					// Pixels count 0.75 pt each (96 px to 72 pt): "16px" gives 12.
					return val * 0.75M;
				case "%":
					// Percent is taken of defaultVal, which no other unit uses: "150%" with 12
					// gives 18.
					return val * defaultVal / 100M;
				default:
					// Unknown units give 0 once the assert is compiled out.
					Debug.Assert(false, "Neznámá jednotka");
					return 0M;
			}
		}

		#region CONVERT TO INT AND DECIMAL
		/// <summary>
		/// Fixed culture, so '.' is always the decimal separator. ',' is read as a group separator,
		/// so "1,5" gives 15.
		/// </summary>
		static IFormatProvider providerEnglish = CultureInfo.CreateSpecificCulture("en");
		/// <summary>
		/// For example "1.54" will be converted to 1.54
		/// Function uses CultureInfo.CreateSpecificCulture("en")
		/// so it doesn't mater, what is the current application culture
		/// </summary>
		public static decimal ToDecimal(string strValue)
		{
			return System.Convert.ToDecimal(strValue, providerEnglish);
		}
		#endregion

		//------------
		// ASCII TEXT
		//------------
		public static string ConvertToAscii(string strUnicodeData)
		{
			Encoding encASCII = Encoding.ASCII;
			Encoding encUNICODE = Encoding.Unicode;

			//bUnicode is a byte[] containing our huge unicode string
			byte[] bUNICODE = encUNICODE.GetBytes(strUnicodeData);

			// Chars outside ASCII come out as '?'.
			byte[] arrAscii = System.Text.Encoding.Convert(encUNICODE, encASCII, bUNICODE);

			// Convert the new byte[] into a char[] and then into a string
			// This is a slightly different approach to converting to illustrate
			// the use of GetCharCount/GetChars.
			char[] charASCII = new char[encASCII.GetCharCount(arrAscii, 0, arrAscii.Length)];
			encASCII.GetChars(arrAscii, 0, arrAscii.Length, charASCII, 0);
			return new string(charASCII);
		}

		//------------
		// HEX STRING
		//------------
		public static int HexToInt(string strSrc)
		{
			strSrc = strSrc.Trim();
			int nReturn = 0;
			// No overflow check: more than eight digits wrap, and "FFFFFFFF" gives -1. Empty input
			// gives 0, and a non-hex char throws.
			for (int nCount = strSrc.Length, j = 0; j < nCount; j++)
			{
				nReturn *= 16;
				nReturn += GetValueFromHexChar(strSrc[j]);
			}
			return nReturn;
		}

		/// <summary>
		/// "0123456789ABCDEF"[nummer] výrazně zrychlí druhou polovinu metody.
		/// </summary>
		public static string IntToHex(int nValue, int nNumHexChars)
		{
			char[] arrChars = new char[nNumHexChars];
			// Fills two chars per byte, starting from the right. nNumHexChars must be even, or the
			// index goes below 0. Higher bits are dropped: IntToHex(255, 4) gives "00FF".
			for (int nHexChar = 0; nHexChar < nNumHexChars; nHexChar += 2)
			{
				//NIBBLE 2
				arrChars[nNumHexChars-nHexChar-2] = "0123456789ABCDEF"[(nValue >> 4) & 0x0F];

				//NIBBLE 1
				arrChars[nNumHexChars-nHexChar-1] = "0123456789ABCDEF"[nValue & 0x0F];

				nValue = nValue >> 8;
			}
			return new string(arrChars);
		}
		public static int GetValueFromHexChar(char c)
		{
			if ('0' <= c && c <= '9')
			{	
				return c - '0';
			}
			else if ('A' <= c && c <= 'F')
			{
				return c - 'A' + 10;
			}
			else if ('a' <= c && c <= 'f')
			{
				return c - 'a' + 10;
			}
			else throw new ArgumentException();
		}
		public static byte[] HexToBytes(string strHex)
		{
			if ((strHex.Length & 0x01) == 0x01)
			{
				throw new ArgumentException();
			}
			else
			{
				int nLength = strHex.Length / 2;
				byte[] result = new byte[nLength];
				for (int i=0; i<nLength; i++)
				{
					// High nibble first: "0AFF" gives {0x0A, 0xFF}.
					result[i] = (byte)((16 * GetValueFromHexChar(strHex[2*i]) + GetValueFromHexChar(strHex[2*i+1])));
				}
				return result;
			}
		}
		public static string ToHexByte(int nValue)
		{
			char[] arrChars = new char[2];
			// Only the low 8 bits are used: 300 gives "2C".
			arrChars[0] = "0123456789ABCDEF"[(nValue >> 4) & 0x0F];
			arrChars[1] = "0123456789ABCDEF"[nValue & 0x0F];
			return new string(arrChars);
		}
	}
}
