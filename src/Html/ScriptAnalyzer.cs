/*
 * Finds file references inside script text. It scans each line for quoted literals and keeps those
 * whose text after the last dot is a known page, image, script or Flash extension. AnalyzeScript
 * works on plain strings, resolves each hit against a base directory and appends Link objects to
 * the caller's list. GetLiteralPathsFromScript works on StringContent views and returns the
 * matching literals themselves. Both rely on a private GetStringLiterals overload that also
 * descends into quotes nested inside a literal.
 */
using System;
using System.Collections;
using ME.Html;
using ME.Html.Interface;

namespace ME.Html
{
  /// <summary>
  /// Analyza skriptu - hledani odkazu na dalsi stranky.
  /// </summary>
  public class ScriptAnalyzer
  {
    private ScriptAnalyzer()
    {
    }
    /// <summary>
    /// Analyza skriptu
    /// </summary>
    public static void AnalyzeScript(
      bool bTranslate,
      string strScript,
      string strBaseDir,
      ArrayList arrLinks,
      ITranslateURL fun,
      object obj,
      string strSrcURL
    )
    {
      // Literals are searched one line at a time, so a quoted string whose closing quote is on a
      // later line is never matched.
      string[] arrLines = ME.Ut.Text.SplitToLines(strScript);
      foreach (string strLine in arrLines)
      {
        ArrayList arrMatch = GetStringLiterals(strLine);
        foreach (string strMatch in arrMatch)
        {
          int nPos = strMatch.LastIndexOf('.');
          if (nPos < 0) continue;
          // The suffix includes the dot and is lower-cased, e.g. "img/Logo.GIF" gives ".gif"; text
          // after the extension, as in "page.html?id=1", gives ".html?id=1", which matches no
          // case, so the literal is ignored.
          string strSuffix = strMatch.Substring(nPos).ToLower();
          switch (strSuffix)
          {
            case ".html":
            case ".htm":
            case ".jpg":
            case ".jpeg":
            case ".gif":
            case ".png":
            case ".bmp":
            case ".js":
            case ".swf":
              // Je to URL - převedeme ho na absolutní vzhledem k tomuto skriptu.
              string strURL = Doc.MakeURLAbsolute(strMatch, strBaseDir);
              if (bTranslate)
              { // Při překladu se odkaz do seznamu nepřidává.
                // This continue leaves the switch and moves on to the next literal of the inner
                // loop.
                continue;
              }
              // The Link records the URL of the page the script came from and the resolved URL;
              // its third argument is null.
              arrLinks.Add(new Link(strSrcURL, strURL, null));
              break;
          }
        }
      }
    }
    /// <summary>
    /// Analyza skriptu
    /// </summary>
    public static StringContent[] GetLiteralPathsFromScript(StringContent stcScript)
    {
      StringContent[] arrLines = ME.Ut.Text.SplitToLines(stcScript);
      ArrayList arrLinks = new ArrayList();
      foreach (StringContent stcLine in arrLines)
      {
        StringContent[] arrMatch = GetStringLiterals(stcLine);
        foreach (StringContent stcMatch in arrMatch)
        {
          int nPos = stcMatch.LastIndexOf('.');
          if (nPos < 0) continue;
          // Substring(nPos) keeps the dot, and Value builds a string from only that short tail
          // before lowering it.
          string strSuffix = stcMatch.Substring(nPos).Value.ToLower();
          switch (strSuffix)
          {
            case ".html":
            case ".htm":
            case ".jpg":
            case ".jpeg":
            case ".gif":
            case ".png":
            case ".bmp":
            case ".js":
            case ".swf":
              // The literal is returned as a view into the script's character array, without
              // resolving it against any base directory.
              arrLinks.Add(stcMatch);
              break;
          }
        }
      }
      return (StringContent[])arrLinks.ToArray(typeof(StringContent));
    }

    /// <summary>
    /// Připraví seznam StringContent referujících na řetězce uzavřené v ' , nebo ".
    /// </summary>
    private static StringContent[] GetStringLiterals(StringContent stcLine)
    {
      ArrayList arrLinks = new ArrayList();
      int nLengthLine = stcLine.Length;
      int nStart = 0;
      while (nStart < nLengthLine)
      {
        while (nStart < nLengthLine && stcLine[nStart] != '\'' && stcLine[nStart] != '\"') nStart++;
        if (nStart >= nLengthLine) break;
        // The literal ends at the next occurrence of the same quote character that opened it, so a
        // ' inside a "..." literal does not close it; IndexOf returns an index relative to the
        // line.
        int nFinish = stcLine.IndexOf(stcLine[nStart], nStart + 1);
        // An opening quote with no partner ends the scan; text after it on this line is not
        // examined.
        if (nFinish < 0) break;
        StringContent stcLitUnchecked = stcLine.Substring(nStart + 1, nFinish - nStart - 1);
        arrLinks.Add(stcLitUnchecked);
        // Example: for x = "a 'b.js' c"; the outer literal a 'b.js' c is added first, then the
        // recursive call adds b.js.
        if (stcLitUnchecked.CountChars('\'') > 0 || stcLitUnchecked.CountChars('"') > 0)
        {
          StringContent[] arrLiterals = GetStringLiterals(stcLitUnchecked);
          foreach (StringContent stcLit in arrLiterals)
            arrLinks.Add(stcLit);
        }
        // Scanning resumes just after the closing quote.
        nStart = nFinish + 1;
      }
      return (StringContent[])arrLinks.ToArray(typeof(StringContent));
    }
    /// <summary>
    /// Připraví seznam stringů uzavřených v ' , nebo ".
    /// </summary>
    private static ArrayList GetStringLiterals(string strLine)
    {
      ArrayList arrLinks = new ArrayList();
      int nLengthLine = strLine.Length;
      int nStart = 0;
      while (nStart < nLengthLine)
      {
        while (nStart < nLengthLine && strLine[nStart] != '\'' && strLine[nStart] != '\"') nStart++;
        if (nStart >= nLengthLine) break;
        int nFinish = strLine.IndexOf(strLine[nStart], nStart + 1);
        if (nFinish < 0) break;
        string strLitUnchecked = strLine.Substring(nStart + 1, nFinish - nStart - 1);
        arrLinks.Add(strLitUnchecked);
        if (ME.Ut.Text.CountChars(strLitUnchecked, '\'') > 0 || ME.Ut.Text.CountChars(strLitUnchecked, '"') > 0)
        {
          ArrayList arrLits = GetStringLiterals(strLitUnchecked);
          foreach (string strLit in arrLits)
            arrLinks.Add(strLit);
        }
        nStart = nFinish + 1;
      }
      return arrLinks;
    }
  }
}
