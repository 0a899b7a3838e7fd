/*
 * Scans HTML held as a char array in two ways. GetAllLinks walks the markup without building a
 * tree, skipping remarks, conditional comments and CDATA. For each tag, AnalyzeTag sorts URLs from
 * href, src, background, meta refresh, style url() and on-event scripts into page, non-page and
 * script links on a ParserData, and records title and link text. ParseAtom is the tree builder's
 * step: it returns one remark, doctype, element or text atom at a time, and elements recurse back
 * into it, guarded by a static depth counter. The remaining methods are shared scanning and entity
 * helpers.
 */
using System;
using System.Collections;
using System.Diagnostics;
using ME.Ut;

namespace ME.Html
{
    public class Parser
    {
        public Parser ()
        {
        }
        /// <summary>
        /// Collects page links first, then non-page links, then script links into one array.
        /// </summary>
        public static Link[] GetAllLinks (string strURL, char[] arrHTML)
        {
            ParserData parserData;
            GetAllLinks (strURL, arrHTML, out parserData);
            ArrayList alLinks = new ArrayList ();
            foreach (Link linkCur in parserData.ArrPages)
                alLinks.Add (linkCur);
            foreach (Link linkCur in parserData.ArrNonPages)
                alLinks.Add (linkCur);
            foreach (Link linkCur in parserData.ArrScripts)
                alLinks.Add (linkCur);
            return alLinks.ToArray (typeof (Link)) as Link[];
        }
        /// <summary>
        /// Walks the text one token at a time. White space is skipped, '&lt;!' constructs are
        /// jumped over and other tags are analyzed. Text between tags becomes the page title when
        /// the last tag seen was title, or else the text of the link currently open.
        /// </summary>
        public static void GetAllLinks (string strURL, char[] arrHTML, out ParserData parserData)
        {
            parserData = new ParserData (strURL);
            StringContent stcTagName = new StringContent ("");
            int nHTML = arrHTML.Length;
            int nCurPos = 0;
            while (nCurPos < nHTML)
            {
                SkipHTMLWhiteSpaces (arrHTML, ref nCurPos);
                if (nCurPos >= nHTML)
                    break;
                if (arrHTML[nCurPos] == '<')
                {
                    // A lone '<' at the very end stops the scan.
                    if (nCurPos + 1 >= nHTML)
                        break;
                    if (arrHTML[nCurPos + 1] == '!')
                    {
                        // Conditional markers are tested before remarks because "<!--[if" also
                        // starts like a remark; this way only the marker itself is skipped, not
                        // everything up to "-->".
                        if (IsItIfElse (arrHTML, nCurPos))
                            nCurPos = FindIfElseEnd (arrHTML, nCurPos);
                        else if (IsItRemark (arrHTML, nCurPos))
                            nCurPos = FindRemarkEnd (arrHTML, nCurPos);
                        else if (IsItCDATA (arrHTML, nCurPos))
                            nCurPos = FindCDATAEnd (arrHTML, nCurPos);
                        else
                            nCurPos = FindTagEnd (arrHTML, nCurPos);
                    }
                    else
                    {
                        StringContent stcCurTagName, stcAttribs;
                        bool bIsSelfEnding;
                        int nTagEnd = FindTagEnd (arrHTML, nCurPos);
                        ParseTag (arrHTML, nCurPos, nTagEnd, out stcCurTagName, out stcAttribs, out bIsSelfEnding);
                        AnalyzeTag (stcCurTagName, stcAttribs, parserData);
                        // Remembered so the next text run knows which tag it follows; after
                        // "</title>" the name is "/title", so later text is not taken as the
                        // title.
                        stcTagName = stcCurTagName;
                        nCurPos = nTagEnd;
                    }
                }
                else
                {
                    // Outside script mode the text ends at the next '<' that does not open CDATA.
                    int nDataEnd = FindDataEnd (arrHTML, nCurPos, false);
                    if (stcTagName.EqualsNoCase ("title"))
                    {
                        StringContent stcTitle = new StringContent (arrHTML, nCurPos, nDataEnd - nCurPos);
                        stcTitle.Trim ();
                        parserData.PageTitle = stcTitle;
                    }
                    else if (parserData.CurrentLink != null)
                    {
                        StringContent stcData = new StringContent (arrHTML, nCurPos, nDataEnd - nCurPos);
                        parserData.AddText (stcData);
                    }
                    nCurPos = nDataEnd;
                }
            }
            // Writes the text of a link still open at the end of the input.
            parserData.SetCurrentLink (null);
        }
        /// <summary>
        /// Reuses parserData.Param for every attribute. A closing a tag ends the current link
        /// first, and word-breaking tags inside a link split its text. Each attribute is tested in
        /// a fixed order: src, then href, title, background, meta refresh, style, and names
        /// starting with on or named script. Param tags collect name and value for use after the
        /// loop. A title attribute is applied to whatever link is current once all attributes are
        /// read.
        /// </summary>
        private static void AnalyzeTag (StringContent stcTagName, StringContent stcAttribs, ParserData parserData)
        {
            int nPos = 0;
            Parameter param = parserData.Param;
            bool bIsBase = stcTagName.EqualsNoCase ("base");
            bool bIsParam = stcTagName.EqualsNoCase ("param");
            bool bIsA = stcTagName.EqualsNoCase ("a");
            if (stcTagName.EqualsNoCase ("/a"))
                parserData.SetCurrentLink (null);
            if (parserData.CurrentLink != null)
            {
                if (Element.IsWordBreakingElement (stcTagName.Value))
                    parserData.BreakCurrentText ();
            }
            StringContent stcName = new StringContent ("");
            StringContent stcValue = new StringContent ("");
            string strTitle = null;
            while (ParseNextAttribute (stcAttribs, ref param, ref nPos))
            {
                // On frame and iframe tags, src counts as a page link; on any other tag, such as
                // img or script, it is a non-page resource.
                if (param.Name.EqualsNoCase ("src") && param.Value.Length > 0)
                {
                    if (stcTagName.EqualsNoCase ("frame") || stcTagName.EqualsNoCase ("iframe"))
                        parserData.AddPageLink (param.Value, bIsA);
                    else
                        parserData.AddNonPageLink (param.Value);
                }
                else
                {
                    // This check is outside the else-if chain, so a param tag's name and value
                    // attributes also go through the tests below.
                    if (bIsParam)
                    {
                        if (param.Name.EqualsNoCase ("name"))
                            stcName = param.Value;
                        else if (param.Name.EqualsNoCase ("value"))
                            stcValue = param.Value;
                    }
                    if (param.Name.EqualsNoCase ("href") && param.Value.Length > 0)
                    {
                        if (bIsBase)
                        {
                            // The BaseURL setter keeps only the directory part, so relative links
                            // resolve against the folder of the base href.
                            parserData.BaseURL = (string)param.Value;
                        }
                        else if (stcTagName.EqualsNoCase ("link"))
                        {
                            // A link tag with rel=stylesheet yields a non-page resource; any other
                            // rel, or none, yields a page link.
                            StringContent stcLinkRel = GetAttributeValue (stcAttribs, "rel");
                            if (stcLinkRel.EqualsNoCase ("stylesheet"))
                                parserData.AddNonPageLink (param.Value);
                            else
                                parserData.AddPageLink (param.Value, bIsA);
                        }
                        else
                            parserData.AddPageLink (param.Value, bIsA);
                    }
                    else if (param.Name.EqualsNoCase ("title"))
                    {
                        strTitle = param.Value.Value;
                    }
                    else if (param.Name.EqualsNoCase ("background") && param.Value.Length > 0)
                    {
                        parserData.AddPageLink (param.Value, bIsA);
                    }
                    else if (stcTagName.EqualsNoCase ("meta") && param.Value.Length > 0)
                    {
                        // Runs for each non-empty attribute of a meta tag that reaches this
                        // branch, re-reading http-equiv and content each time.
                        StringContent stcHttpEquiv = GetAttributeValue (stcAttribs, "http-equiv");
                        if (stcHttpEquiv.EqualsNoCase ("refresh"))
                        {
                            StringContent stcContent = GetAttributeValue (stcAttribs, "content");
                            if (stcContent.Length > 0)
                            {
                                // The match ignores case, so "url=" is found too. Returning here
                                // skips the remaining attributes of this meta tag.
                                int nUrlPos = stcContent.IndexOfNoCase ("URL=");
                                if (nUrlPos >= 0)
                                {
                                    // The URL is everything after "URL=" to the end of content:
                                    // for "5; URL=/next.html" the index of U is 3, and 3 + 4 = 7
                                    // gives "/next.html".
                                    parserData.AddPageLink (stcContent.Substring (nUrlPos + 4), bIsA);
                                    return;
                                }
                            }
                        }
                    }
                    else if (param.Name.EqualsNoCase ("style") && param.Value.Length > 0)
                    {
                        Parameter paramCSS = parserData.ParamCSS;
                        int nCssPos = 0;
                        // Every url() of each CSS declaration is added once.
                        while (ME.Ut.ParserCss.ParseNextCssAttribute (param.Value, ref paramCSS, ref nCssPos))
                        {
                            if (paramCSS.Value.ContainsNoCase ("url("))
                            {
                                StringContent[] arrStyleURLs = GetAllUrlFromStyle (paramCSS.Value);
                                foreach (StringContent stcCssURL in arrStyleURLs)
                                    parserData.AddNonPageLink (stcCssURL);
                            }
                        }
                    }
                    else if (param.Name.StartsWithNoCase ("on") && param.Value.Length > 0)
                    {
                        StringContent[] arrScriptLinks = ScriptAnalyzer.GetLiteralPathsFromScript (param.Value);
                        foreach (StringContent stcScriptLink in arrScriptLinks)
                            parserData.AddScriptLink (stcScriptLink);
                    }
                    else if (param.Name.EqualsNoCase ("script") && param.Value.Length > 0)
                    {
                        StringContent[] arrScriptLinks = ScriptAnalyzer.GetLiteralPathsFromScript (param.Value);
                        foreach (StringContent stcScriptLink in arrScriptLinks)
                            parserData.AddScriptLink (stcScriptLink);
                    }
                }
            }
            // A param tag with name=src adds its value as a resource; both name and value must be
            // non-empty.
            if (bIsParam)
            {
                if (stcName.Value != "" && stcValue.Value != "")
                {
                    if (stcName.EqualsNoCase ("src"))
                        parserData.AddNonPageLink (stcValue);
                }
            }
            if (strTitle != null)
            {
                if (parserData.CurrentLink != null)
                {
                    parserData.CurrentLink.Title = strTitle;
                }
            }
        }
        /// <summary>
        /// Finds each "url(" ignoring case, takes the text up to the next ')', and trims spaces and
        /// quotes. For "background: url('a.png')" it yields a.png. An unclosed url( ends the
        /// search.
        /// </summary>
        private static StringContent[] GetAllUrlFromStyle (StringContent stcStyle)
        {
            ArrayList alURLs = new ArrayList ();
            int nPos = 0;
            while (nPos < stcStyle.Length && nPos >= 0)
            {
                nPos = stcStyle.IndexOfNoCase ("url(", nPos);
                if (nPos < 0)
                    break;
                int nUrlEnd = stcStyle.IndexOf (')', nPos);
                if (nUrlEnd < 0)
                    break;
                StringContent stcURL = stcStyle.Substring (nPos + 4, nUrlEnd - nPos - 4);
                stcURL.Trim ();
                stcURL.TrimQuotes ();
                alURLs.Add (stcURL);
                nPos = nUrlEnd + 1;
            }
            return alURLs.ToArray (typeof (StringContent)) as StringContent[];
        }
        /// <summary>
        /// Re-parses the attribute text from the start with a new Parameter. It returns the first
        /// value whose name matches ignoring case, or a StringContent over null when none does.
        /// </summary>
        private static StringContent GetAttributeValue (StringContent stcAttribs, string strAttrName)
        {
            int nPos = 0;
            Parameter param = new Parameter ();
            while (ParseNextAttribute (stcAttribs, ref param, ref nPos))
            {
                if (param.Name.EqualsNoCase (strAttrName))
                    return param.Value;
            }
            return new StringContent ((string)null);
        }
        /// <summary>
        /// Reads one attribute from nPos and moves nPos past it, returning false only when nothing
        /// but white space remains. The name runs to '=' or white space. A value may be quoted,
        /// running to the matching quote or the end, or unquoted, running to white space. For "a =
        /// 'x y' b" the first call gives a and "x y", and the second gives b with no value.
        /// </summary>
        private static bool ParseNextAttribute (StringContent stcSrc, ref Parameter param, ref int nPos)
        {
            param.Name = default (StringContent);
            param.Value = default (StringContent);
            // Assigning Name and Value replaces the Parameter's own flag, so the views taken from
            // the source carry it: attribute values are read with entities decoded.
            stcSrc.ReplaceEntities = true;
            int nLen = stcSrc.Length;
            while (nPos < nLen && IsHtmlWhiteSpace (stcSrc[nPos]))
                ++nPos;
            if (nPos >= nLen)
                return false;
            int nStartPos = nPos;
            while (nPos < nLen && stcSrc[nPos] != '=' && !IsHtmlWhiteSpace (stcSrc[nPos]))
                ++nPos;
            param.Name = stcSrc.Substring (nStartPos, nPos - nStartPos);
            while (nPos < nLen && IsHtmlWhiteSpace (stcSrc[nPos]))
                ++nPos;
            if (nPos < nLen && stcSrc[nPos] == '=')
            {
                ++nPos;
                while (nPos < nLen && IsHtmlWhiteSpace (stcSrc[nPos]))
                    ++nPos;
                if (nPos < nLen)
                {
                    if (stcSrc[nPos] == '\"' || stcSrc[nPos] == '\'')
                    {
                        char cQuote = stcSrc[nPos];
                        ++nPos;
                        // Only the same quote character closes the value, so title="it's" keeps
                        // its apostrophe.
                        int nQuotePos = stcSrc.IndexOf (cQuote, nPos);
                        if (nQuotePos < 0)
                        {
                            // An unclosed quote takes the rest of the attribute text as the value.
                            param.Value = stcSrc.Substring (nPos, nLen - nPos);
                            nPos = nLen;
                        }
                        else
                        {
                            param.Value = stcSrc.Substring (nPos, nQuotePos - nPos);
                            nPos = nQuotePos + 1;
                        }
                    }
                    else
                    {
                        int nValueStart = nPos;
                        while (nPos < nLen && !IsHtmlWhiteSpace (stcSrc[nPos]))
                            ++nPos;
                        param.Value = stcSrc.Substring (nValueStart, nPos - nValueStart);
                    }
                }
            }
            else
            {
                // attribute without '=' and wihout value
            }
            return true;
        }
        /// <summary>
        /// Returns the next atom at nPos and moves nPos past it, or returns null at the end of
        /// input. Remarks (including &lt;? ... &gt;) and doctypes keep their raw text. An opening
        /// tag becomes an element that parses its attributes and content onward from nPos. A
        /// closing tag gives null with bIsEndTag set, so the caller can end its current element.
        /// Text runs to the next tag, or inside a script to "&lt;/script".
        /// </summary>
        public static Atom ParseAtom (Doc doc, char[] arrHTML, Element elemPar, ref int nPos, out bool bIsEndTag,
            bool bIsInScript)
        {
            try
            {
                // nGlobalDepth counts nested calls, because element parsing recurses
                // back into this method. More than 800 levels is treated as a syntax error. The
                // finally block undoes the increment on every exit path, including this throw.
                ++nGlobalDepth;
                if (nGlobalDepth > 800)
                    throw new Exception ("Syntaktická chyba v HTML");
                bIsEndTag = false;
                SkipHTMLWhiteSpaces (arrHTML, ref nPos);
                if (nPos >= arrHTML.Length)
                    return null;
                if (arrHTML[nPos] == '<')
                {
                    if (IsItRemark (arrHTML, nPos))
                    {
                        int nRemarkEnd = FindRemarkEnd (arrHTML, nPos);
                        string strRemark = new string (arrHTML, nPos, nRemarkEnd - nPos);
                        nPos = nRemarkEnd;
                        return new Remark (strRemark, elemPar);
                    }
                    else if (IsItDOCTYPE (arrHTML, nPos))
                    {
                        int nDoctypeEnd = FindTagEnd (arrHTML, nPos);
                        string strDoctype = new string (arrHTML, nPos, nDoctypeEnd - nPos);
                        nPos = nDoctypeEnd;
                        return new Doctype (strDoctype);
                    }
                    else
                    {
                        int nTagBegin = nPos;
                        nPos = FindTagEnd (arrHTML, nPos);
                        StringContent stcTagName, stcAttribs;
                        bool bIsSelfEnding;
                        if (ParseTag (arrHTML, nTagBegin, nPos, out stcTagName, out stcAttribs, out bIsSelfEnding))
                        {
                            Element atom = CreateElement ((string)stcTagName, elemPar, doc);
                            // ParseFrom continues from just past the tag and moves nPos over
                            // everything it consumes.
                            atom.ParseFrom (arrHTML, ref nPos, (string)stcAttribs, bIsSelfEnding);
                            // In encoding-only mode, a head element or a content-type meta tag
                            // moves nPos to the end, so parsing stops after it.
                            if (doc.LoadJustEncodingOrHeader && CheckContentTypeOrHead (atom))
                                nPos = arrHTML.Length;
                            return atom;
                        }
                        else
                        {
                            bIsEndTag = true;
                            return null;
                        }
                    }
                }
                else
                {
                    int nDataEnd = FindDataEnd (arrHTML, nPos, bIsInScript);
                    // Steps back over one white-space character skipped above, so text after white
                    // space keeps a single leading one: "<b>a</b> c" gives " c".
                    if (nPos > 0 && IsHtmlWhiteSpace (arrHTML[nPos - 1]))
                        --nPos;
                    Data data = new Data (new string (arrHTML, nPos, nDataEnd - nPos), elemPar);
                    nPos = nDataEnd;
                    return data;
                }
            }
            finally
            {
                --nGlobalDepth;
            }
        }
        /// <summary>
        /// Splits the tag from '&lt;' at nPos to nTagEnd (just past '&gt;') into its name and
        /// attribute text. It returns false for a closing tag, whose name starts with '/'. For
        /// "&lt;br class=x /&gt;" the name is br and the attributes are "class=x". The final '/' is
        /// removed along with the white space around it, and it sets bIsSelfEnding.
        /// </summary>
        public static bool ParseTag (char[] arrHTML, int nPos, int nTagEnd, out StringContent stcTagName, out StringContent stcAttribs, out bool bIsSelfEnding)
        {
            int nHTML = arrHTML.Length;
            Debug.Assert (nHTML >= 1);
            Debug.Assert (arrHTML[nPos] == '<');
            ++nPos;
            SkipHTMLWhiteSpaces (arrHTML, ref nPos);
            int nTagNameEnd = FindWordEnd (arrHTML, nPos);
            stcTagName = new StringContent (arrHTML, nPos, nTagNameEnd - nPos);
            nPos = nTagNameEnd;
            SkipHTMLWhiteSpaces (arrHTML, ref nPos);
            // For a tag closed by '>', nTagEnd - 2 is the last character before '>'.
            int nParamEnd = nTagEnd - 2;
            while (nParamEnd > nPos && IsHtmlWhiteSpace (arrHTML[nParamEnd]))
                --nParamEnd;
            if (arrHTML[nParamEnd] == '/')
            {
                bIsSelfEnding = true;
                --nParamEnd;
                while (nParamEnd > nPos && IsHtmlWhiteSpace (arrHTML[nParamEnd]))
                    --nParamEnd;
            }
            else
                bIsSelfEnding = false;
            // When only '>' follows the name, as in "<p>" or "<p >", the attribute text stays
            // empty.
            if (nPos + 1 < nTagEnd && nParamEnd - nPos >= 0)
                stcAttribs = new StringContent (arrHTML, nPos, nParamEnd - nPos + 1);
            else
                stcAttribs = default (StringContent);
            return stcTagName.Length == 0 || stcTagName[0] != '/';
        }

        public static void SkipHTMLWhiteSpaces (char[] arrHTML, ref int nPos)
        {
            int nHTML = arrHTML.Length;
            while (nPos < nHTML && IsHtmlWhiteSpace (arrHTML[nPos]))
                ++nPos;
        }
        public static bool IsHtmlWhiteSpace (char c)
        {
            return c == '\t' || c == '\n' || c == '\f' || c == '\r' || c == ' ' || c == (char)8203;
        }
        /// <summary>
        /// Only select tags, matched ignoring case, get their own element class; other elements
        /// keep the name as written.
        /// </summary>
        public static Element CreateElement (string strTagName, Element elemPar, Doc doc)
        {
            switch (strTagName.ToLower ())
            {
                case "select":
                    return new SelectElement (elemPar, doc);
                default:
                    return new Element (strTagName, elemPar, doc);
            }
        }
        /// <summary>
        /// Escapes text for a quoted attribute. '&amp;' is replaced first so that the ampersands of
        /// the entities added after it are not escaped again. Angle brackets are left as they are.
        /// </summary>
        public static string EnforceEntitiesNotBraces (string strData)
        {
            if (strData == null)
                return null;
            strData = strData.Replace ("&", "&amp;");
            strData = strData.Replace ("\"", "&quot;");
            strData = strData.Replace (((char)160).ToString (), "&nbsp;");
            strData = strData.Replace (((char)27).ToString (), "&#27;");
            return strData;
        }
        public static string EnforceEntities (string strData)
        {
            return EnforceEntities (strData, false);
        }
        /// <summary>
        /// With bPreserveAmp, '&amp;' is kept as is, so entities already in the text survive;
        /// otherwise '&amp;' is replaced first, as above.
        /// </summary>
        public static string EnforceEntities (string strData, bool bPreserveAmp)
        {
            if (strData == null)
                return null;
            if (!bPreserveAmp)
                strData = strData.Replace ("&", "&amp;");
            strData = strData.Replace ("<", "&lt;");
            strData = strData.Replace (">", "&gt;");
            strData = strData.Replace ("\"", "&quot;");
            strData = strData.Replace (((char)160).ToString (), "&nbsp;");
            strData = strData.Replace (((char)27).ToString (), "&#27;");
            return strData;
        }
        /// <summary>
        /// Replaces each entity that Entities recognizes with its character. After a replacement,
        /// the search goes on after the new character, so "&amp;amp;lt;" gives "&amp;lt;". Unknown
        /// sequences are skipped one character at a time.
        /// </summary>
        public static string ReplaceEntities (string strData)
        {
            if (strData == null)
                return null;
            int nPos = 0;
            while (nPos < strData.Length && (nPos = strData.IndexOf ('&', nPos)) >= 0)
            {
                // With no ';' after this '&', no later entity can end either, so the scan stops.
                int nPosEnd = strData.IndexOf (';', nPos);
                if (nPosEnd < 0)
                    break;
                string strEntity = strData.Substring (nPos, nPosEnd - nPos + 1);
                char c = Entities.GetCharFromName (strEntity);
                if (c != '\0')
                {
                    // Only this occurrence is replaced.
                    strData = strData.Remove (nPos, strEntity.Length).Insert (nPos, c.ToString ());
                    ++nPos;
                }
                else
                    ++nPos;
            }
            return strData;
        }

        /// <summary>
        /// Returns the index of the first '&lt;', '&gt;', '=' or white space, or of a '/' that is
        /// not the first character. A leading '/' therefore stays part of a closing tag's name, as
        /// in "/a".
        /// </summary>
        private static int FindWordEnd (char[] arrHTML, int nPos)
        {
            int nStartPos = nPos;
            int nHTMLLen = arrHTML.Length;
            for (; nPos < nHTMLLen; ++nPos)
            {
                char c = arrHTML[nPos];
                switch (c)
                {
                    case '/':
                        if (nPos > nStartPos)
                            return nPos;
                        break;
                    case '>':
                    case '<':
                    case '=':
                        return nPos;
                }
                if (IsHtmlWhiteSpace (c))
                    return nPos;
            }
            return nPos;
        }
        public static bool IsItElementTag (char[] arrHTML, int nPos)
        {
            return nPos + 2 < arrHTML.Length && arrHTML[nPos] == '<' && arrHTML[nPos + 1] != '!';
        }
        /// <summary>
        /// Both "&lt;!--" comments and "&lt;?" processing instructions count as remarks.
        /// </summary>
        private static bool IsItRemark (char[] arrHTML, int nPos)
        {
            if (nPos + 3 < arrHTML.Length && arrHTML[nPos] == '<' && arrHTML[nPos + 1] == '!' &&
                arrHTML[nPos + 2] == '-' && arrHTML[nPos + 3] == '-')
            {
                return true;
            }
            else if (nPos + 2 < arrHTML.Length && arrHTML[nPos] == '<' && arrHTML[nPos + 1] == '?')
            {
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Returns the position just past the closing "--&gt;", or for "&lt;?" just past the next
        /// '&gt;'. An unclosed remark runs to the end of the input.
        /// </summary>
        private static int FindRemarkEnd (char[] arrHTML, int nPos)
        {
            int nRemarkEnd;
            if (nPos + 2 < arrHTML.Length && arrHTML[nPos] == '<' && arrHTML[nPos + 1] == '?')
            {
                nRemarkEnd = ME.Ut.Text.IndexOf (arrHTML, ">", nPos);
                if (nRemarkEnd < 0)
                    return arrHTML.Length;
                return nRemarkEnd + 1;
            }
            else
            {
                nRemarkEnd = ME.Ut.Text.IndexOf (arrHTML, "-->", nPos);
                if (nRemarkEnd < 0)
                    return arrHTML.Length;
                return nRemarkEnd + 3;
            }
        }
        /// <summary>
        /// Conditional markers are skipped only up to their first '&gt;', so the content between
        /// them is scanned as normal markup.
        /// </summary>
        private static int FindIfElseEnd (char[] arrHTML, int nPos)
        {
            int nRemarkEnd = ME.Ut.Text.IndexOf (arrHTML, ">", nPos);
            if (nRemarkEnd < 0)
                return arrHTML.Length;
            return nRemarkEnd + 1;
        }
        private static bool IsItDOCTYPE (char[] arrHTML, int nPos)
        {
            return ME.Ut.Text.StartsWith_NoCase (arrHTML, "<!DOCTYPE", nPos);
        }
        private static bool IsItCDATA (char[] arrHTML, int nPos)
        {
            return ME.Ut.Text.StartsWith_NoCase (arrHTML, "<![CDATA[", nPos);
        }
        private static bool IsItIfElse (char[] arrHTML, int nPos)
        {
            return ME.Ut.Text.StartsWith_NoCase (arrHTML, "<!--[if", nPos) ||
                ME.Ut.Text.StartsWith_NoCase (arrHTML, "<![if", nPos) ||
                ME.Ut.Text.StartsWith_NoCase (arrHTML, "<![endif", nPos);
        }
        private static int FindCDATAEnd (char[] arrHTML, int nPos)
        {
            nPos = ME.Ut.Text.IndexOf (arrHTML, "]]>", nPos);
            if (nPos < 0)
                return arrHTML.Length;
            return nPos + 3;
        }
        /// <summary>
        /// Returns the position of the '&lt;' that ends a text run, or the input length. CDATA
        /// sections are jumped over and stay inside the text. Inside a script only "&lt;/script"
        /// (any case) ends it, so '&lt;' in script code stays text.
        /// </summary>
        private static int FindDataEnd (char[] arrHTML, int nPos, bool bIsInScript)
        {
            int nHTML = arrHTML.Length;
            int nCurPos = nPos;
            for (; nCurPos < nHTML; ++nCurPos)
            {
                char c = arrHTML[nCurPos];
                if (c == '<')
                {
                    if (IsItCDATA (arrHTML, nCurPos))
                        nCurPos = FindCDATAEnd (arrHTML, nCurPos) - 1;
                    else if (bIsInScript)
                    {
                        if (Text.StartsWith_NoCase (arrHTML, "</script", nCurPos))
                            break;
                    }
                    else
                        break;
                }
            }
            return nCurPos;
        }
        /// <summary>
        /// Returns the position just past the '&gt;' that ends the tag at nPos, or the input length
        /// if there is none. If a '&lt;' appears before the first '&gt;', the slower scan below
        /// steps over any remark starting inside the tag, so a '&gt;' within "&lt;!-- --&gt;" does
        /// not end the tag.
        /// </summary>
        public static int FindTagEnd (char[] arrHTML, int nPos)
        {
            int nTagEnd = Text.IndexOf (arrHTML, '>', nPos);
            if (nTagEnd < 0)
                return arrHTML.Length;
            int nElemBegin = Text.IndexOf (arrHTML, '<', nPos + 1, nTagEnd - nPos);
            if (nElemBegin < 0)
                return nTagEnd + 1;
            int nHTML = arrHTML.Length;
            int nCurPos = nPos;
            for (; nCurPos < nHTML; ++nCurPos)
            {
                char c = arrHTML[nCurPos];
                switch (c)
                {
                    case '>':
                        return nCurPos + 1;
                    case '<':
                        if (nCurPos > nPos && IsItRemark (arrHTML, nCurPos))
                            nCurPos = FindRemarkEnd (arrHTML, nCurPos) - 1;
                        break;
                }
            }
            return nHTML;
        }
        /// <summary>
        /// The tag name is compared exactly, while the http-equiv value is compared ignoring case.
        /// </summary>
        private static bool CheckContentTypeOrHead (Element elem)
        {
            string strTag = elem.TagName;
            switch (strTag)
            {
                case "head":
                    return true;
                case "meta":
                    string strContentType = elem["http-equiv"];
                    if (Text.EqualNoCase (strContentType, "content-type"))
                        return true;
                    break;
            }
            return false;
        }
        /// <summary>
        /// Static, so one count is shared by every ParseAtom call in the process, whatever document
        /// is being parsed.
        /// </summary>
        private static int nGlobalDepth = 0;
    }
}
