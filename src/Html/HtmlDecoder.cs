/*
 * Turns raw page bytes into a string by choosing a text encoding. GetHTMLInString uses the
 * encoding name it is given. Otherwise it takes the charset of a content-type meta tag, found by a
 * header-only parse of an ASCII reading of the bytes, and failing that, a guess from counting
 * Czech accented letters. The name is cleaned and mapped to an Encoding by
 * GetEncodingFromHtmlName, which folds common misspellings of windows-1250 and falls back to the
 * meta charset or UTF-8 for unknown names. Timers measure the meta tag searches.
 */
using System;
using System.Text;
using System.Web;
using ME.Ut;

namespace ME.Html
{
	public class HtmlDecoder
	{
		private HtmlDecoder ()
		{ }

		public static string GetHTMLInString (byte [] arrData)
		{
			int nCodePage;
			return GetHTMLInString (arrData, null, out nCodePage);
		}
		public static string GetHTMLInString (byte [] arrData, string strEncoding, out int nCodePage)
		{
			nCodePage = 0;
			// Null or empty input returns null, with nCodePage left at 0.
			if (arrData == null || arrData.Length == 0)
				return null;
			// "0" counts as no encoding given.
			if (strEncoding == "0")
				strEncoding = null;
			if (Text.IsEmpty (strEncoding))
			{
				// The ASCII reading is used only to search the markup for a charset; the real
				// decoding happens below with the chosen encoding.
				string strDataAscii = Text.Decode (arrData, Encoding.ASCII);
				strEncoding = GetEncodingFromHTML (strDataAscii);
				if (Text.IsEmpty (strEncoding))
				{
					strEncoding = AutoDetectCoding (arrData);
				}
			}
			if (strEncoding == "en-us")
				strEncoding = "ASCII";
			// A trailing semicolon is dropped, then surrounding white space.
			if (strEncoding.EndsWith (";"))
				strEncoding = strEncoding.Substring (0, strEncoding.Length - 1);
			strEncoding = strEncoding.Trim ();
			Encoding encCur = GetEncodingFromHtmlName (strEncoding, arrData);
			if (encCur != null)
			{
				nCodePage = encCur.CodePage;
				string str = encCur.GetString (arrData);
				// A leading byte order mark character produced by the decoding is removed.
				if (str.Length > 0 && str[0] == (char)0xFEFF )
					str = str.Substring (1);
				return str;
			}
			else
			{
				nCodePage = 0;
				return null;
			}
		}
		private static TimeMeter tmGetEncodingFromHTMLByte = new TimeMeter ("GetEncodingFromHTMLByte");
		/// <summary>
		/// Reads the meta charset from an ASCII reading of the bytes. When the name is missing or
		/// unknown, GetEncoding throws and ASCII is returned instead.
		/// </summary>
		static Encoding GetEncodingFromHTML (byte [] arrData)
		{
			tmGetEncodingFromHTMLByte.Start ();
			string strDataAscii = Text.Decode (arrData, Encoding.ASCII);
			string strEncoding = GetEncodingFromHTML (strDataAscii);
			try
			{
				return Encoding.GetEncoding (strEncoding);
			}
			catch (Exception)
			{
				return Encoding.ASCII;
			}
			finally
			{
				tmGetEncodingFromHTMLByte.End ();
			}
		}
		private static TimeMeter tmGetEncodingFromHTMLString = new TimeMeter ("GetEncodingFromHTMLString");
		/// <summary>
		/// Parses only up to the head or a content-type meta tag, keeping malformed input. It stops
		/// at the first meta tag whose http-equiv is content-type (any case) and whose content is
		/// non-empty, and returns what GetEncodingFromHTMLContent finds there. Without such a tag
		/// it returns null.
		/// </summary>
		public static string GetEncodingFromHTML (string strHTML)
		{
			tmGetEncodingFromHTMLString.Start ();
			Doc doc = new Doc ();
			doc.PreserveIncorrectInput = true;
			doc.LoadJustEncodingOrHeader = true;
			doc.LoadFromString (strHTML);
			string strEncoding = null;
			Element [] arrMetaTags = doc.GetAllElementsOfType ("meta");
			for (int nTag = 0; nTag < arrMetaTags.Length; ++nTag)
			{
				Element elemMetaTag = arrMetaTags [nTag];
				string strHttpEquiv = elemMetaTag.GetAttribute ("http-equiv");
				if (Text.ToLower (strHttpEquiv) != "content-type")
					continue;
				string strContent = elemMetaTag.GetAttribute ("content");
				if (Text.IsNotEmpty (strContent))
				{
					strEncoding = GetEncodingFromHTMLContent (strContent);
					break;
				}
			}
			tmGetEncodingFromHTMLString.End ();
			return strEncoding;
		}

		/// <summary>
		/// Finds "charset" ignoring case, then expects optional white space, '=', and optional
		/// white space. It takes the value up to white space or ';'. For "text/html; charset =
		/// utf-8; x" it returns "utf-8"; with no '=' or an empty value it returns null.
		/// </summary>
		public static string GetEncodingFromHTMLContent (string strContent)
		{
			int nStrLen = strContent.Length;
			int nEnc = Text.IndexOfNoCase ("charset", strContent);
			if (nEnc >= 0)
			{
				nEnc += 7;
				while (nEnc < nStrLen && Char.IsWhiteSpace (strContent [nEnc]))
					nEnc++;
				if (nEnc >= nStrLen || strContent [nEnc] != '=')
					return null;
				nEnc++;
				while (nEnc < nStrLen && Char.IsWhiteSpace (strContent [nEnc]))
					nEnc++;
				int nEncEnd = nEnc;
				while (nEncEnd < nStrLen)
				{
					char cCur = strContent [nEncEnd];
					if (Char.IsWhiteSpace (cCur) || cCur == ';')
					{
						break;
					}
					nEncEnd++;
				}
				if (nEncEnd <= nEnc)
					return null;
				return strContent.Substring (nEnc, nEncEnd - nEnc);
			}
			else
				return null;
		}
		public static Encoding GetEncodingFromHtmlName (string strEncodingName)
		{
			return GetEncodingFromHtmlName (strEncodingName, null);
		}
		public static Encoding GetEncodingFromHtmlName (string strEncodingName, byte [] arrData)
		{
			try
			{
				Encoding enc = null;
				// Quotes are removed, so a quoted name such as "utf-8" in quotes still resolves.
				strEncodingName = strEncodingName.Replace ("\"", "");
				switch (Text.ToLower (strEncodingName))
				{
					case "utf8":
						enc = Encoding.GetEncoding ("UTF-8");
						break;
					case "win-1250":
					case "1250":
					case "windows1250":
					case "window-1250":
					case "cp-1250":
					case "cp1250":
					case "iso-1250":
					case "iso1250":
						enc = Encoding.GetEncoding ("windows-1250");
						break;
					// "no" is resolved from the page's own meta charset when the bytes are given.
					case "no":
						if (arrData != null)
						{
							enc = GetEncodingFromHTML (arrData);
						}
						else
						{
							enc = Encoding.GetEncoding (strEncodingName);
						}
							break;
					default:
						enc = Encoding.GetEncoding (strEncodingName);
						break;
				}
				return enc;
			}
			catch (Exception)
			{
				// An unknown name makes GetEncoding throw. With data, the meta charset (or ASCII)
				// is used; without data, UTF-8.
				if (arrData != null)
					return GetEncodingFromHTML (arrData);
				return Encoding.UTF8;
			}
		}
		/// <summary>
		/// A UTF-8 byte order mark decides at once. Otherwise each candidate's score is the number
		/// of data bytes that are accented letters in that encoding. A tie with UTF-8 goes to
		/// UTF-8, and windows-1250 wins only by beating both others.
		/// </summary>
		public static string AutoDetectCoding (byte [] arrData)
		{
			if (arrData.Length >= 3 && arrData [0] == 0xEF && arrData [1] == 0xBB && arrData [2] == 0xBF)
				return "utf-8";
			int nWin1250 = CountDiacritics (arrData, "windows-1250");
			int nISO88592 = CountDiacritics (arrData, "iso-8859-2");
			int nUtf8 = CountDiacritics (arrData, "utf-8");
			if (nWin1250 > nISO88592)
			{
				if (nWin1250 > nUtf8)
					return "windows-1250";
				else
					return "utf-8";
			}
			else
			{
				if (nISO88592 > nUtf8)
					return "iso-8859-2";
				else
					return "utf-8";
			}
		}
		/// <summary>
		/// Marks in a 256-entry table each byte value that occurs in the accented letters encoded
		/// with the named encoding, then counts the data bytes that hit the table. In UTF-8 these
		/// letters take two bytes each, so both lead and trail bytes are marked.
		/// </summary>
		public static int CountDiacritics (byte [] arrData, string strEncodingName)
		{
			byte [] arrDiac = new byte [256];
			string strDiacritics = "áčďéěíňóřšťůúýžÁČĎÉĚÍŇÓŘŠŤŮÚÝŽ";
			Encoding enc = Encoding.GetEncoding (strEncodingName);
			byte [] arrDiacritics = enc.GetBytes (strDiacritics);
			foreach (byte b in arrDiacritics)
				arrDiac [b] = 1;
			int nCount = 0;
			foreach (byte b in arrData)
				nCount += arrDiac [b];
			return nCount;
		}
	}
}
