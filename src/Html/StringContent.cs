using System;

namespace ME.Html
{
  /// <summary>
  /// Struktura - poskytuje pohled na řetězec.
  /// 
  /// ÚČEL: Urychlení práce s řetězci - postačuje zapsat nový pohled na řetězec, 
  /// hlavně pomocí TrimFirst() a TrimLast(), které nemění řetězec.
  /// 
  /// POZOR: ReplaceEntities se provádí pouze na <see cref="Value"/>
  /// </summary>
  public struct StringContent
  {
    /// <summary>
    /// Připojený zdrojový řetězec.
    /// Pokud je null a start i length je 0, značí to prázdný řetězec;
    /// </summary>
    private char[] arrBase;
    /// <summary>
    /// Začátek podřetězce ve <see cref="arrBase">arrBase</see>.
    /// </summary>
    private int nStart;
    /// <summary>
    /// Délka podřetězce ve <see cref="arrBase">arrBase</see>
    /// </summary>
    private int nLength;
    /// <summary>
    /// [Cache] Vygenerovaný string.
    /// Při každé úpravě by měl být zrušen, aby se regeneroval.
    /// </summary>
    private string strCache;
    /// <summary>
    /// Příznak nahrazení HTML entit ve <see cref="Value"/>.
    /// </summary>
    private bool bReplaceEntities;

    /// <summary>
    /// Zdrojový canonical string. Netýká se odkazovaného substring.
    /// </summary>
    public char[] Base
    {
      get { return this.arrBase; }
    }

    /// <summary>
    /// Odkazovaný substring převedený na string.
    /// </summary>
    public string Value
    {
      get
      {
        if (strCache == null)
        {
          // A view built from a null string has a null Value rather than an empty string.
          if (arrBase==null) return null;
          // The string is built once and cached; every method that moves Start or Length clears
          // the cache so it is rebuilt.
          strCache = new string(arrBase, nStart, nLength);
          if (bReplaceEntities) strCache = Parser.ReplaceEntities(strCache);
        }
        return strCache;
      }
    }
    /// <summary>
    /// Index prvnoho znaku odkazovaneho substringu v Base stringu
    /// </summary>
    public int Start
    {
      get { return this.nStart; }
    }
    /// <summary>
    /// Délka odkazovaného substringu.
    /// </summary>
    public int Length
    {
      get { return this.nLength; }
    }
    /// <summary>
    /// Index prvního znaku za odkazovaným substringem v Base stringu
    /// </summary>
    public int End
    {
      get { return this.nStart + this.nLength; }
    }
    /// <summary>
    /// Příznak, zda v kopii substringu nahradit HTML entity
    /// znakem s odpovědajícím Unicode s.
    /// </summary>
    public bool ReplaceEntities
    {
      get { return this.bReplaceEntities; }
      set
      {
        // Switching entity replacement invalidates the cache, since the cached text depends on the
        // flag.
        if (!(bReplaceEntities == value))
          strCache = null;
        this.bReplaceEntities = value;
      }
    }

    /// <summary>
    /// Získej konkrétní znak odkazovaného substringu.
    /// </summary>
    /// <param name="nIdx">Index relativní vzhledem k Start.</param>
    public char this[int nIdx]
    {
      get
      {
        // The index is relative to Start; FirstChar and LastChar below do no such range check.
        if (nIdx < 0 || nIdx >= nLength) throw new ExceptionMessage("StringContent[int]: Index je mimo rozsah");
        return arrBase[nStart + nIdx];
      }
    }
    /// <summary>
    /// První znak substingu.
    /// </summary>
    public char FirstChar
    {
      get { return arrBase[nStart]; }
    }
    /// <summary>
    /// Poslední znak substingu
    /// </summary>
    public char LastChar
    {
      get { return arrBase[nStart + nLength - 1]; }
    }
    /// <summary>
    /// Umožňuje konverzi na string.
    /// </summary>
    public static explicit operator string (StringContent cont)
    {
      return cont.Value;
    }

    /// <summary>
    /// Nově vyrobený substring celého strNew stringu.
    /// </summary>
    public StringContent(string strNew)
    {
      if (strNew==null) 
      {
        arrBase = null;
        nStart = 0;
        nLength = 0;
        strCache = null;
        bReplaceEntities = false;
      } else
      {
        arrBase = strNew.ToCharArray();
        nStart = 0;
        nLength = arrBase.Length;
        strCache = null;
        bReplaceEntities = false;
      }
    }
    /// <summary>
    /// Celé pole chars.
    /// </summary>
    public StringContent(char[] arrBase)
    {
      // The array is shared, not copied; later changes to it show through every view built on it.
      this.arrBase = arrBase;
      nStart = 0;
      // A null array throws here, unlike the string constructor which accepts null.
      nLength = arrBase.Length;
      strCache = null;
      bReplaceEntities = false;
    }
    /// <summary>
    /// Substring dle indexu počátku jako délky v poli chars.
    /// </summary>
    public StringContent(char[] arrBase, int nStart, int nLength)
    {
      // Start and length are not checked against the array; a bad range fails only when characters
      // are read.
      this.arrBase = arrBase;
      this.nStart = nStart;
      this.nLength = nLength;
      strCache = null;
      bReplaceEntities = false;
    }

    /// <summary>
    /// Spočítej kolik je v substringu znaků c.
    /// </summary>
    public int CountChars(char c)
    {
      if (arrBase==null) return 0;
      int nCount = 0;
      for (int i = 0; i < nLength; i++)
      {
        if (this[i]==c) nCount++;
      }
      return nCount;
    }


    /// <summary>
    /// Hledej index znaku c v substringu od konce směrem k začátku.
    /// </summary>
    /// <param name="c">Hledaný znak.</param>
    /// <returns>Pokud -1 nebylo nalezeno.</returns>
    public int LastIndexOf(char c)
    {
      if (arrBase == null) return -1;
      for (int i = nLength - 1; i >= 0; i--)
      {
        if (this[i]==c) return i;
      }
      return -1;
    }

    /// <summary>
    /// Substring.
    /// </summary>
    /// <param name="nI">Relativně vzhledem k Start</param>
    public StringContent Substring(int nI)
    {
      // A negative index is not rejected here; it would move Start back before the view.
      if (nI > nLength) throw new ExceptionMessage("StringContent.Substring(int): Index je mimo rozsah");
      StringContent ans;
      ans.arrBase = arrBase;
      ans.nStart = nStart + nI;
      ans.nLength = nLength - nI;
      ans.strCache = null;
      // A substring keeps the entity flag of its parent, but starts with an empty cache.
      ans.bReplaceEntities=bReplaceEntities;
      return ans;
    }

    /// <summary>
    /// Ořízni začátek i konec dokud jsou znaky dle Parser.IsHtmlWhiteSpace().
    /// </summary>
    public void Trim()
    {
      // Trimming stops when the view is empty, so an all-whitespace view ends with length zero.
      while (nLength > 0 && Parser.IsHtmlWhiteSpace(FirstChar))
        TrimFirst();
      while (nLength > 0 && Parser.IsHtmlWhiteSpace(LastChar))
        TrimLast();
    }
    /// <summary>
    /// Ořízni jeden párový znak obalující text
    /// </summary>
    public void TrimQuotes()
    {
      // A single quote character alone is left untouched; at least an opening and closing
      // character are needed.
      if (nLength < 2) return;
      // Only a matching pair of " or ' is removed, and only one layer: "'a'" becomes 'a'.
      if (FirstChar == LastChar)
      {
        switch (FirstChar)
        {
          case '"':
          case '\'':
            TrimFirst();
            TrimLast();
            break;
        }
      }
    }

    /// <summary>
    /// Trimuj ze zacatku jeden znak
    /// </summary>
    public void TrimFirst()
    {
      if (!(nLength>0)) throw new Exception("StringContent.TrimFirst() : mimo rozsah");
      nStart++;
      nLength--;
      strCache = null;
    }
    /// <summary>
    /// Trimuj z konce jeden znak.
    /// </summary>
    public void TrimLast()
    {
      if (!(nLength > 0)) throw new Exception("StringContent.TrimLast() : mimo rozsah");
      nLength--;
      strCache = null;
    }
    /// <summary>
    /// Substring
    /// </summary>
    /// <param name="nSubStart">Relativně vzhledem k Start.</param>
    public StringContent Substring(int nSubStart, int nSubLength)
    {
      if (nSubStart < 0 || nSubLength < 0 || nSubStart + nSubLength > nLength) throw new ExceptionMessage("StringContent.Substring(int): Index je mimo rozsah");
      StringContent ans;
      ans.arrBase = arrBase;
      ans.nStart = nStart + nSubStart;
      ans.nLength = nSubLength;
      ans.strCache = null;
      ans.bReplaceEntities = bReplaceEntities;
      return ans;
    }

    public bool EqualsNoCase(string strB)
    {
      return ME.Ut.Text.EqualNoCase(this, strB);
    }

    public bool StartsWithNoCase(string strMatch)
    {
      return this.IndexOfNoCase(strMatch, 0, strMatch.Length) == 0;
    }

    public bool ContainsNoCase(string strMatch)
    {
      return this.IndexOfNoCase(strMatch) >= 0;
    }

    /// <summary>
    /// Začátek znaku strMatch v tomto.
    /// </summary>
    public int IndexOf(string strMatch)
    {
      return this.IndexOf(strMatch, 0, this.Length);
    }
    /// <summary>
    /// Začátek znaku strMatch v tomto.
    /// </summary>
    public int IndexOf(string strMatch, int nPos)
    {
      return this.IndexOf(strMatch, nPos, this.Length - nPos);
    }
    /// <summary>
    /// Začátek znaku strMatch v tomto.
    /// </summary>
    public int IndexOf(string strMatch, int nPos, int nLen)
    {
      if (nPos < 0 || nLen < 0 || nPos + nLen > Length) throw new Exception("StringContent.IndexOf() : Argument mimo rozsah");
      // strMatch.Length is read before the null check, so a null strMatch throws instead of
      // returning -1.
      int nMatch = strMatch.Length;
      if (strMatch == null || nMatch == 0) return -1;

      // Last position where a whole match still fits, e.g. 10 characters and a 3 character match
      // give 7.
      int nMaxPos = nPos + nLen - strMatch.Length;
      while (nPos <= nMaxPos)
      {
        if (this[nPos] == strMatch[0])
        { // Začíná místo - jdeme porovnávat
          bool bMismatch = false;
          for (int i = 1; i < nMatch; i++)
          {
            if (this[nPos + i] != strMatch[i])
            {
              bMismatch = true;
              break;
            }
          }
          if (!bMismatch) return nPos;
        }
        nPos++;
      }
      // Nenalezeno
      return -1;
    }
    /// <summary>
    /// Hledej odpovídající znaky s <b>nezůstalivostí</b> na velkost písma.
    /// </summary>
    public int IndexOfNoCase(string strMatch)
    {
      return IndexOfNoCase(strMatch, 0, Length);
    }
    /// <summary>
    /// Hledej odpovídající znaky s <b>nezůstalivostí</b> na velkost písma
    /// od určitého místa hledání.
    /// </summary>
    /// <param name="nStart">Od indexu v tomto řetězci.</param>
    public int IndexOfNoCase(string strMatch, int nStart)
    {
      return IndexOfNoCase(strMatch, nStart, Length - nStart);
    }
    /// <summary>
    /// Hledej odpovídající znaky s <b>nezůstalivostí</b> na velkost písma
    /// v daném rozmezí.
    /// </summary>
    public int IndexOfNoCase(string strMatch, int nStart, int nLength)
    {
      if (nStart<0) throw new Exception("StringContent.IndexOfNoCase(): parametr mimo rozsah");
      // A match longer than the whole view returns -1, even if the searched range is shorter.
      if (strMatch == null || arrBase == null || strMatch.Length > this.Length) return -1;
      // An empty strMatch is found at nStart.
      if (strMatch.Length == 0) return nStart;
      char cFirst = ME.Ut.Text.ToLower(strMatch[0]);
      int nMatchLength = strMatch.Length;
      int nMaxStart = nStart + nLength - nMatchLength;

      for (int i = nStart; i <= nMaxStart; i++)
      {
        if (ME.Ut.Text.ToLower(this[i]) == cFirst)
        {
          int k = 0;
          for (; k < nMatchLength; k++)
          {
            if (ME.Ut.Text.ToLower(strMatch[k]) != ME.Ut.Text.ToLower(this[i + k]))
            {
              break;
            }
          }
          if (k==nMatchLength) return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// Index výskytu znaku od dané pozice.
    /// </summary>
    public int IndexOf(char c, int nPos)
    {
      if (nPos > nLength) throw new Exception("IndexOf(2): Pozice je mimo rozsah");
      return IndexOf(c, nPos, nLength - nPos);
    }
    /// <summary>
    /// Index hledaného znaku.
    /// </summary>
    /// <param name="c">Vyhledáváný znak.</param>
    /// <param name="nThisPos">Index výchozí pozice v tomto StringContent.</param>
    /// <param name="nThisLength">Délka úseku tohoto StringContent, kde znak vyhledáváme.</param>
    /// <returns>Pokud -1 nebyl nalezen.</returns>
    public int IndexOf(char c, int nThisPos, int nThisLength)
    {
      int nAbsPos = nStart + nThisPos;
      int nAbsLength = nAbsPos + nThisLength;
      // The returned index is relative to Start, although the scan uses absolute positions in
      // Base.
      if (nThisPos<0 || nAbsLength > nStart+nLength) throw new Exception("IndexOf(3): Pozice je mimo rozsah");

      while (nAbsPos<nAbsLength)
      {
        if (arrBase[nAbsPos] == c) return nAbsPos-nStart;
        nAbsPos++;
      }
      return -1;
    }   
  }
}
