using System.Collections;
using ME.Html;

namespace ME.Ut
{
	/// <summary>
	/// Parser CSS deklaraci "jmeno: hodnota; ...", obdoba Html.Parser.
	/// </summary>
	public class ParserCss
	{
		private ParserCss()
		{
		}

		/// <summary>
		/// Vraci deklarace tela pravidla jako DictionaryEntry (jmeno, hodnota) v poradi ze zdroje.
		/// </summary>
		public static ArrayList GetPropsFromStatBody(string strBody)
		{
			ArrayList arrProps = new ArrayList();
			if (Text.IsEmpty(strBody)) return arrProps;
			StringContent stcBody = new StringContent(strBody);
			Parameter param = new Parameter();
			int nPos = 0;
			while (ParseNextCssAttribute(stcBody, ref param, ref nPos))
			{
				if (param.Name.Length > 0 && param.Value.Length > 0)
					arrProps.Add(new DictionaryEntry((string)param.Name, (string)param.Value));
			}
			return arrProps;
		}

		/// <summary>
		/// Precte jednu deklaraci od nPos a posune nPos za nasledujici ';'. Strednik v uvozovkach
		/// nebo v zavorkach (url(data:...;...)) deklaraci neukoncuje. Vraci false na konci vstupu.
		/// </summary>
		public static bool ParseNextCssAttribute(StringContent stcSrc, ref Parameter param, ref int nPos)
		{
			int nLen = stcSrc.Length;
			while (nPos < nLen && (Html.Parser.IsHtmlWhiteSpace(stcSrc[nPos]) || stcSrc[nPos] == ';'))
				++nPos;
			if (nPos >= nLen)
				return false;
			int nStart = nPos;
			int nColon = -1;
			int nDepth = 0;
			char cQuote = '\0';
			for (; nPos < nLen; ++nPos)
			{
				char c = stcSrc[nPos];
				if (cQuote != '\0')
				{
					if (c == cQuote) cQuote = '\0';
				}
				else if (c == '"' || c == '\'') cQuote = c;
				else if (c == '(') ++nDepth;
				else if (c == ')' && nDepth > 0) --nDepth;
				else if (c == ':' && nColon < 0 && nDepth == 0) nColon = nPos;
				else if (c == ';' && nDepth == 0) break;
			}
			int nNameEnd = nColon < 0 ? nPos : nColon;
			StringContent stcName = stcSrc.Substring(nStart, nNameEnd - nStart);
			StringContent stcValue = nColon < 0 ? stcSrc.Substring(nPos, 0) : stcSrc.Substring(nColon + 1, nPos - nColon - 1);
			stcName.Trim();
			stcValue.Trim();
			param.Name = stcName;
			param.Value = stcValue;
			if (nPos < nLen) ++nPos;
			return true;
		}
	}
}
