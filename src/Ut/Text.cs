/*
 * Static helpers for text held as strings, char arrays, byte arrays and StringBuilders. They cover
 * splitting text into lines, sections and words, case-insensitive searching and counting, reading
 * numbers between marker strings, stripping diacritics and joining arrays. Many routines build on
 * one another. Word counting runs through RemoveDiacritics, then GetSeparatedWords, then
 * EqualNoCase. Every delimiter split ends in SplitToSections, and CountStrings and ContainsNC
 * search through IndexOfNoCase. No state lives between calls, so the routines can be called in any
 * order.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Text;
using ME.Html;

namespace ME.Ut
{
	/// <summary>
	/// Every member is static and the constructor is private, so the class only groups functions
	/// and is never instantiated from outside.
	/// </summary>
	public class Text
	{
		private Text ()
		{
		}

		/// <summary>
		/// "\r\n" is replaced first so a Windows break becomes one &lt;br&gt; rather than two; for
		/// example "a\r\nb\rc\nd" becomes "a&lt;br&gt;b&lt;br&gt;c&lt;br&gt;d".
		/// </summary>
		public static string CRLFtoBR ( string strText )
		{
			if( strText == null ) return null;
			strText = strText.Replace( "\r\n", "<br>" );
			strText = strText.Replace( "\r", "<br>" );
			strText = strText.Replace( "\n", "<br>" );
			return strText;
		}

		/// <summary>
		/// The text is split with SplitToWords and rejoined with single spaces, so punctuation and
		/// the spacing between words are lost. For example "Hello, world! hello" with "HELLO" gives
		/// "world".
		/// </summary>
		public static string RemoveWordNoCase(string strText, string strWordToRemove)
		{
			string[] arrWords = SplitToWords(strText);
			arrWords = RemoveWordNoCase(arrWords, strWordToRemove);
			return ArrayToText(arrWords, " ");
		}

		/// <summary>
		/// Every case-insensitive match is dropped and the remaining words keep their order; a word
		/// that does not occur leaves the array unchanged in content.
		/// </summary>
		public static string[] RemoveWordNoCase(string[] arrWords, string strWordToRemove)
		{
			ArrayList arlResult = new ArrayList();
			foreach(string strWordInArr in arrWords)
			{
				if(EqualNoCase(strWordInArr, strWordToRemove)) continue;
				arlResult.Add(strWordInArr);
			}
			return (string[])arlResult.ToArray(typeof(string));
		}

		/// <summary>
		/// Null, empty and whitespace-only input all give null through IsEmpty; any other text
		/// comes back trimmed.
		/// </summary>
		public static string NullIfEmpty(string strText)
		{
			if(IsEmpty(strText)) return null;
			return strText.Trim();
		}

		/// <summary>
		/// The start index moves right and the end index moves left until each reaches a digit or
		/// letter, and the end never passes the start. For example "--ab1!!" gives start 2, end 4
		/// and the result "ab1". With no letters or digits the start reaches Length and the
		/// substring length works out to 0, so the result is "".
		/// </summary>
		public static string TrimNonLetters(string strText)
		{
			int nStart = 0;
			for(; nStart < strText.Length; nStart++)
			{
				if(IsDigitOrLetter(strText[nStart])) break;
			}
			int nEnd = strText.Length-1;
			for(; nEnd > nStart; nEnd--)
			{
				if(IsDigitOrLetter(strText[nEnd])) break;
			}

			return strText.Substring(nStart, nEnd-nStart + 1);
		}

		/// <summary>
		/// Lowercasing first lets 'A' to 'F' pass the same range test as 'a' to 'f'.
		/// </summary>
		public static bool IsHexadecimal(char c)
		{
			if(char.IsDigit(c)) return true;
			c = char.ToLower(c);
			return 'a' <= c && c <= 'f';
		}

		/// <summary>
		/// Letters map to 10 to 15; for example 'B' lowers to 'b', and 'b' - 'a' + 10 = 11, while
		/// '7' gives 7. Anything IsHexadecimal rejects throws ArgumentException.
		/// </summary>
		public static int GetHexValue(char c)
		{
			if(!IsHexadecimal(c)) throw new ArgumentException();
			if(char.IsDigit(c)) return c - '0';
			return char.ToLower(c) - 'a' + 10;
		}

		public static bool IsDigitOrLetter(char c){ return char.IsDigit(c) || char.IsLetter(c); }

		/// <summary>
		/// The common prefix is trimmed of leading and trailing non-alphanumerics; for example
		/// {"[Report-1]", "[Report-2]"} gives the prefix "[Report-" and then "Report".
		/// </summary>
		public static string GetCommonBeginPure(string[] arrTexts)
		{
			return Text.TrimNonLetters(GetCommonBegin(arrTexts));
		}

		/// <summary>
		/// Each string is compared against the first and the smallest shared length is kept, so the
		/// result is always a prefix of the first string. For example {"abcd", "abx", "abcz"} gives
		/// lengths 2 and 3, so the result is "ab". A null or empty array gives "", and a single
		/// string comes back whole.
		/// </summary>
		public static string GetCommonBegin(string[] arrTexts)
		{
			if(arrTexts == null || arrTexts.Length == 0) return "";
			int nCompareLength = arrTexts[0].Length;
			for(int i=1; i<arrTexts.Length; i++)
			{
				int nCommonLengthI = GetCommonBeginLength(arrTexts[i], arrTexts[0]);
				if(nCommonLengthI < nCompareLength) nCompareLength = nCommonLengthI;
			}
			return arrTexts[0].Substring(0, nCompareLength);
		}

		/// <summary>
		/// Searches from nPos to the end of the array.
		/// </summary>
		public static int IndexOf(byte[] arrText, byte c, int nPos)
		{
			return IndexOf( arrText, c, nPos, arrText.Length-nPos );
		}

		/// <summary>
		/// nLength counts from nPos, so the exclusive end is nPos + nLength; the result is an
		/// absolute index into the array, or -1.
		/// </summary>
		public static int IndexOf(byte[] arrText, byte c, int nPos, int nLength)
		{
			int nConstPos = nPos+nLength;
			while(nPos<nConstPos)
			{
				if(arrText[nPos] == c) return nPos;
				nPos++;
			}
			return -1;
		}

		/// <summary>
		/// Searches from nPos to the end of the array.
		/// </summary>
		public static int IndexOf(char[] arrText, char c, int nPos)
		{
			return IndexOf( arrText, c, nPos, arrText.Length-nPos );
		}
		/// <summary>
		/// Same bounds as the byte version: positions nPos up to nPos + nLength - 1 are checked.
		/// </summary>
		public static int IndexOf(char[] arrText, char c, int nPos, int nLength)
		{
			int nConstPos = nPos+nLength;
			while(nPos<nConstPos)
			{
				if(arrText[nPos] == c) return nPos;
				nPos++;
			}
			return -1;
		}

		public static int IndexOf(char[] arrText, string strMatch)
		{
			return IndexOf(arrText, strMatch, 0);
		}
		/// <summary>
		/// The last candidate start is the array length minus the match length, so the inner loop
		/// never reads past the end. The first character is tested on its own before the rest of
		/// the match.
		/// </summary>
		public static int IndexOf(char[] arrText, string strMatch, int nPos)
		{
			int nMatchLength = strMatch.Length;
			if(strMatch == null || nMatchLength == 0) return -1;
			int nSearchEnd = arrText.Length - strMatch.Length;
			while(nPos <= nSearchEnd)
			{
				if(arrText[nPos] != strMatch[0]) {nPos++; continue;}
				bool bFail = false;
				for(int i=1; i<nMatchLength; i++)
				{
					if(arrText[nPos+i] != strMatch[i])
					{
						bFail = true;
						break;
					}
				}
				if(!bFail) return nPos;
				nPos++;
			}
			return -1;
		}

		/// <summary>
		/// Case-insensitive prefix test at position 0.
		/// </summary>
		public static bool StartsWith_NoCase(string strText, string strMatch){ return StartsWith_NoCase(strText, strMatch, 0); }
		/// <summary>
		/// A match that would run past the end of the text gives false at once, and an empty match
		/// always gives true.
		/// </summary>
		public static bool StartsWith_NoCase(string strText, string strMatch, int nPos)
		{
			int nSrcLength = strText.Length;
			int nMatchLength = strMatch.Length;
			if(nPos+nMatchLength > nSrcLength) return false;
			for(int i=0; i<nMatchLength; i++)
			{
				char c = strText[i+nPos];
				char m = strMatch[i];
				if(c == m) continue; // malá optimalizace i kvůli konverzím, pokud jsou znaky stejné tak není tř řešit změnu velikosti
				if(ToLower(c) != ToLower(m)) return false;
			}
			return true;
		}

		/// <summary>
		/// Same test as the string overload, reading from a char array.
		/// </summary>
		public static bool StartsWith_NoCase(char[] arrText, string strMatch, int nPos)
		{
			int nSrcLength = arrText.Length;
			int nMatchLength = strMatch.Length;
			if(nPos + nMatchLength > nSrcLength) return false;
			for(int i=0; i<nMatchLength; i++)
			{
				char c = arrText[i+nPos];
				char m = strMatch[i];
				if(c == m) continue; // malá optimalizace i kvůli konverzím, pokud jsou znaky stejné tak není tř řešit změnu velikosti
				if(ToLower(c) != ToLower(m)) return false;
			}
			return true;
		}

		/// <summary>
		/// ASCII letters are lowered by arithmetic, for example 'Q' - 'A' + 'a' = 'q'; code points
		/// of 128 and above go to char.ToLower, which follows the current culture.
		/// </summary>
		public static char ToLower(char c)
		{
			if(c < 128)
			{
				if('A' <= c && c <= 'Z') return (char)(c - 'A' + 'a');
				return c;
			}
			return char.ToLower(c);
		}

		/// <summary>
		/// The length check uses the ASCII-encoded length of strMatch. Null data gives false.
		/// </summary>
		public static bool StartsWith(byte[] arrData, string strMatch)
		{
			if(arrData == null) return false;
			byte[] arrMatch = Encoding.ASCII.GetBytes(strMatch);
			int l = arrMatch.Length;
			if(l > arrData.Length) return false;
			for(int i=0; i<l; i++)
			{
				if(arrData[i] != strMatch[i]) return false;
			}
			return true;
		}

		/// <summary>
		/// Period, colon and semicolon count as word boundaries for IndexOfWholeWord, together with
		/// whitespace.
		/// </summary>
		private static bool IsSpecialChar(char c)
		{
			switch(c)
			{
				case '.':
				case ':':
				case ';':
					return true;
			}
			return false;
		}
		/// <summary>
		/// A hit is accepted only when the text starts there or whitespace or a special char comes
		/// before it, and the text ends there or whitespace or a special char comes after it.
		/// Otherwise the search resumes one character later. For example "cat" in "concat cat." is
		/// rejected at 3, where 'n' comes before it, and accepted at 7. Matching is case-sensitive.
		/// </summary>
		public static int IndexOfWholeWord(string strText, string strMatch)
		{
			if(strText == null || strMatch == null) return -1;
			int nPos= 0;

			while( true )
			{
				int nFound = strText.IndexOf(strMatch, nPos);
				nPos = nFound + 1;
				if(nFound < 0) return -1;
				if(nFound > 0 && !Char.IsWhiteSpace( strText[nFound-1] ) && !Text.IsSpecialChar( strText[nFound-1] )) continue;
				int nEndPos = nFound + strMatch.Length;
				if(nEndPos < strText.Length && !Char.IsWhiteSpace( strText[nEndPos] ) && !IsSpecialChar( strText[nEndPos] )) continue;
				return nFound;
			}
		}

		/// <summary>
		/// All breaks are first reduced to "\n" and only then expanded, so an existing "\r\n" is
		/// not doubled. For example "a\rb\nc" becomes "a\r\nb\r\nc".
		/// </summary>
		public static string EnsureCRLF(string strText)
		{
			strText = strText.Replace("\r\n", "\n");
			strText = strText.Replace("\n\r", "\n");
			strText = strText.Replace("\r", "\n");
			strText = strText.Replace("\n", "\r\n");
			return	strText;
		}

		#region Parsování čísel / doubleů

		/// <summary>
		/// The text between the markers must be digits only, with no sign or spaces. Otherwise, or
		/// when a marker is missing, an ExceptionMessage with the caller's message is thrown. A
		/// digit run too long for int makes Convert.ToInt32 throw OverflowException, which is not
		/// wrapped.
		/// </summary>
		public static int ParseIntBetween(string strText, string strStart, string strEnd, string strExceptionMessage)
		{
			string strNumber = ParseStringBetween(strText, strStart, strEnd);
			if(strNumber == null || !IsPureNumber(strNumber)) throw new ExceptionMessage(strExceptionMessage);
			return Convert.ToInt32(strNumber);
		}

		/// <summary>
		/// Dots are turned into commas before decimal.Parse, which reads the number under the
		/// current culture. Any parse failure becomes an ExceptionMessage with the caller's
		/// message.
		/// </summary>
		public static decimal ParseDecimalBetween(string strText, string strStart, string strEnd, string strExceptionMessage)
		{
			string strNumber = ParseStringBetween(strText, strStart, strEnd);
			if(strNumber == null) throw new ExceptionMessage(strExceptionMessage);
			try
			{
				strNumber = strNumber.Replace(".", ",").Trim();
				return decimal.Parse(strNumber);
			}
			catch(Exception)
			{
				throw new ExceptionMessage(strExceptionMessage);
			}
		}

		/// <summary>
		/// strEnd is searched only after the end of the first strStart, so "a[12]b[3]" with "[" and
		/// "]" gives "12". Adjacent markers give "", and either marker missing gives null.
		/// </summary>
		public static string ParseStringBetween(string strText, string strStart, string strEnd)
		{
			int nPos = strText.IndexOf(strStart);
			if(nPos < 0) return null;
			nPos += strStart.Length;
			int nPos2 = strText.IndexOf(strEnd, nPos);
			if(nPos2 < 0) return null;
			return strText.Substring(nPos, nPos2-nPos);
		}

		#endregion

		#region Konvertory Array

		/// <summary>
		/// Two passes: the first sums the lengths so the result is allocated once, the second
		/// copies. Every element must be a non-null byte array or the cast or the Length read
		/// throws. A null list gives an empty array.
		/// </summary>
		public static byte[] ArrayToBin(ArrayList arrInData)
		{
			if(arrInData == null) return new byte[0];

			// nejdříve zjistím velikost
			int nLength = 0;
			foreach(object obj in arrInData)
			{
				byte[] arr = (byte[])obj;
				nLength += arr.Length;
			}

			// pak převedu
			byte[] arrNew = new byte[nLength];
			int nPos = 0;
			foreach(object obj in arrInData)
			{
				byte[] arr = (byte[])obj;
				for(int i=0; i<arr.Length; i++)
				{
					arrNew[nPos++] = arr[i];
				}
			}

			return arrNew;
		}

		/// <summary>
		/// Same two-pass concatenation for strings, with no separator; every element must be a
		/// non-null string.
		/// </summary>
		public static string ArrayToText(ArrayList arrText)
		{
			// nejdříve zjistím velikost
			int nLength = 0;
			foreach(object obj in arrText)
			{
				string str = (string)obj;
				nLength += str.Length;
			}

			// pak převedu
			char[] arrChars = new char[nLength];
			int nPos = 0;
			foreach(object obj in arrText)
			{
				string str = (string)obj;
				str.CopyTo(0, arrChars, nPos, str.Length);
				nPos += str.Length;
			}
			return new string(arrChars);
		}

		/// <summary>
		/// The full size is computed first so all text is copied into one char array. The separator
		/// goes before every element except the first.
		/// </summary>
		public static string ArrayToText(string[] arrText, string strMezi)
		{
			// nejdříve zjistím velikost
			int nLength = 0;
			foreach(string str in arrText)
			{
				nLength += str.Length;
			}
			// Only gaps between elements get a separator; for example {"a", "bb", "c"} with ", "
			// needs 4 + 2 * 2 = 8 chars, giving "a, bb, c".
			if(arrText.Length > 1) nLength += (arrText.Length-1)*strMezi.Length;

			// pak převedu
			char[] arrChars = new char[nLength];
			int nPos = 0, nIndex = 0;
			foreach(string str in arrText)
			{
				if(nIndex++ > 0)
				{
					strMezi.CopyTo(0, arrChars, nPos, strMezi.Length);
					nPos += strMezi.Length;
				}
				str.CopyTo(0, arrChars, nPos, str.Length);
				nPos += str.Length;
			}

			return new string(arrChars);
		}

		#endregion

		#region Nazvy Mesice Dne Dni

		/// <summary>
		/// DayOfWeek numbers Sunday as 0, so the switch starts with Sunday's word; valid DateTime
		/// values never reach the default.
		/// </summary>
		public static string NazevDne(DateTime dtDatum)
		{
			int nDen = (int) dtDatum.DayOfWeek;
			switch(nDen)
			{
				case 0: return "neděle";
				case 1: return "pondělí";
				case 2: return "úterý";
				case 3: return "středa";
				case 4: return "čtvrtek";
				case 5: return "pátek";
				case 6: return "sobota";
				default: throw new ExceptionMessage("Nesmyslné číslo dne v týdnu: " + nDen);
			}
		}

		/// <summary>
		/// Months 1 to 12 map to lowercase names, and any other number throws a plain Exception.
		/// </summary>
		public static string NazevMesice(int nMonth)
		{
			switch(nMonth)
			{
				case 1:	return "leden";
				case 2:	return "únor";
				case 3:	return "březen";
				case 4:	return "duben";
				case 5:	return "květen";
				case 6:	return "červen";
				case 7:	return "červenec";
				case 8:	return "srpen";
				case 9:	return "září";
				case 10: return "říjen";
				case 11: return "listopad";
				case 12: return "prosinec";
				default: throw new Exception("GetMesicName() - špatné číslo měsíce");
			}
		}

		/// <summary>
		/// Same mapping as NazevMesice with a capital first letter; out-of-range months throw.
		/// </summary>
		public static string GetMesicNameBig(int nMonth)
		{
			switch(nMonth)
			{
				case 1:	return "Leden";
				case 2:	return "Únor";
				case 3:	return "Březen";
				case 4:	return "Duben";
				case 5:	return "Květen";
				case 6:	return "Červen";
				case 7:	return "Červenec";
				case 8:	return "Srpen";
				case 9:	return "Září";
				case 10: return "Říjen";
				case 11: return "Listopad";
				case 12: return "Prosinec";
				default: throw new Exception("GetMesicName() - špatné číslo měsíce");
			}
		}

		/// <summary>
		/// Picks a word form by count: 1 gives the first form, 2 to 4 the second, and everything
		/// else, including 0 and negatives, the third.
		/// </summary>
		public static string GetDni(int nDni)
		{
			switch(nDni)
			{
				case 1:		return "den";
				case 2:
				case 3:
				case 4:		return "dny";
				default: return "dní";
			}
		}

		#endregion

		#region Čísla

		/// <summary>
		/// Digits with an optional leading '+' or '-'. A sign alone, such as "-", is not a number.
		/// </summary>
		public static bool IsPureInt(string strText)
		{
			if(strText == null || strText == "") return false;
			for(int i=0; i<strText.Length; i++)
			{
				char chr = strText[i];
				if(char.IsDigit( chr )) continue;
				// A sign is allowed only at index 0. For example "+12" passes, while "1-2" fails
				// when the loop reaches '-'.
				if(i == 0)
				{
					if(chr == '+' || chr == '-') continue;
				}
				return false;
			}
			return char.IsDigit(strText[strText.Length-1]);
		}

		/// <summary>
		/// Stricter than IsPureInt: no sign is allowed, and "" or null gives false. char.IsDigit
		/// also accepts non-ASCII decimal digits.
		/// </summary>
		public static bool IsPureNumber(string strText)
		{
			if(strText == null || strText == "") return false;
			foreach(char chr in strText)
			{
				if(!char.IsDigit( chr )) return false;
			}
			return true;
		}

        /// <summary>
        /// Drops nulls, empty strings and duplicates, and the result comes out sorted by the SortedList ordering.
        /// </summary>
        public static string[] GetUniqueNonEmpty( string[] arrStr )
        {
            SortedList sl = new SortedList();
            foreach( string strStr in arrStr )
            {
                if( strStr == null || strStr == "" ) continue;

                // Indexer assignment overwrites on a repeated key instead of throwing as Add
                // would, which is what removes the duplicates.
                sl[strStr] = strStr;
            }
            return List.KeysToArray( sl, typeof( string ) ) as string[];
        }

        #endregion

        /// <summary>
        /// Null text gives false.
        /// </summary>
        public static bool Contains( string strText, char c )
        {
            if( strText == null ) return false;
            return strText.IndexOf( c ) >= 0;
        }

        /// <summary>
        /// Words are counted by SplitToWords, so null or blank text gives 0.
        /// </summary>
        public static int CountWords( string strText )
        {
            return SplitToWords( strText ).Length;
        }

        /// <summary>
        /// Null and "" count as equal to each other. Anything else is compared exactly, so " " does
        /// not equal "".
        /// </summary>
        public static bool EqualsNotNull( string strA, string strB )
        {
            if( ( strA == null || strA == "" ) && ( strB == null || strB == "" )) return true;
            return strA == strB;
        }

        /// <summary>
        /// Trimming also removes each line's terminator, and lines that are empty or only
        /// whitespace are dropped.
        /// </summary>
        public static string[] SplitToLinesNonEmpty( string strText )
        {
            string[] arrAll = SplitToLines( strText );

            ArrayList arl = new ArrayList();
            foreach( string strRow in arrAll )
            {
                string strNew = strRow.Trim();
                if( strNew.Length > 0 ) arl.Add( strNew );
            }

            return arl.ToArray( typeof( string ) ) as string[];
        }

		/// <summary>
		/// Without trimming, every line still carries its terminator; a line that is only a break
		/// is dropped.
		/// </summary>
		public static string[] SplitToLinesNonEmptyNoTrim(string strText)
		{
			string[] arrAll = SplitToLines(strText);

			ArrayList arl = new ArrayList();
			foreach(string strRow in arrAll)
			{
				// TrimEnd is used only for the test, so the kept row is unchanged. For example
				// "a\r\n\r\nb" keeps "a\r\n" and "b", while a line of spaces is kept.
				if(strRow.TrimEnd('\r', '\n').Length > 0) arl.Add(strRow);
			}

			return arl.ToArray(typeof(string)) as string[];
		}

        /// <summary>
        /// Each line is trimmed in place, so terminators go away, but blank lines stay as "".
        /// </summary>
        public static string[] SplitToLinesTrimAll( string strText )
        {
            string[] arrRows = Text.SplitToLines( strText );
            for( int i = 0; i < arrRows.Length; i++ ) arrRows[i] = arrRows[i].Trim();
            return arrRows;
        }

        /// <summary>
        /// Each returned line keeps its terminator ("\r\n", "\r" or "\n"), and only the last line
        /// may lack one. For example "a\r\nb\n\nc" gives "a\r\n", "b\n", "\n", "c". Text ending in
        /// a break yields no trailing empty line, and "" gives an empty array.
        /// </summary>
        public static string[] SplitToLines( string strText )
        {
            if( strText == null ) return new string[] {};
            ArrayList arl = new ArrayList(); // Nechci používat StringList, aby nevznkalo několik balíků do sebe
            int nStart = 0;
            int i = 0;
            int nLength = strText.Length;
            while( i < nLength )
            {
                while( i < nLength && strText[i] != '\r' && strText[i] != '\n' ) i++;

                if( i < nLength )
                {
                    switch( strText[i] )
                    {
                        case '\r':
                            // "\r\n" is consumed as one terminator, while a lone "\r" also ends a
                            // line.
                            if( i + 1 < nLength && strText[i + 1] == '\n' ) i += 2;
                            else i++;
                            break;
                        case '\n':
                            i++;
                            break;
                    }
                }

                string strRow = strText.Substring( nStart, i - nStart );
                arl.Add( strRow );

                nStart = i;
            }

            return arl.ToArray( typeof( string ) ) as string[];
        }

		/// <summary>
		/// Same line-splitting loop as the string overload, using the StringContent indexer and
		/// Substring. Zero length gives an empty array.
		/// </summary>
		public static StringContent[] SplitToLines(StringContent stcText)
		{
			if(stcText.Length == 0) return new StringContent[]{};
			ArrayList arl = new ArrayList(); // Nechci používat StringList, aby nevznkalo několik balíků do sebe
			int nStart = 0;
			int i = 0;
			int nLength = stcText.Length;
			while( i < nLength )
			{
				while( i<nLength && stcText[i] != '\r' && stcText[i] != '\n') i++;

				if(i < nLength)
				{
					switch(stcText[i])
					{
						case '\r':
							if( i+1 < nLength && stcText[i+1] == '\n' ) i+=2;
							else i++;
							break;
						case '\n':
							i++;
							break;
					}
				}
				StringContent strRow = stcText.Substring( nStart, i - nStart ); 

				arl.Add( strRow );

				nStart = i;
			}

			return arl.ToArray( typeof( StringContent ) ) as StringContent[];
		}

		/// <summary>
		/// The delimiter occurring most often wins, and the first one listed wins ties because the
		/// test is a strict greater-than. For example "a;b;c,d" with ',' and ';' picks ';'.
		/// Debug.Assert is compiled only into debug builds, so an empty list reaches arrDelim[0]
		/// and throws there.
		/// </summary>
		public static string[] SplitToSectionsEx( string strText, params char[] arrDelim  )
		{
			System.Diagnostics.Debug.Assert( arrDelim.Length > 0 );
			char c = arrDelim[0];

			foreach(char cs in arrDelim)
			{
				if(Text.CountChars( strText, cs ) > Text.CountChars( strText, c )) c = cs;
			}

			return Text.SplitToSectionsStr( strText, c );
		}

		/// <summary>
		/// Converts the ArrayList from SplitToSections to a string array.
		/// </summary>
		public static string[] SplitToSectionsStr(string strSrc, char cDelim)
		{
			return SplitToSections(strSrc, cDelim).ToArray(typeof(string)) as string[];
		}
		/// <summary>
		/// Converts the ArrayList from the string-delimiter SplitToSections to a string array.
		/// </summary>
		public static string[] SplitToSectionsStr(string strSrc, string strDelim)
		{
			return SplitToSections(strSrc, strDelim).ToArray(typeof(string)) as string[];
		}

        /// <summary>
        /// A call with a single char binds here rather than to the params overload, because C#
        /// prefers the normal form. Only the comma delimiter with an even, nonzero count of double
        /// quotes gets quote handling; every other case is a plain split.
        /// </summary>
        public static string[] SplitToSectionsEx( string strSrc, char cDelim )
        {
            if( cDelim == ',' )
            {
                // Commas inside quoted spans are swapped for this placeholder char so the split
                // ignores them, and then swapped back.
                char cReplace = (char)0xFFFA;
                int nCount = Text.CountChars( strSrc, '"' );
                if( nCount > 0 && ( nCount % 2 ) == 0 )
                {
                    int nLength = strSrc.Length;
                    char[] arr = new char[nLength];
                    strSrc.CopyTo( 0, arr, 0, nLength );
                    bool bIn = false;
                    for( int i = 0; i < nLength; i++ ) switch( arr[i] )
                        {
                            case '"': bIn = !bIn; break;
                            case ',': if( bIn ) arr[i] = cReplace; break;
                        }
                    strSrc = new string( arr );

                    ArrayList arl = SplitToSections( strSrc, cDelim );
                    for( int i = 0; i < arl.Count; i++ )
                    {
                        // Placeholders turn back into commas and one pair of surrounding quotes is
                        // removed. For example 'x,"a,b",y' gives "x", "a,b", "y".
                        arl[i] = TrimQuotes( ( arl[i] as string ).Replace( cReplace, ',' ) );
                    }

                    return arl.ToArray( typeof( string ) ) as string[];
                }
            }

            return SplitToSections( strSrc, cDelim ).ToArray( typeof( string ) ) as string[];
        }

        /// <summary>
        /// Unlike SplitToSections, every section is kept, including a trailing empty one. For
        /// example "a,,b," gives "a", "", "b", "", because the last search from 5 finds nothing and
        /// Substring(5, 0) adds "". "" gives one empty element.
        /// </summary>
        public static string[] SplitToSectionsAllLines(string strSrc, char cDelim)
        {
            ArrayList arl = new ArrayList();
            if(strSrc == null) return new string[]{};

            int nDelimPos = -1;
            while(nDelimPos < strSrc.Length)
            {
                int nNewStart = nDelimPos + 1;
                nDelimPos = strSrc.IndexOf( cDelim, nNewStart);
                if(nDelimPos < 0) nDelimPos = strSrc.Length;

                string strText = strSrc.Substring(nNewStart, nDelimPos - nNewStart);
                arl.Add(strText.Trim());
            }

            return arl.ToArray(typeof(string)) as string[];
        }

		/// <summary>
		/// Inner empty sections are kept, but the last section is added only when it is non-empty
		/// after trimming. For example "a,,b," gives "a", "", "b", and "" gives an empty list.
		/// Every section is trimmed.
		/// </summary>
		public static ArrayList SplitToSections(string strSrc, char cDelim)
		{
			ArrayList arl = new ArrayList();
			if(strSrc == null) return arl;

			int nDelimPos = -1;
			while(nDelimPos < strSrc.Length)
			{
				int nNewStart = nDelimPos + 1;
				nDelimPos = strSrc.IndexOf( cDelim, nNewStart);
				if(nDelimPos < 0) nDelimPos = strSrc.Length;

				string strText = strSrc.Substring(nNewStart, nDelimPos - nNewStart).Trim();
				if(nDelimPos < strSrc.Length || strText != "") arl.Add(strText);
			}

			return arl;
		}

		public static ArrayList SplitToSections(string strSrc, string strDelim)
		{
			ArrayList arl = new ArrayList();
			if(strSrc == null) return arl;

			// Starting at minus the delimiter length makes the first section begin at index 0; for
			// example "a::b" with "::" gives "a" and "b".
			int nDelimPos = -strDelim.Length;
			while(nDelimPos < strSrc.Length)
			{
				int nNewStart = nDelimPos + strDelim.Length;
				nDelimPos = strSrc.IndexOf( strDelim, nNewStart);
				if(nDelimPos < 0) nDelimPos = strSrc.Length;

				string strText = strSrc.Substring(nNewStart, nDelimPos - nNewStart).Trim();
				if(nDelimPos < strSrc.Length || strText != "") arl.Add(strText);
			}

			return arl;
		}

		/// <summary>
		/// Returns the smallest count over all the words, which is how often the rarest one occurs.
		/// For example "a b a" with {"a", "b"} gives counts 2 and 1, so the result is 1. An empty
		/// word array gives 0.
		/// </summary>
		public static int CountWordsInText(string strText, string[] arrWords, bool bPreserveCase)
		{
			if(arrWords.Length == 0) return 0;
			int nMin = CountWordsInText(strText, arrWords[0], bPreserveCase);
			for(int i=1; i<arrWords.Length; i++)
			{
				int nLast = CountWordsInText(strText, arrWords[i], bPreserveCase);
				if(nLast < nMin) nMin = nLast;
			}
			return nMin;
		}

		/// <summary>
		/// Diacritics are stripped from both the text and the word before splitting, so a word with
		/// accents matches its plain spelling; blank text gives 0.
		/// </summary>
		public static int CountWordsInText(string strText, string strWord, bool bPreserveCase)
		{
			strText = Text.RemoveDiacritics(strText);
			strWord = Text.RemoveDiacritics(strWord);

			if(IsEmpty(strText)) return 0;
			ArrayList arrWords = GetSeparatedWords(strText);
			return CountWordsInList(arrWords, strWord, bPreserveCase);
		}

		/// <summary>
		/// With bPreserveCase the comparison is exact; otherwise EqualNoCase ignores case under the
		/// current culture.
		/// </summary>
		public static int CountWordsInList(ArrayList arrWords, string strWord, bool bPreserveCase)
		{
			int nCount = 0;
			foreach(string strWordInList in arrWords)
			{
				if(bPreserveCase)
				{
					if(strWordInList == strWord) nCount++;
				}
				else
				{
					if(EqualNoCase(strWordInList, strWord)) nCount++;
				}
			}
			return nCount;
		}

		/// <summary>
		/// Separator runs are skipped, and only non-empty runs of other characters become words.
		/// Unlike SplitToWordsArray there is no null check or trim.
		/// </summary>
		public static ArrayList GetSeparatedWords(string strText)
		{
			ArrayList arlWords = new ArrayList();

			int nPos = 0;
			int nLength = strText.Length;
			while(nPos < nLength)
			{
				while(nPos<nLength && IsWordSeparator( strText[nPos] )) nPos++;
				int nStart = nPos;
				while(nPos<nLength && !IsWordSeparator( strText[nPos] )) nPos++;
				if(nPos > nStart)
				{
					string strWord = strText.Substring(nStart, nPos-nStart);
					arlWords.Add(strWord);
				}
			}
			return arlWords;
		}

		public static string[] SplitToWords(string strText)
		{
			return (string[]) SplitToWordsArray(strText).ToArray(typeof(string));
		}

		/// <summary>
		/// Null gives an empty list. The IsNotEmpty guard drops the empty slice that trailing
		/// separators produce. For example "Hi, you-two!" gives "Hi", "you", "two".
		/// </summary>
		public static System.Collections.ArrayList SplitToWordsArray(string strText)
		{
			ArrayList arlSplit = new ArrayList();

			if(strText == null) return new ArrayList();
			strText = strText.Trim();

			int nPos = 0;
			int nLength = strText.Length;
			while(nPos < nLength)
			{
				while(nPos<nLength && IsWordSeparator( strText[nPos] )) nPos++;
				int nStart = nPos;
				while(nPos<nLength && !IsWordSeparator( strText[nPos] )) nPos++;
				string strWord = strText.Substring(nStart, nPos-nStart);
				if(IsNotEmpty( strWord )) arlSplit.Add(strWord);
			}
			return arlSplit;
		}

		/// <summary>
		/// Apostrophes and hyphens split words, so "don't" becomes "don" and "t". Surrogates count
		/// as separators, so characters outside the Basic Multilingual Plane never appear inside
		/// words.
		/// </summary>
		public static bool IsWordSeparator(char c)
		{
			return (	char.IsControl(c)
				||	char.IsSeparator(c)
				||  char.IsSurrogate(c)
				||  char.IsSymbol(c)
				||  char.IsWhiteSpace(c) 
				||  c == ',' || c == '.' || c == ';' || c == ':'
				||  c == '"' || c == '\'' || c == '%' || c == '*' 
				||  c == '$' 
				||	c == '/'
				||  c == '!' || c == '?'
				||  c == '[' || c == ']'
				||  c == '&'
				||	c == '„' // 8222
				||	c == '“' // 8220
				||	c == '«' // 171
				||	c == '»' // 187
				||	c == '•' // 8226
				||	c == '-' // 45
				||	c == '_' // 95
				||	c == '–' // 8211
				||	c == '…' // 8230
				||	c == '('
				||	c == ')'
				);
		}

		/// <summary>
		/// The char array is sized exactly with GetCharCount before the bytes are decoded into it.
		/// </summary>
		public static string Decode(byte[] arrData, Encoding enc)
		{
			char[] arr = new char[enc.GetCharCount(arrData, 0, arrData.Length)];
			enc.GetChars(arrData, 0, arrData.Length, arr, 0);
			return new string(arr);
		}
		/// <summary>
		/// Null becomes "" and any other value passes through.
		/// </summary>
		public static string SureString(string strText)
		{
			return strText != null ? strText : "";
		}

		#region StringBuilder

		/// <summary>
		/// Setting Length pads the new builder with '\0', so the indexer writes that follow stay in
		/// range.
		/// </summary>
		public static StringBuilder NewStringBuilder(StringBuilder sbData)
		{
			int nLength = sbData.Length;
			StringBuilder sb = new StringBuilder(nLength);
			sb.Length = nLength;
			for(int i=0; i<nLength; i++)
			{
				sb[i] = sbData[i];
			}
			return sb;
		}

		/// <summary>
		/// Same presized copy, from a char array.
		/// </summary>
		public static StringBuilder NewStringBuilder(char[] arrData)
		{
			int nLength = arrData.Length;
			StringBuilder sb = new StringBuilder(nLength);
			sb.Length = nLength;
			for(int i=0; i<nLength; i++)
			{
				sb[i] = arrData[i];
			}
			return sb;
		}

		/// <summary>
		/// Searches from position 0.
		/// </summary>
		public static int IndexOf(StringBuilder sbData, string strMatch)
		{
			return IndexOf(sbData, strMatch, 0);
		}


		/// <summary>
		/// Unlike the single-byte overloads, nLength here is an absolute end limit, not a count
		/// from nPos, so the whole array is passed.
		/// </summary>
		public static int IndexOf(byte[] arrData, byte[] arrMatch, int nPos) { return IndexOf(arrData, arrMatch, nPos, arrData.Length); }
		/// <summary>
		/// An nLength beyond the data throws ArgumentException, and a null or empty pattern gives
		/// -1. For example data {1,2,3,2,3}, pattern {2,3} and nPos 2 give nEnd = 3; position 2
		/// fails on 3 != 2 and position 3 matches, so the result is 3.
		/// </summary>
		public static int IndexOf(byte[] arrData, byte[] arrMatch, int nPos, int nLength)
		{
			if(arrMatch == null || arrMatch.Length == 0) return -1;
			if(nLength > arrData.Length) throw new ArgumentException();
			byte bFirst = arrMatch[0];
			int nMatchLength = arrMatch.Length;
			int nEnd = nLength - nMatchLength;
			while(nPos <= nEnd)
			{
				if(arrData[nPos] == bFirst)
				{
					int i=0;
					for(;i<nMatchLength; i++)
					{
						if(arrData[nPos+i] != arrMatch[i]) break;
					}
					if(i == nMatchLength) return nPos;
				}
				nPos++;
			}
			return -1;
		}

		/// <summary>
		/// strMatch[0] is read first, so an empty match throws IndexOutOfRangeException; the last
		/// candidate start is the builder length minus the match length.
		/// </summary>
		public static int IndexOf(StringBuilder sbData, string strMatch, int nPos)
		{
			char cFirst = strMatch[0];
			int nMatchLength = strMatch.Length;
			int nEnd = sbData.Length - nMatchLength;
			while(nPos <= nEnd)
			{
				if(sbData[nPos] == cFirst)
				{
					int i=0;
					for(;i<nMatchLength; i++)
					{
						if(sbData[nPos+i] != strMatch[i]) break;
					}
					if(i == nMatchLength) return nPos;
				}
				nPos++;
			}
			return -1;
		}

		/// <summary>
		/// Linear scan; -1 when the char is absent.
		/// </summary>
		public static int IndexOf(StringBuilder sbData, char c)
		{
			for(int nLength = sbData.Length, i=0; i<nLength; i++)
			{
				if(sbData[i] == c) return i;
			}
			return -1;
		}

		/// <summary>
		/// Scans backwards and returns the position of the last hit, or -1.
		/// </summary>
		public static int LastIndexOf(byte[] arrData, byte[] arrMatch)
		{
			byte bFirst = arrMatch[0];
			int nMatchLength = arrMatch.Length;
			// The scan starts where the whole pattern still fits, so nPos + i stays in range. A
			// pattern longer than the data makes the start negative, and the result is -1.
			int nStart = arrData.Length - nMatchLength;
			for(int nPos = nStart; nPos >= 0; nPos--)
			{
				if(arrData[nPos] == bFirst)
				{
					int i=0;
					for(;i<nMatchLength; i++)
					{
						if(arrData[nPos+i] != arrMatch[i]) break;
					}
					if(i == nMatchLength) return nPos;
				}
			}
			return -1;
		}

		/// <summary>
		/// Backward scan for the last match; an empty match throws at strMatch[0].
		/// </summary>
		public static int LastIndexOf(StringBuilder sbData, string strMatch)
		{
			char cFirst = strMatch[0];
			int nMatchLength = strMatch.Length;
			int nStart = sbData.Length - nMatchLength;
			for(int nPos = nStart; nPos >= 0; nPos--)
			{
				if(sbData[nPos] == cFirst)
				{
					int i=0;
					for(;i<nMatchLength; i++)
					{
						if(sbData[nPos+i] != strMatch[i]) break;
					}
					if(i == nMatchLength) 
					{
						return nPos;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Scans from the last char down to 0.
		/// </summary>
		public static int LastIndexOf(StringBuilder sbData, char c)
		{
			int nStart = sbData.Length;
			for(int nPos = nStart-1; nPos >= 0; nPos--)
			{
				if(sbData[nPos] == c) return nPos;
			}
			return -1;
		}

		/// <summary>
		/// Null builder gives null.
		/// </summary>
		public static string ToString(StringBuilder sbData)
		{
			if(sbData == null) return null;
			return sbData.ToString();
		}


		/// <summary>
		/// Ordinal comparison: a negative value means a sorts before b. When one builder is a prefix
		/// of the other, the shorter one sorts first.
		/// </summary>
		public static int Compare(StringBuilder a, StringBuilder b)
		{
			int nMin = Math.Min(a.Length, b.Length);
			for(int i=0; i<nMin; i++)
			{
				// Returns the difference of the first differing UTF-16 units; for example 'a'
				// against 'c' gives -2, and "ab" against "abc" gives -1 at the length step.
				int nDiff = a[i]- b[i];
				if(nDiff != 0) return nDiff;
			}
			return a.Length - b.Length;
		}


		/// <summary>
		/// Unlike IsEmpty(string), a builder holding only whitespace counts as non-empty here.
		/// </summary>
		public static bool IsEmpty(StringBuilder sbData)
		{
			return sbData == null || sbData.Length == 0;
		}

		/// <summary>
		/// Copies from nPos to the end into a presized builder; the assert runs only in debug
		/// builds.
		/// </summary>
		public static StringBuilder Substring(StringBuilder sbData, int nPos)
		{
			int nLength = sbData.Length - nPos;
			Debug.Assert(nLength >= 0);

			StringBuilder sbNew = new StringBuilder(nLength);
			sbNew.Length = nLength;
			for(int i=0; i<nLength; i++)
			{
				sbNew[i] = sbData[i+nPos];
			}
			return sbNew;
		}

		/// <summary>
		/// Copies nLenght chars from nPos; the assert checks, in debug builds only, that the range
		/// fits.
		/// </summary>
		public static StringBuilder Substring(StringBuilder sbData, int nPos, int nLenght)
		{
			int nLenghtCheck = sbData.Length - nPos;
			Debug.Assert(nLenghtCheck >= 0 && nLenghtCheck >= nLenght );

			StringBuilder sbNew = new StringBuilder(nLenght);
			sbNew.Length = nLenght;
			for(int i=0; i<nLenght; i++)
			{
				sbNew[i] = sbData[i+nPos];
			}
			return sbNew;
		}

		#endregion

		/// <summary>
		/// IndexOfNoCase takes the match first, so strMatch goes first; null or "" on either side
		/// gives false.
		/// </summary>
		public static bool ContainsNC(string strText, string strMatch)
		{
			return IndexOfNoCase(strMatch, strText) >= 0;
		}

		/// <summary>
		/// Returns the text before the first c, or the whole string when c is absent; for example
		/// "key=value" with '=' gives "key". Null and whitespace-only input come back unchanged.
		/// </summary>
		public static string LeftOf(string strSrc, char c)
		{
			if(IsEmpty(strSrc)) return strSrc;
			int nPos = strSrc.IndexOf(c);
			if(nPos < 0) nPos = strSrc.Length;
			return strSrc.Substring(0, nPos);
		}

		/// <summary>
		/// First char upper and the rest lower; for example "hELLO wORLD" gives "Hello world".
		/// Blank input comes back unchanged.
		/// </summary>
		public static string PrvniVelke(string strText)
		{
			if(IsEmpty(strText)) return strText;
			char[] arr = strText.ToCharArray();
			arr[0] = char.ToUpper(arr[0]);
			for(int i=1; i<arr.Length; i++)
			{
				arr[i] = char.ToLower(arr[i]);
			}
			return new string(arr);
		}

        /// <summary>
        /// Parses the first run of digits and ignores any sign; for example "abc 42x7" gives 42 and
        /// "-5" gives 5. No digit throws ExceptionMessage, and a run too long for int makes
        /// int.Parse throw.
        /// </summary>
        public static int GetFirstInt( string strText )
        {
            int nStart = Text.GetFirstDigitPosition( strText );
            if( nStart < 0 ) throw new ExceptionMessage( "Nelze najít číslo v textu: " + strText );

            int nLength = strText.Length;
            int nEnd = nStart;
            for( int i = nStart; i < nLength; i++ )
            {
                if( Char.IsDigit( strText, i ) ) nEnd = i;
                else break;
            }

            return int.Parse( strText.Substring( nStart, nEnd - nStart + 1 ) );
        }

		/// <summary>
		/// Returns -1 for null, whitespace-only text, or text without a digit.
		/// </summary>
		public static int GetFirstDigitPosition(string strSrc)
		{
			if(IsEmpty(strSrc)) return -1;
			int nLength = strSrc.Length;
			for(int i=0; i<nLength; i++)
			{
				if(char.IsDigit(strSrc[i])) return i;
			}
			return -1;
		}


        /// <summary>
        /// True as soon as any char is a digit.
        /// </summary>
        public static bool ContainsDigit( string strSrc )
        {
            foreach( char chr in strSrc ) if( char.IsDigit( chr ) ) return true;
            return false;
        }
        /// <summary>
        /// "" gives true here, while IsPureNumber gives false for "".
        /// </summary>
        public static bool ContainsJustDigits( string strSrc )
        {
            foreach( char chr in strSrc ) if( !char.IsDigit( chr ) ) return false;
            return true;
        }

        /// <summary>
        /// Returns the smallest case-insensitive count among the patterns, or 0 for an empty
        /// pattern array.
        /// </summary>
        public static int CountStrings(string strSrc, string[] arrMatch)
        {
            if(arrMatch.Length == 0) return 0;
            int nDiff = CountStrings(strSrc, arrMatch[0]);
            for(int i=0; i<arrMatch.Length; i++)
            {
                int nDiff2 = CountStrings(strSrc, arrMatch[i]);
                if(nDiff2 < nDiff) nDiff = nDiff2;
            }
            return nDiff;
        }

		/// <summary>
		/// Counts non-overlapping, case-insensitive hits, because each hit skips its own length;
		/// for example "aaaa" with "aa" gives 2. An empty match makes IndexOfNoCase return -1, so
		/// the count is 0.
		/// </summary>
		public static int CountStrings(string strSrc, string strMatch)
		{
			int nPos = 0;
			int nCount = 0;
			while(true)
			{
				nPos = IndexOfNoCase(strMatch, strSrc, nPos);
				if(nPos < 0) return nCount;
				nCount++;
				nPos += strMatch.Length;
			}
		}

        /// <summary>
        /// Each hit resumes one char later; null text gives 0.
        /// </summary>
        public static int CountChars( string strSrc, char ch )
        {
            if( strSrc == null )return 0;

            int nPos = 0;
            int nCount = 0;
            while( true )
            {
                nPos = strSrc.IndexOf( ch, nPos );
                if( nPos < 0 ) return nCount;
                nCount++;
                nPos++;
            }
        }

		/// <summary>
		/// Counts within the half-open range nStart up to nEnd - 1.
		/// </summary>
		public static int CountChars( string strData, char c, int nStart, int nEnd )
		{
			int nCount = 0;
			for(; nStart < nEnd; nStart++)
			{
				if(strData[nStart] == c) nCount++;
			}
			return nCount;
		}

		/// <summary>
		/// Returns '\0' for null or "".
		/// </summary>
		public static char GetLastChar(string strStr)
		{
			if(IsNotEmpty(strStr)) return strStr[strStr.Length-1];
            return '\0';
		}


		/// <summary>
		/// Lowers in place with char.ToLower under the current culture; null is ignored.
		/// </summary>
		public static void ToLowerSelf(StringBuilder sbData)
		{
			if(sbData == null) return;
			for(int nLength = sbData.Length, i=0; i<nLength; i++)
			{
				sbData[i] = char.ToLower(sbData[i]);
			}
		}


		/// <summary>
		/// Returns the same instance when every char is a to z or '/', so "abc/def" skips the
		/// allocation. Any other char, even a digit, goes through string.ToLower.
		/// </summary>
		public static string ToLower(string str)
		{
			if(str == null) return null;

			foreach(char c in str)
			{
				if(('a' <= c && c <= 'z') || c == '/') 
				{
					// malé písmeno nebo lomítko - není třeba převádět
				}
				else
				{
					// jiný znak -> musím převést
					return str.ToLower();
				}
			}
			return str;
		}

		/// <summary>
		/// Builds a new array; null entries stay null.
		/// </summary>
		public static string[] ToUpper(string[] arrStrings)
		{
			string[] arrUpper = new string[arrStrings.Length];
			for(int i=0; i<arrStrings.Length; i++)
			{
				arrUpper[i] = ToUpper(arrStrings[i]);
			}
			return arrUpper;
		}
		public static string ToUpper(string str)
		{
			if(str == null) return null;
			return str.ToUpper();
		}

		/// <summary>
		/// Null, "" and whitespace-only text count as empty.
		/// </summary>
		public static bool IsEmpty(string str)
		{
			return str == null 
				|| str.Length == 0
				|| str.Trim().Length == 0;
		}

		/// <summary>
		/// Not the negation of IsEmpty: " " is both IsEmpty and IsNotEmpty.
		/// </summary>
		public static bool IsNotEmpty(string str)
		{
			return str != null && str.Length > 0;
		}

		/// <summary>
		/// Each listed accented letter maps to its plain letter in the same case. The two
		/// t-with-cedilla cases return the char unchanged, exactly as the default does, and
		/// unlisted letters also pass through.
		/// </summary>
		public static char RemoveDiacritics(char chr)
		{
			switch(chr)
			{
				case 'á': return 'a';
				case 'Á': return 'A';
				case 'é': return 'e';
				case 'É': return 'E';
				case 'í': return 'i';
				case 'Í': return 'I';
				case 'ó': return 'o';
				case 'Ó': return 'O';
				case 'ú': return 'u';
				case 'Ú': return 'U';
				case 'ý': return 'y';
				case 'Ý': return 'Y';

				case 'č': return 'c';
				case 'Č': return 'C';
				case 'ď': return 'd';
				case 'Ď': return 'D';
				case 'ě': return 'e';
				case 'Ě': return 'E';
				case 'ň': return 'n';
				case 'Ň': return 'N';
				case 'ř': return 'r';
				case 'Ř': return 'R';

				case 'š': return 's';
				case 'Š': return 'S';
				case 'ť': return 't';
				case 'Ť': return 'T';
				case 'ů': return 'u';
				case 'Ů': return 'U';
				case 'ž': return 'z';
				case 'Ž': return 'Z';

				case 'Ţ': return chr;

				case 'ţ': return chr;
			}
			return chr;
		}

		/// <summary>
		/// Maps char by char, so the length is kept; null gives null.
		/// </summary>
		public static string RemoveDiacritics(string strText)
		{
			if(strText == null) return strText;
			char[] arr = strText.ToCharArray();
			for(int i=0, nLength = arr.Length; i<nLength; i++)
			{
				arr[i] = RemoveDiacritics(arr[i]);
			}
			return new string(arr);
		}


		public static bool IsSomeSlash(char c)
		{
			return c == '\\' || c == '/';
		}

		/// <summary>
		/// ASCII only: an accented letter is false here, unlike char.IsLetterOrDigit.
		/// </summary>
		public static bool IsAlphaNumeric(char chr)
		{
			return ('a' <= chr && chr <= 'z')
				|| ('A' <= chr && chr <= 'Z')
				|| ('0' <= chr && chr <= '9');
		}

		/// <summary>
		/// Underscores become hyphens before filtering; for example "a_b c!" becomes "a-b c!" and
		/// then "a-bc".
		/// </summary>
		public static string RemoveNonAlphaNumericChars(string strText)
		{
			if(strText == null) return strText;

			strText = strText.Replace('_', '-');

			return RemoveNonAlphaNumericCharsLeaveUnder(strText);
		}

		/// <summary>
		/// ASCII letters, digits and - . / \ _ are kept. Every other distinct char is collected
		/// once in the SortedList and then removed with one Replace per char.
		/// </summary>
		public static string RemoveNonAlphaNumericCharsLeaveUnder(string strText)
		{
			if(strText == null) return strText;

			SortedList slChars = new SortedList();
			foreach(char c in strText)
			{
				switch(c)
				{
					case '-':
					case '.':
					case '/':
					case '\\':
					case '_':
						continue;
					default:
						if(!IsAlphaNumeric(c))
						{
							if(!slChars.ContainsKey(c)) slChars.Add(c, null);
						}
						break;
				}
			}

			foreach(DictionaryEntry de in slChars)
			{
				string strChar = new string((char)de.Key, 1);
				strText = strText.Replace(strChar, "");
			}

			return strText;
		}

		#region Uvozovky

		/// <summary>
		/// Needs at least two chars, with '"' at both ends; "\"\"" counts.
		/// </summary>
		public static bool IsInQuotes(string strText)
		{
			if(strText == null || strText.Length < 2) return false;
			bool bStart = strText[0] == '"';
			bool bEnd = strText[strText.Length-1] == '"';
			return bStart && bEnd;
		}
		public static bool IsInSingleQuotes(string strText)
		{
			if(strText == null || strText.Length < 2) return false;
			bool bStart = strText[0] == '\'';
			bool bEnd = strText[strText.Length-1] == '\'';
			return bStart && bEnd;
		}

		/// <summary>
		/// Removes one pair of matching double or single quotes; mixed ends such as 'x" are left
		/// alone.
		/// </summary>
		public static string TrimQuotes(string strText)
		{
			if(IsInQuotes(strText) || IsInSingleQuotes(strText)) return strText.Substring(1, strText.Length-2);
			return strText;
		}

		#endregion


		/// <summary>
		/// Null counts as ""; for example "abcd" and "abxy" give 2.
		/// </summary>
		public static int GetCommonBeginLength(string strA, string strB)
		{
			if(strA == null) strA = "";
			if(strB == null) strB = "";
			int nMin = Math.Min(strA.Length, strB.Length);
			for(int i=0; i<nMin; i++)
			{
				if(strA[i] != strB[i]) return i;
			}
			return nMin;
		}

		/// <summary>
		/// Walks both strings from the end while the chars match. For example "testing" and "sing"
		/// match 4 chars, nPos stops at 2, and 7 - 1 - 2 = 4. For "abc" and "xbc" it stops at 0,
		/// giving 2.
		/// </summary>
		public static int GetCommonEndLength(string strA, string strB)
		{
			if(strA == null) strA = "";
			if(strB == null) strB = "";
			int nPos = strA.Length-1;
			for(int i=strB.Length-1; nPos >= 0 && i >= 0; nPos--, i--)
			{
				if(strA[nPos] != strB[i]) break;
			}

			return strA.Length-1-nPos;
		}

		/// <summary>
		/// True when any element equals strStr ignoring case.
		/// </summary>
		public static bool ExistsInArrayNoCase(string strStr, string[] arr)
		{
			foreach(string strInArr in arr)
			{
				if(EqualNoCase(strInArr, strStr)) return true;
			}
			return false;
		}

		/// <summary>
		/// string.Compare with ignoreCase follows the current culture; two nulls are equal, and
		/// null never equals a string.
		/// </summary>
		public static bool EqualNoCase(string strA, string strB)
		{
			return string.Compare(strA, strB, true) == 0;
		}

		/// <summary>
		/// Lengths are checked first; chars are compared through the ASCII fast path of
		/// ToLower(char).
		/// </summary>
		public static bool EqualNoCase(StringBuilder sbA, StringBuilder sbB)
		{
			if(sbA.Length != sbB.Length) return false; // musí mít stejnou délku
			int nLength = sbA.Length;
			for(int i=0; i<nLength; i++) if(ToLower(sbA[i]) != ToLower(sbB[i])) return false;
			return true;
		}
		/// <summary>
		/// Same length-first, char-by-char check against a plain string.
		/// </summary>
		public static bool EqualNoCase(StringContent stcA, string strB)
		{
			int nLength = stcA.Length;
			if(nLength != strB.Length) return false; // musí mít stejnou délku
			for(int i=0; i<nLength; i++) if(ToLower(stcA[i]) != ToLower(strB[i])) return false;
			return true;
		}
		/// <summary>
		/// True only for a one-char builder matching c ignoring case.
		/// </summary>
		public static bool EqualNoCase(StringBuilder sbA, char c)
		{
			if(sbA.Length != 1) return false; // musí mít stejnou délku
			return (ToLower(sbA[0]) == ToLower(c));
		}

		/// <summary>
		/// Same result as SureString: null becomes "".
		/// </summary>
		public static string GetNonNullString(string strStr)
		{
			if(strStr != null) return strStr;
			return "";
		}

		/// <summary>
		/// Words are whitespace-separated and the index is zero-based; for example "  one two
		/// three" with index 2 gives "three". An index past the last word, or blank text, gives
		/// null.
		/// </summary>
		public static string GetNthWord(string strSrc, int nWordIdx)
		{
			if(strSrc == null) return null;
			int nLength = strSrc.Length;
			int nStart = SkipWhiteChars( strSrc, 0 );
			while(nWordIdx > 0)
			{
				nStart = SkipNonWhiteChars( strSrc, nStart );
				nStart = SkipWhiteChars( strSrc, nStart );
				if(nStart >= nLength) return null;
				nWordIdx--;
			}
			int nEnd = SkipNonWhiteChars( strSrc, nStart );
			if(nEnd - nStart == 0) return null;
			return strSrc.Substring( nStart, nEnd - nStart );
		}

		/// <summary>
		/// Only null is replaced; "" is returned as is.
		/// </summary>
		public static string SourceOrDefault( string strSource, string strDefault )
		{
			if( strSource != null ) return strSource;
			return strDefault;
		}

		/// <summary>
		/// Removes only space, tab, CR and LF from the start; other Unicode whitespace stays.
		/// </summary>
		public static string TrimStart(string strStr)
		{
			return strStr.TrimStart(new char[]{' ', '\t', '\r', '\n'});
		}
		/// <summary>
		/// Same four chars, trimmed from the end.
		/// </summary>
		public static string TrimEnd(string strStr)
		{
			return strStr.TrimEnd(new char[]{' ', '\t', '\r', '\n'});
		}

		/// <summary>
		/// Null-safe string.Trim, which removes all whitespace, unlike the four-char TrimStart and
		/// TrimEnd.
		/// </summary>
		public static string Trim(string strStr)
		{
			if(strStr != null) 
			{
				strStr = strStr.Trim();
			}
			return strStr;
		}
		

		#region Indexy

		/// <summary>
		/// Returns the first non-whitespace index, or Length.
		/// </summary>
		public static int SkipWhiteChars(string strText, int nIdx)
		{
			Debug.Assert(nIdx >= 0);
			int nLength = strText.Length;
			while(nIdx < nLength && char.IsWhiteSpace(strText, nIdx)) nIdx++;
			return nIdx;
		}
		/// <summary>
		/// Returns the first non-digit index, or Length.
		/// </summary>
		public static int SkipDigits(string strText, int nIdx)
		{
			Debug.Assert(nIdx >= 0);
			int nLength = strText.Length;
			while(nIdx < nLength && Char.IsDigit(strText, nIdx)) nIdx++;
			return nIdx;
		}

		/// <summary>
		/// Returns the first whitespace index, or Length.
		/// </summary>
		public static int SkipNonWhiteChars(string strText, int nIdx)
		{
			Debug.Assert(nIdx >= 0);
			int nLength = strText.Length;
			while(nIdx < nLength && !Char.IsWhiteSpace(strText, nIdx)) nIdx++;
			return nIdx;
		}

		/// <summary>
		/// Returns the index of the nCount-th hit, counting from 1. Each search resumes one char
		/// after the previous hit, so hits may overlap. For example "a.b.c" with "." and 2 gives 3.
		/// nCount 0 gives -1.
		/// </summary>
		public static int FindIndexOfMulti(string strSource, string strMatch, int nCount)
		{
			Debug.Assert(nCount >= 0);
			int nIdx = -1;
			for(int i=0; i<nCount; i++)
			{
				nIdx++;
				nIdx = strSource.IndexOf( strMatch, nIdx );
				if(nIdx < 0) return -1;
			}
			return nIdx;
		}

		#endregion Indexy

		#region From Org.Ut

		/// <summary>
		/// The match comes first and the data second; the search starts at 0.
		/// </summary>
		public static int IndexOfNoCase(string strMatch, string strData)
		{
			return IndexOfNoCase(strMatch, strData, 0);
		}

		/// <summary>
		/// Chars are compared after char.ToUpper under the current culture, and the first char is
		/// tested alone before the full loop. The last candidate start is the data length minus the
		/// match length, and null or "" on either side gives -1.
		/// </summary>
		public static int IndexOfNoCase(string strMatch, string strData, int nStart)
		{
			if(strMatch == null || strMatch == "" || strData == null || strData == "") return -1;
			char cFirst = char.ToUpper(strMatch[0]);
			int nMatchLength = strMatch.Length;
			int nEnd = strData.Length - nMatchLength;
			for(int i=nStart; i<=nEnd; i++)
			{
				if(char.ToUpper(strData[i]) == cFirst)
				{
					int j=0;
					for(; j<nMatchLength; j++)
					{
						if(char.ToUpper(strMatch[j]) != char.ToUpper(strData[i+j]))
							break;
					}
					if(j == nMatchLength)
						return i;
				}
			}
			return -1;
		}

		#endregion
    }
}
