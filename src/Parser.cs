/*
 * Static helpers for scanning text by position, most taking nPos by ref and moving it past what
 * they consume so calls can be chained over one string; a line break is "\r\n", "\r" or "\n".
 */
namespace ME
{
	using System;

	public class Parser
	{
		
		static public void SkipWhiteSpaces(string strData, ref int nPos)
		{
			while(nPos<strData.Length && Char.IsWhiteSpace(strData[nPos]))
				nPos++;
		}

		static public int FindWhiteSpace(string strData,int nPos)
		{
			while(nPos<strData.Length && !Char.IsWhiteSpace(strData[nPos]))
				nPos++;
			return nPos;
		}

		/// <summary>
		/// The returned text keeps its line break: "ab\r\ncd" from 0 gives "ab\r\n" and leaves nPos
		/// at 4.
		/// </summary>
		static public string GetThisLine(string strData, ref int nPos)
		{
			int		nStart=nPos;

			
			nPos=GetNextLinePosition(strData,nPos);

			return strData.Substring(nStart,nPos-nStart);
		}

		static public void SkipThisLine(string strData, ref int nPos)
		{
			nPos = GetNextLinePosition(strData,nPos);
		}

		/// <summary>
		/// Returns the index just past the first line break at or after nPos, or the string length
		/// if there is none.
		/// </summary>
		static public int GetNextLinePosition(string strData , int nPos)
		{
			int		nLength=strData.Length;

			while(nPos <nLength)
			{
				switch(strData[nPos])
				{
					case '\r':
						if((nPos+1)<nLength	&& strData[nPos+1]=='\n')
							nPos++;
						nPos=nPos+1;
						return nPos;

					case '\n':
						nPos=nPos+1;
						return nPos;

					default:
						nPos++;
						break;
				}
			}
			return nPos;
		}

		/// <summary>
		/// Reads the unsigned integer after the first occurrence of strMatch, e.g. "width: 12px"
		/// with "width:" gives 12; nDefault if strMatch is absent or no digits follow.
		/// </summary>
		static public int GetIntZaTextem(string strData, string strMatch , int nDefault)
		{
			int		n=strData.IndexOf(strMatch);

			if(n>=0)
			{
				n+= strMatch.Length;
				return GetInt32(strData,ref n , nDefault);
			}
			return nDefault;
		}

		/// <summary>
		/// Only whitespace is skipped through nPos; the digits are not consumed. A sign is not
		/// accepted, and a digit run too large for Int32 makes Int32.Parse throw.
		/// </summary>
		static public int GetInt32(string strData, ref int nPos , int nDefault)
		{
			Parser.SkipWhiteSpaces(strData,ref nPos);

			int		nEnd=nPos;

			for(int l=strData.Length ; nEnd<l ; nEnd++)
			{
				if(!Char.IsDigit(strData[nEnd]))
					break;
			}

			if(nEnd == nPos)
				return nDefault;

			string	strInt = strData.Substring(nPos,nEnd-nPos);

			return Int32.Parse(strInt);
		}


		/// <summary>
		/// Leading whitespace is not skipped, so starting on whitespace returns an empty string.
		/// </summary>
		static public string GetThisWord(string strData , ref int nPos)
		{
			int			nLength = strData.Length;
			int			nEnd=nPos;

			for(; nEnd<nLength ; nEnd++)
			{
				if(Char.IsWhiteSpace(strData[nEnd]))
					break;
			}

			string	strWord =strData.Substring(nPos,nEnd-nPos);
					
			nPos = nEnd;

			return strWord;
		}


		static public string GetThisURL(string strData, ref int nPos)
		{
			string	strURL=null;

			// Accepts "url(" in any case, but only when more than five characters remain;
			// "url('a.png') x" yields "'a.png'" before quote trimming, with nPos just past ')'.
			if(strData.Length>(nPos+5) && strData.Substring(nPos,4).ToLower()=="url(")
			{
				int		nStart = nPos;
				
				int		n= strData.IndexOf(')',nPos);

				if(n<0)
				{
					// With no closing ')', the rest of the string is consumed.
					nPos=strData.Length;
					return "";
				}
				
				strURL = strData.Substring(nStart+4,n-nStart-4);

				nPos=n+1;
			}
			else
			{
				int		n = FindWhiteSpace(strData,nPos);

				strURL = strData.Substring(nPos,n-nPos);

				nPos = n;
			}

			strURL= ME.Ut.Text.TrimQuotes(strURL);

			return strURL;
		}

	}
}
