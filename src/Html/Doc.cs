using System;
using System.Collections;
using System.Text;

namespace ME.Html
{

	/// <summary>
	/// HTML dokument. Může sloužit k manipulaci s HTML dokumenty
	/// </summary>
	public class Doc
	{
		/// <summary>
		/// URL, ze které dokument pochází.
		/// </summary>
		public string URL
		{
			get {return strURL;}
			set {strURL = value;}
		}

    /// <summary>
    /// Direktoryt v URL, ze které byl dokument načten. V této direktorysi se
    /// nachází dokument. Při jeho relokaci dochází k přepočítání všech
    /// href navázaných na dokument.
    /// BaseDir je buď URL direktoryt, nebo direktoryt daný elementem BASE.
    /// </summary>
    public string BaseDir 
    {
      get 
      {
        // The result is cached until BaseDirDeleteCache is called; LoadFromString and
        // RemoveBaseElement clear it.
        if (!bBaseChecked)
        {
          Element[] baseelems = GetAllElementsOfType("base");
          // Each BASE element with an href overwrites the previous one, so the last one with an
          // href wins.
          foreach (Element baseelem in baseelems)
          {
            // Tady může být více než jeden base element, ale v html stejně není
            // používán, proto vezmi poslední, tj. asi ten správný.
            if (baseelem.HasAttribute("href")) strBaseDir = baseelem.GetAttribute("href");
          }
          bBaseChecked = true;
          // With no BASE href the document URL is used; GetDirectoryName is then applied to either
          // source.
          if (strBaseDir == null) strBaseDir = URL;
          strBaseDir = Ut.File.GetDirectoryName(strBaseDir);
        }
        return strBaseDir;
      }
    }

    /// <summary>
    /// Kódová stránka, kterou byl HTML kód načten.
    /// </summary>
    public int UsedCodePage
    {
      get {return nUsedCodePage;}
      set {nUsedCodePage = value;}
    }

    /// <summary>
    /// Jestli se "nedokonalý" HTML vstup ve spec. režimu má zachovat jak vstupuje (true),
    /// nebo má byrt opravena (false). Detaily viz v DocTester.
    /// Defaultně je vstup opravován.
    /// </summary>
    public bool PreserveIncorrectInput
    {
      get {return bPreserveIncorrectInput;}
      set {bPreserveIncorrectInput = value;}
    }
    
    /// <summary>
    /// Jestli se v režimu LoadJustEncoding načítá pouze header dokumentu (kvůli meta elementu)
    /// charset kvůli CodePage. Tehdy se mohou vyskytnout nedokonalosti v HTML dokumentu,
    /// protože se do něj zanáší jen pouze jeho část. Použijte v tomto případě pouze Strict
    /// mode pro nalezení elementu meta a CodePage, která respektuje.
    /// </summary>
    public bool LoadJustEncodingOrHeader
    {
      get{return bLoadJustEncodingOrHeader;}
      set{bLoadJustEncodingOrHeader = value;}
    }

    /// <summary>
    /// All elements, flat (recursively split children).
    /// </summary>
    public Element[] AllElements
    {
      get {
        if (elemAll != null) return elemAll.AllElements;
        else return new Element[]{};
      }
    }
    
    /// <summary>
    /// All remarks, flat (recursively split children).
    /// </summary>
    public Remark[] AllRemarks
    {
      get {
        if (elemAll != null) return elemAll.AllRemarks;
        else return new Remark[]{};
      }
    }
    
    /// <summary>
    /// All Atoms.
    /// </summary>
    public Atom[] AllAtoms
    {
      get {
        if (elemAll != null) return elemAll.AllAtoms;
        else return new Atom[]{};
      }
    }
    
    /// <summary>
    /// Returns DOCTYPE element or NULL of the element doesn't exist.
    /// </summary>
    public Doctype ElemDOCTYPE
    {
      get {return elemDOCTYPE;}
    }
    
    /// <summary>
    /// Titulek dokumentu, tedy text elementu TITLE, nebo null pokud dokument TITLE neobsahuje.
    /// </summary>
    public string TITLE 
    {
      get 
      { 
        Element elem = ElemTITLE;
        if (elem != null) return elem.InnerText;
        else return null;
      }
      // The title must contain no '<' or '>', and a missing TITLE is created as the last child of
      // HEAD; without HEAD this throws.
      set {
        CheckPureText(value);
        Element elem = ElemTITLE;
        if (elem == null) 
        {
          Element head = ElemHEAD;
          if (head == null) throw new ExceptionMessage("HTML dokument neobsahuje HEAD element");
          elem = new Element("title", head, this);
          head.AddAtom(elem);
        }
        elem.InnerText = value;
      }
    }

    /// <summary>
    /// Element HTML, nebo null pokud dokument neobsahuje. V dobře strukturovaných dokumentech
    /// nabývá hodnoty NodeTyp.TypElement.
    /// </summary>
    public Element ElemHTML
    {
      get {return GetFirstElementOfType("html");}
    }
    /// <summary>
    /// Element HEAD, nebo null pokud dokument neobsahuje. V dobře strukturovaných dokumentech
    /// nabývá hodnoty NodeTyp.TypElement.
    /// </summary>
    public Element ElemHEAD
    {
      get {return GetFirstElementOfType("head");}
    }
    /// <summary>
    /// Element BODY, nebo null pokud dokument neobsahuje. V dobře strukturovaných dokumentech
    /// nabývá hodnoty NodeTyp.TypElement.
    /// </summary>
    public Element ElemBODY
    {
      get {return GetFirstElementOfType("body");}
    }
    /// <summary>
    /// Element TITLE, nebo null pokud dokument neobsahuje. V dobře strukturovaných dokumentech
    /// nabývá hodnoty NodeTyp.TypElement.
    /// </summary>
    public Element ElemTITLE
    {
      get {return GetFirstElementOfType("title");}
    }
    
    /// <summary>
    /// Kaskádové styly v podobě CSS. Pokud žádné nejsou, vrací se pole délky 0.
    /// </summary>
    public Element[] AllStyleSheets
    {
      get { return GetAllStyleSheets(); }
    }

    /// <summary>
    /// Kolekce všech Node v dokumentu na nejvyšší úrovni, naplněn při operaci Load.
    /// </summary>
    public Atom[] TopLevelAtoms
    {
      get {
        if (elemAll != null) return elemAll.TopLevelAtoms;
        else return new Atom[]{};
      }
    }
    
    /// <summary>
    /// Vrací první element na nejvyšší úrovni stromu. Atomy, které nejsou
    /// elementem, ignoruje.
    /// </summary>
    public Element FirstElement
    {
      get {
        Atom[] coll = this.TopLevelAtoms;
        foreach (Atom nd in coll)
        {
          Element elem = nd as Element;
          if (elem != null) return elem;
        }
        return null;
      }
    }
    
    /// <summary>
    /// Vrátí všechny text atomy ze stromu.
    /// The Data with text ".  ." is not included. This doesn't mean
    /// this text is not in source - this is possible the source tag is not TypTextRegistrable
    /// or LengthIsZero.
    /// </summary>
    public Data[] AllHtmlData
    {
      get {
        ArrayList lst = new ArrayList();
        this.elemAll.GetAllData(lst);
        return lst.ToArray(typeof(Data)) as Data[]; 
      }
    }
    
    /// <summary>
    /// Vrací HEAD element, i pokud je nevalidní.
    /// </summary>
    public Element Head
    {
      get {return GetFirstElementOfType("head");}
    }

    /// <summary>
    /// Vrací BODY element, i pokud je nevalidní.
    /// </summary>
    public Element Body
    { 
      get {return GetFirstElementOfType("body");}
    }
    
    /// <summary>
    /// Vrací to co bylo načteno, kromě znaku <!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
    /// Tento odkaz se do HTML kódu nemusí vrátit.
    /// </summary>
    public string OuterHTMLNoDoctype
    {
      get
      {
        if (elemAll == null) return "";
        else return elemAll.OuterHTML;
      }
    }

    /// <summary>
    /// Vrací to co bylo načteno, kromě znaku <!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
    /// Pokud DOCTYPE neexistoval, bude automaticky dodán, jinak je vrácen tak jak původně
    /// v dokumentu byl.
    /// </summary>
    public string OuterHTML
    {
      get
      {
        if (elemAll == null) return "";
        else if (elemDOCTYPE != null || !bGenerateDoctype) return elemAll.OuterHTML;
        else return 
          "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" " + 
          "\"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n" + 
          elemAll.OuterHTML;
      }
    }
    
    private Element elemAll = null;
    private Element elemHTML = null;
    private Element elemXML = null;
    private Doctype elemDOCTYPE = null;

    /// <summary>
    /// Vrací InnerText z celého dokumentu.
    /// </summary>
    public string InnerText
    {
      get 
      {
        return elemAll.InnerText;
      }
    }
    
    /// <summary>
    /// Vrací MainElement, tedy záznam <HTML>, <xml>, ...
    /// Vrací to, co je v souboru zaznamenáno, tedy vč. atomů
    /// před vlastním začátkem <HTML> elementu.
    /// </summary>
    public Element MainElement
    {
      get {return elemAll;}
    }

    private string strURL = null;
    private string strUserInfo = null;
    private string strBaseDir = null;
    private bool bBaseChecked = false;
    private bool bCorrectMsoStuff = false;
    private bool bGenerateDoctype = false;
    private int nUsedCodePage = 0;
    private bool bPreserveIncorrectInput = false;
    private bool bLoadJustEncodingOrHeader = false;

    /// <summary>
    /// Libovolný string, do kterého si aplikace může dávat libovolné informace
    /// </summary>
    public string UserInfo
    {
      set {strUserInfo = value;}
      get {return strUserInfo;}
    }

    /// <summary>
    /// Jestli při OuterHTML se akceptuje Doctype, pokud byl načítán nebo
    /// vypočten atribut tohoto stromu. Defaultně je false, proto jsou
    /// soubory spravovány tak jak jsou na vstupu.
    /// Pokud potřebujete aby jim testy předcházely, nastavte GenerateDoctype=false.
    /// </summary>
    public bool GenerateDoctype
    {
      get { return bGenerateDoctype; }
      set { bGenerateDoctype = value; }
    }

    private static ME.Ut.TimeMeter tmLoadFromString = new ME.Ut.TimeMeter("LoadFromString");

    /// <summary>
    /// Vytvoří kopii dokumentu opětovným načtením jeho HTML kódu.
    /// </summary>
    public Doc Clone()
    {
      // The copy is made by reparsing OuterHTML, so URL, UserInfo, the code page and the loading
      // flags are not carried over, and a generated DOCTYPE becomes a real one in the copy.
      Doc docCopy = new Doc();
      docCopy.LoadFromString(OuterHTML);
      return docCopy;
    }

    /// <summary>
    /// Přidá textové, nebo binární atomy.
    /// </summary>
    /// <param name="atom"></param>
    public void Append(Atom atom)
    {
      // The root is created lazily, so Append works on a document that was never loaded.
      if (elemAll == null) elemAll = new Element("", this);
      elemAll.AddAtom(atom);
    }
    
    /// <summary>
    /// Provádí načtení HTML souboru a jeho rozřadění do hierarchie dat v souboru.
    /// </summary>
    public void LoadFromString(string strHTML)
    {
      // The timer is started outside both try blocks so the finally always stops it, even when
      // parsing throws.
      ME.Html.Doc.tmLoadFromString.Start();
      try
      {
      try
      {
      // All cached state is cleared before the null check, so a null input leaves an empty
      // document whose collection properties return empty arrays.
      elemAll = null;
      elemHTML = null;
      elemXML = null;
      elemDOCTYPE = null;
      strBaseDir = null;
      bBaseChecked = false;

      if (strHTML == null) return;
      // The MS Office correction runs on the raw text, before any parsing, so the parser sees the
      // repaired style attributes.
      if (CorrectMsoStuff)
      {
        strHTML = CorrectMso(strHTML);
      }

      // Vyrobí se luxusní root element.
      int nPos = 0;
      // The root has an empty tag name and holds every top-level atom, including anything before
      // the HTML element.
      elemAll = new Element("", this);

      // Postupně se vyrábějí atomy až do závěru
      bool bIsEndTag;
      char[] collChars;
      Atom atomNext;
      while (true)
      {
        collChars = strHTML.ToCharArray();
        // A null atom with bIsEndTag set does not end the loop; the parser is called again. Only a
        // null atom without an end tag means the end of input.
        atomNext = Parser.ParseAtom(this, collChars, null, ref nPos, out bIsEndTag, false);
        if (atomNext != null)
        {
          elemAll.AddAtom(atomNext);
        }
        else
        {
          // This is the only exit from the loop.
          if (!bIsEndTag) break; // definitivní konec dokumentu
        }
      }
      
      // Poznamenat ?xml: parser cte <?xml ...?> jako poznamku, takze dokument, ktery jim zacina,
      // je XML a jeho koren obsahuje XML elementy.
      Element[] coll;
      Atom[] arrTopAtoms = elemAll.TopLevelAtoms;
      if (arrTopAtoms.Length > 0 && arrTopAtoms[0] is Remark &&
        ((Remark)arrTopAtoms[0]).Text.StartsWith("<?xml"))
        elemXML = elemAll;

      // Poznamenat DOCTYPE
      if (elemAll.AllAtoms.Length > 0)
        if (elemAll.AllAtoms[0].Typ == AtomTyp.TypDoctype)
      {
        elemDOCTYPE = elemAll.AllAtoms[0] as Doctype;
        // Parsing never resets this flag to false, so a value set by a caller or by an earlier
        // load survives a reload.
        bGenerateDoctype = true;
      }

      // Poznamenat html element, pokud existuje.
      coll = elemAll.ElementsOfType("html");
      foreach (Element elem in coll)
      {
        elemHTML = elem;
        break;
      }
      }
      catch (Exception e)
      {
        // The partial tree is dropped so a failed load does not leave a half-built document
        // behind.
        elemAll = null;
        throw;
      }
      }
      finally
      {
        ME.Html.Doc.tmLoadFromString.End();
      }
    }

    /// <summary>
    /// Načte data ze souboru.
    /// </summary>
    public void LoadFromFile(string strFileName)
    {
      try
      {
        byte[] arrData = ME.Ut.File.ReadWholeFileToMemory(strFileName);
        LoadFromMemory(arrData);
      }
      catch (Exception e)
      {
        // Errors are reported and swallowed; the caller gets no exception and the document keeps
        // whatever state the failure left.
        ME.Ut.Message.Error(e);
      }
    }

    /// <summary>
    /// Načte data z pole bajtů.
    /// </summary>
    public void LoadFromMemory(byte[] arrData)
    {
      try
      {
        // If decoding throws, LoadFromString is never reached and the previous tree stays loaded.
        string strHTML = HtmlDecoder.GetHTMLInString(arrData, null, out nUsedCodePage);
        UsedCodePage = nUsedCodePage;
        LoadFromString(strHTML);
      }
      catch (Exception e)
      {
        ME.Ut.Message.Error(e);
      }
    }

    /// <summary>
    /// Enumeruje komentáře v aktuálním stromě.
    /// </summary>
    public Remark[] GetAllRemarks()
    {
      ArrayList lst = new ArrayList();

      if (elemAll != null)
      {
        elemAll.GetAllRemarks( lst);
        return lst.ToArray(typeof(Remark)) as Remark[];
      }
      else return new Remark[]{};
    }

    /// <summary>
    /// Vrací první element daného tagu s daným atributem a jeho hodnotou,
    /// nebo null, pokud takový element neexistuje.
    /// </summary>
    public Element GetFirstElement(string strTag, string strAttrName, string strAttrValue)
    {
      Element[] arr = GetElements(strTag, strAttrName, strAttrValue);
      if (arr.Length > 0) return arr[0];
      else return null;
    }
    
    /// <summary>
    /// Vrací jeh element, který obsahuje daný atribut.
    /// Pokud element neexisuje, vrací null.
    /// </summary>
    public Element GetFirstElementHavingAttr(string strAttrName)
    {
      Element[] arr = GetElementsHavingAttr(strAttrName);
      if (arr.Length > 0) return arr[0];
      else return null;
    }

    /// <summary>
    /// Vrací jen první element daného typu.
    /// Pokud element neexisuje, vrací null.
    /// </summary>
    public Element GetFirstElementOfType(string strTag)
    {
      Element[] arr = GetAllElementsOfType(strTag);
      if (arr.Length > 0) return arr[0];
      else return null;
    }

    /// <summary>
    /// Vrací všechny elementy daného typu libovolné úrovně ze stromu.
    /// </summary>
    public Element[] GetAllElementsOfType(string strTag)
    {
      ArrayList arr = new ArrayList();
      if (elemAll != null)
      {
        elemAll.GetElementsOfType(strTag, arr);
        return arr.ToArray(typeof(Element)) as Element[];
      }
      else
      {
        return new Element[]{};
      }
    }

    /// <summary>
    /// Vrací všechny elementy daného tagu s daným atributem a jeho hodnotou.
    /// </summary>
    public Element[] GetElements(string strTag, string strAttribName, string strAttribValue)
    {
      ArrayList arr = new ArrayList();
      if (elemAll != null)
      {
        elemAll.GetElements(strTag, strAttribName, strAttribValue, arr);
        return arr.ToArray(typeof(Element)) as Element[];
      }
      else return new Element[]{};
    }

    /// <summary>
    /// Vrací veškeré elementy, které mají definován daný atribut.
    /// </summary>
    public Element[] GetElementsHavingAttr(string strAttrName)
    {
      ArrayList arr = new ArrayList();
      this.elemAll.GetElementsHavingAttr(strAttrName, arr);
      return arr.ToArray(typeof(Element)) as Element[];
    }

    /// <summary>
    /// Provede selftest načitací a exportní funkce.
    /// </summary>
    public void SelfTest()
    {
      // Round-trips the tree through its own output and checks element count and original tag
      // names; Debug.Assert only fires in debug builds.
      string strHTML2 = elemAll.OuterHTML;
      Doc docCopy = new Doc();
      docCopy.LoadFromString(strHTML2);
      
      Element[] collEls1 = this.AllElements;
      Element[] collEls2 = docCopy.AllElements;
      System.Diagnostics.Debug.Assert(collEls1.Length == collEls2.Length);

      for (int i = 0; i < collEls1.Length; i++)
      {
        Element el1 = collEls1[i];
        Element el2 = collEls2[i];
        System.Diagnostics.Debug.Assert(el1.TagNameOriginal == el2.TagNameOriginal);
      }
    }

    /// <summary>
    /// Sestaví absolutní URL z relativní URL, přidáním zakladního adr. dokumentu.
    /// </summary>
    public string BuildAbsoluteURL(string strRelativeURL)
    {
      string strRelUrl = strURL;
      if (strRelUrl != null)
      {
        for (int i = strRelUrl.Length - 1; i >= 0; i--)
        {
          char ch = strRelUrl[i];
          if (ch == '/' || ch == '\\')
          {
            strRelUrl = strRelUrl.Substring(0, i + 1);
            break;
          }
        }
      }
      return Ut.File.MakeWebAbsolutePath(strRelUrl, strRelativeURL);
    }

    /// <summary>
    /// Vyhledá Text.InnerHTML za daným textem v parametru a vrací něj. Nerespektuje
    /// elementy v mezičase.
    /// </summary>
    public string GetTextBehind(string strMatch)
    {
      int nLen = strMatch.Length;
      Atom[] arrBodyAtoms = Body.AllAtoms;
      int nCount = arrBodyAtoms.Length;
      for (int i = 0; i < nCount; i++)
      {
        Atom atom = arrBodyAtoms[i];
        if (atom.Typ != AtomTyp.TypData) continue;
        Data data = atom as Data;
        string strInnerHTML = data.Text;
        if (Ut.Text.IsEmpty(strInnerHTML)) continue;
        // The text following the match in the same Data atom is returned trimmed, e.g. "Price:
        // 100" with "Price:" gives "100".
        int nFindPos = strInnerHTML.IndexOf(strMatch);
        if (nFindPos < 0) continue;
        int nStart = nFindPos + nLen;
        for (; nStart < strInnerHTML.Length; nStart++)
        {
          if (!char.IsWhiteSpace(strInnerHTML[nStart])) break;
        }
        if (nStart < strInnerHTML.Length)
        {
          string strReturn = strInnerHTML.Substring(nStart).Trim();
          return strReturn;
        }
        else 
        {
          // Takže není nic za sebou. Pokračovat v další data do tohoto nodu.
          i++;
          for (; i < nCount; i++)
          {
            atom = arrBodyAtoms[i];
            if (atom.Typ != AtomTyp.TypData) continue;
            data = atom as Data;
            strInnerHTML = data.Text;
            if (Ut.Text.IsEmpty(strInnerHTML)) continue;
            return strInnerHTML.Trim();
          }
        }
      }
      return null;
    }
    
    internal static void CheckPureText(string strText)
    {
      // Null counts as pure text; any '<' or '>' is rejected.
      if (strText == null) return;
      if (strText.IndexOf('<') >= 0 || strText.IndexOf('>') >= 0)
        throw new ExceptionMessage("Hodnota není čistý HTML text: " + strText);
    }

    /// <summary>
    /// Opravuje URL na absolutní na této stránce.
    /// </summary>
    /// <param name="strHRef"></param>
    public string MakeURLAbsolute(string strHRef)
    {
      if (Ut.Text.IsEmpty(strHRef)) return strHRef;
      
      // A query-only href is appended to the document URL after GetURLWithoutParams instead of
      // being resolved against BaseDir.
      if (strHRef.StartsWith("?"))
        strHRef = Ut.File.GetURLWithoutParams(URL) + strHRef;
      else
        strHRef = Ut.File.CompleteURL(strHRef, BaseDir, Ut.ProtocolType.HTTP);
      
      return strHRef;
    }
    
    /// <summary>
    /// Opravuje URL na absolutní na této stránce. 
    /// </summary>
    /// <param name="strHRef"></param>
    public static string MakeURLAbsolute(string strHRef, string strBaseDir)
    {
      if (Ut.Text.IsEmpty(strHRef)) return strHRef;
      
      strHRef = Ut.File.CompleteURL(strHRef, strBaseDir, Ut.ProtocolType.HTTP);      
      return strHRef;
    }

    /// <summary>
    /// Vrací TRUE, pokud tato adresa je klientská stránka na tomto serveru.
    /// </summary>
    /// <param name="strURL"></param>
    /// <returns></returns>
    public bool IsURLInternal(string strURL)
    {
      // Two URLs count as internal when GetDomain2Rad gives paths that PathsAreIdentical accepts.
      string strHRef_Dom = Ut.File.GetDomain2Rad(strURL);
      string strBase_Dom = Ut.File.GetDomain2Rad(this.URL);
      return Ut.File.PathsAreIdentical(strHRef_Dom, strBase_Dom);
    }

    /// <summary>
    /// Vyhledá form, ve kterém je schován submit button s daným textem, nebo
    /// null, pokud takový neexistuje. Pokud existuje více takových formů, 
    /// vrací se chyba.
    /// </summary>
    public Element FindFormBySubmitButtonText(string strButtonText)
    {
      Element elemFound = null;

      Element[] collForms = this.GetAllElementsOfType("form");
      foreach (Element elemForm in collForms)
      {
        Element[] collInputs  = elemForm.GetElements("input", "type", "submit");
        foreach (Element elemSubmit in collInputs)
        {
          string strButtonRead = elemSubmit["value"];
          if (strButtonRead == strButtonText) 
          {
            // The break below only leaves the button loop, so a second form with the same button
            // text reaches this throw, while two such buttons in one form do not.
            if (elemFound != null)
              throw new ExceptionMessage("Více formů obsahuje submit button \"" +
                strButtonText + "\" na stránce " + this.URL);
            elemFound = elemForm;
            break;
          }
        }
      }

      return elemFound;

    }

    /// <summary>
    /// Vrací URL pro redirect uvedený v tagu meta pokud existuje, v opačném případě
    /// vrací null.
    /// </summary>
    /// <returns></returns>
    public string GetMetaRefreshURL()
    {
      Element elem = GetFirstElement("meta", "http-equiv", "refresh");
      if (elem == null) return null;
      string strContent = elem["content"];
      // The content must split into exactly two sections, e.g. "5;URL=next.html": the "url" prefix
      // is matched case-insensitively, then "=" is required and quotes are trimmed, giving
      // "next.html".
      string[] arr = Ut.Text.SplitToSectionsStr(strContent, ';');
      if (arr.Length == 2)
      {
        string strPart = arr[1];
        if (strPart.ToLower().StartsWith("url")) 
        {
          strPart = strPart.Substring(3).Trim();
          if (strPart.StartsWith("=")) 
          {
            strPart = strPart.Substring(1);
            return Ut.Text.TrimQuotes(strPart);
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Translates all links based on the function translation.
    /// </summary>
    public void TranslateURL(Interface.ITranslateURL fun, object obj)
    {    
      Link[] arrNonPageLinks;
      Link[] arrPageLinks;
      Link[] arrScriptLinks;
      GetAllLinksInternal(true, out arrPageLinks, out arrNonPageLinks, out arrScriptLinks, fun, obj);
    }

    /// <summary>
    /// Vrací všechny page linky v dokumentu. Non-page linky neobsahuje.
    /// </summary>
    public Link[] GetAllPageLinks()
    {
      Link[] arrNonPages;
      Link[] arrPages;
      Link[] arrScripts;
      GetAllLinksInternal(false, out arrPages, out arrNonPages, out arrScripts, null, null);
      return arrPages;
    }

    /// <summary>
    /// Vrací pouze absolutní linky ve stránce připravené ke stažení, tedy zdroje
    /// lokalizované na jiném URL než předpokladané na serveru. Linky jsou v absolutní URL.
    /// </summary>
    public void GetAllLinks(out string[] arrPages, out string[] arrNonPages, out string[] arrScripts)
    {
      GetAllLinksInternal(false, out arrPages, out arrNonPages, out arrScripts, null, null);
    }

    /// <summary>
    /// Vrací pouze absolutní linky ve stránce připravené ke stažení, tedy zdroje
    /// lokalizované na jiném URL než předpokladané na serveru. Linky jsou v absolutní URL.
    /// </summary>
    public void GetAllLinks(out Link[] arrPages, out Link[] arrNonPages)
    {
      Link[] arrScripts;
      GetAllLinksInternal(false, out arrPages, out arrNonPages, out arrScripts, null, null);
    }

    /// <summary>
    /// Vrací všechny linky ve stránce, při potřebě jejich změny. V arr
    /// nalezne všechny stylesheet, image, javascript link. Uvede script
    /// bez kontextu, vrací opravdu jen URL uvedené ve stránce.
    /// </summary>
    private void GetAllLinksInternal(
      bool bTranslate,
      out string[] arrPagesOut,
      out string[] arrNonPagesOut, 
      out string[] arrScriptsOut, 
      Interface.ITranslateURL fun, 
      object obj)
    {
      Link[] arrPages;
      Link[] arrNonPages;
      Link[] arrScripts;
      GetAllLinksInternal(bTranslate, out arrPages, out arrNonPages, out arrScripts, fun, obj);
      // SortedList keys remove duplicate target URIs and sort the result, so the string arrays can
      // be shorter than the Link arrays.
      SortedList lstPages = new SortedList();
      SortedList lstNonPages = new SortedList();
      SortedList lstScripts = new SortedList();
      foreach (Link lnk in arrPages) lstPages[lnk.TgtURIFine] = lnk.TgtURIFine;
      foreach (Link lnk in arrNonPages) lstNonPages[lnk.TgtURIFine] = lnk.TgtURIFine;
      foreach (Link lnk in arrScripts) lstScripts[lnk.TgtURIFine] = lnk.TgtURIFine;
      arrPagesOut    = Ut.List.KeysToArray(lstPages, typeof(string)) as string[];
      arrNonPagesOut = Ut.List.KeysToArray(lstNonPages, typeof(string)) as string[];
      arrScriptsOut  = Ut.List.KeysToArray(lstScripts, typeof(string)) as string[];    
    }

    /// <summary>
    /// Vrací všechny linky ve stránce, při potřebě jejich změny. V arr
    /// nalezne všechny stylesheet, image, javascript link. Uvede script
    /// bez kontextu, vrací opravdu jen URL uvedené ve stránce.
    /// </summary>
    private void GetAllLinksInternal(
      bool bTranslate,
      out Link[] arrPagesOut,
      out Link[] arrNonPagesOut,
      out Link[] arrScriptsOut,
      Interface.ITranslateURL fun, 
      object obj)
    {
      ArrayList arrPages   = new ArrayList();
      ArrayList arrNonPages = new ArrayList();
      ArrayList arrScripts = new ArrayList();

      // With bTranslate set, each URL is rewritten in place through fun and the page and non-page
      // lists stay empty; otherwise nothing is modified and links are only collected.
      foreach (Element elem in AllElements)
      {
        string strSrc = elem.SRC_Absolute;
        if (strSrc != null)
        {
          if (bTranslate)               
            elem.SRC = fun.Translate(elem.SRC_Absolute, obj);
          else 
          {
            // Frame and iframe sources count as pages; every other src, such as images or scripts,
            // counts as a non-page resource.
            switch (elem.TagName)
            {
              case "frame":
              case "iframe":
                arrPages.Add(new Link(URL, strSrc, elem));
                break;
              default:
                arrNonPages.Add(new Link(URL, strSrc, elem));
                break;
            }
          }
        }

        string strHRef = elem.HREF_Absolute;
        // Script and mail hrefs are no links, as in ParserData.AddLink; fragment hrefs are skipped too.
        string strHRefLower = Ut.Text.ToLower(elem.HREF);
        if (strHRef != null && !strHRefLower.StartsWith("javascript:") && !strHRefLower.StartsWith("mailto:") && !strHRefLower.StartsWith("#"))
        {
          if (bTranslate) 
            elem.HREF = fun.Translate(elem.HREF_Absolute, obj);
          else 
          {
            // Only link elements with rel="stylesheet" (any case) are non-page; every other href
            // counts as a page.
            if (IsItStylesheet(elem))
              arrNonPages.Add(new Link(URL, strHRef, elem));
            else 
              arrPages.Add(new Link(URL, strHRef, elem));
          }
        }

        string strBkgr = elem["background"];
        if (strBkgr != null)
        {
          strBkgr = Ut.File.PurifyPathLeaveProtocol(strBkgr);
          strBkgr = this.MakeURLAbsolute(strBkgr);
          if (bTranslate)
            elem["background"] = fun.Translate(strBkgr, obj);
          else
            arrPages.Add(new Link(URL, strBkgr, elem));
        }

        // tag "meta" { "http-equiv": "refresh" }
        if (elem.TagName == "meta")
        {
          if (Ut.Text.ToLower(elem["http-equiv"]) == "refresh")
          {
            string strRef = elem["content"];
            if (strRef != null)
            {
              // The "URL=" marker is found in any case, as in GetMetaRefreshURL.
              int n = strRef.IndexOf("URL=", StringComparison.OrdinalIgnoreCase);
              if (n >= 0) 
              {
                strHRef = strRef.Substring(n + 4);
                strHRef = this.MakeURLAbsolute(strHRef);
                if (bTranslate)
                {
                  strHRef = fun.Translate(strHRef, obj);
                  // Everything up to and including "URL=" is kept, and the rest of the content is
                  // replaced by the translated address.
                  string strContent = strRef.Substring(0, n + 4);
                  strContent += strHRef;
                  elem["content"] = strContent;
                }
                else 
                {
                  arrPages.Add(new Link(URL, strHRef, elem));
                }
              }
            }
          }
        }

        // Only style properties listed in CouldContainURL and whose value starts with "url" are
        // treated as links; "none" is skipped.
        string[] arrTags = Css.RuleSetInner.CouldContainURL;
        foreach (string strTag in arrTags)
        {
          string strStyle = elem.Style[strTag];
          if (strStyle != null && strStyle.ToLower() != "none" && 
            strStyle.ToLower().Trim().StartsWith("url"))
          {
            strStyle = Ut.File.PurifyPath(strStyle);
            strStyle = Ut.Text.TrimQuotes(strStyle);
            strStyle = MakeURLAbsolute(strStyle);
            if (bTranslate)
              elem.Style[strTag] = @"url('" + fun.Translate(strStyle, obj) + "')";
            else
              arrNonPages.Add(new Link(URL, strStyle, null));
          }
        }

        string[] arrAttribs = elem.AttributeNames;
        foreach (string strAttrib in arrAttribs)
        {
          // Every attribute whose name starts with "on" is treated as inline script and passed to
          // the script analyzer.
          if (strAttrib.StartsWith("on"))
          {
            string strScript = elem.GetAttribute(strAttrib);
            ScriptAnalyzer.AnalyzeScript(
              bTranslate, strScript, BaseDir, arrScripts, fun, obj, URL);
          }
        }

        if (elem.TagName == "script")
        {
          ScriptAnalyzer.AnalyzeScript(
            bTranslate, elem.InnerHTML, BaseDir, arrScripts, fun, obj, URL);
        }
      }

      arrPagesOut    = arrPages.ToArray(typeof(Link)) as Link[];
      arrNonPagesOut = arrNonPages.ToArray(typeof(Link)) as Link[];
      arrScriptsOut  = arrScripts.ToArray(typeof(Link)) as Link[];
    }

    /// <summary>
    /// Vrací stránku aktuálně nacházející se ve stránce, v kódování která je
    /// specifikováno znakem <?xml version="1.0" encoding="ISO-8859-2"?>.
    /// Taková stránka musí jít korektně zpracovat v Internet Exploreru.
    /// </summary>
    /// <returns></returns>
    public byte[] GetHTMLByteData()
    {
      string strHTML;
      strHTML = this.OuterHTML;
      int nCodePage = UsedCodePage;
      
      // U UTF-8 dávat vedoucí BOM prázdný string, pokud už nebyl dodán do
      // zpracovávaného doc.
      if (nCodePage == 0) nCodePage = Encoding.UTF8.CodePage;
      if (nCodePage == Encoding.UTF8.CodePage)
      {
        // For UTF-8 a U+FEFF character is prepended unless already present, so the bytes start
        // with EF BB BF; empty output gets no BOM.
        if (strHTML.Length > 0)
          if (strHTML[0] != 0xFEFF) strHTML = "\uFEFF" + strHTML;
      }

      Encoding eco = Encoding.GetEncoding(nCodePage);
      byte[] arrRes = eco.GetBytes(strHTML);
      string strCheck = eco.GetString(arrRes);
      if (strCheck != strHTML)
      {
      }
      return arrRes;
    }

    /// <summary>
    /// Removes the base element.
    /// </summary>
    public void RemoveBaseElement()
    {
      Element[] arrElems = GetAllElementsOfType("base");
      foreach (Element elem in arrElems)
      {
        elem.Destroy();
      }
      // The cache must be cleared so BaseDir falls back to the URL after the BASE elements are
      // gone.
      BaseDirDeleteCache();
    }

    private bool IsItStylesheet(Element elem)
    {
      switch (elem.TagName)
      {
        case "link":
          string strRel = elem["rel"];
          // Only an exact "stylesheet" value matches, ignoring case; values with several rel
          // tokens do not.
          return Ut.Text.EqualNoCase(strRel, "stylesheet");
      }
      return false;
    }
    
    internal void BaseDirDeleteCache()
    {
      bBaseChecked = false;
      strBaseDir = null;
    }


    /// <summary>
    /// Vrací první element XML, nalezený podle tagu isolovaného od lomítek.
    /// P. př. ElemXML = /NewDataSet/Doktor.
    /// Pokud element neexistuje, vrací null.
    /// </summary>
    public Element XPathGetFirstElement(string strPath)
    {
      Element[] arr = XPathGetElements(strPath);
      if (arr.Length > 0) return arr[0];
      else return null;
    }

    /// <summary>
    /// Vrací XML node definovaný cestou ElemXML = /NewDataSet/Doktor
    /// </summary>
    /// <param name="strPath"></param>
    /// <returns></returns>
    public Element[] XPathGetElements(string strPath)
    {
      // Each path section selects child elements of the previous level by tag name, ignoring case;
      // a leading '/' is skipped and an empty path gives an empty result.
      string[] arrSects = ME.Ut.Text.SplitToSectionsStr(strPath.TrimStart('/'), '/');
      if (elemXML == null)
        throw new ExceptionMessage("XML soubor neobsahuje element <?xml version= ... ?> :: " + URL);
      // The root must have exactly one child element, which acts as the single document root.
      if (elemXML.ChildElements.Length != 1)
        throw new ExceptionMessage("XML soubor má jiný počet hlavních elementů než jeden:\n" + URL);
      ArrayList arrLevel = new ArrayList();
      arrLevel.Add(elemXML);
      ArrayList arrNext = new ArrayList();
      for (int i = 0; i < arrSects.Length; i++)
      {
        string strName = arrSects[i];
        arrNext = new ArrayList();
        foreach (Element elemParent in arrLevel)
        {
          foreach (Atom atom in elemParent.ChildAtoms)
          {
            Element elemChild = atom as Element;
            if (elemChild != null && ME.Ut.Text.EqualNoCase(elemChild.TagName, strName)) arrNext.Add(elemChild);
          }
        }
        arrLevel = arrNext;
      }

      return arrNext.ToArray(typeof(Element)) as Element[];
    }

    /// <summary>
    /// Koriguje v HTML výstupu výskyt prvků MS Office stylesheet, ve smyslu, že 
    /// opraví výskyty např. style=&quot;styly; oddělené; středníkem&quot; tak,
    /// že je správně nahradí za style="styly; oddělené; středníkem" v čisté pro
    /// nadefinování stylu v html odkaze. Překoná následně test SelfTest.
    /// </summary>
    /// <param name="strHTML"></param>
    /// <returns></returns>
    private string CorrectMso(string strHTML)
    {
      string strP = @"style=&quot;";      
      string strK = @"&quot;";
      int nP = strHTML.IndexOf(strP);
      while (true)
      {
        if (nP < 0) return strHTML;
        int nK = strHTML.IndexOf(strK, nP + strP.Length);
        int nEl = strHTML.IndexOf('>', nP);
        // Without a closing &quot; or a '>' after the opening, the rest of the text is left as it
        // is.
        if (nK < 0 || nEl < 0) return strHTML;
        
        // Jestliže je uzavřovací &quot; před koncem elementu, je to nenávratně divné.
        if (nK < nEl)
        {
          string strHybr = @"style=""";
          strHTML = strHTML.Remove(nP, strP.Length);
          strHTML = strHTML.Insert(nP, strHybr);
          // The opening replacement is 5 characters shorter (12 for style=&quot; versus 7 for
          // style="), so the closing position moves back by 5.
          nK = nK - strP.Length + strHybr.Length;
          strHTML = strHTML.Remove(nK, strK.Length);
          strHTML = strHTML.Insert(nK, @"""");
        }
        
        nP = strHTML.IndexOf(strP, nP + strP.Length);
      }
    }

    /// <summary>
    /// Vrací všechny kaskádové styly v dokumentu odkazované z linku do hlavičky, nebo prázdné pole.
    /// </summary>
    private Element[] GetAllStyleSheets()
    {
      Element elemHEAD = ElemHEAD;
      if (elemHEAD == null) return new Element[]{};

      ArrayList elements = new ArrayList();
      Element[] arr = elemHEAD.GetElements("link", "rel", "stylesheet");
      foreach (Element elem in arr)
      {
        elements.Add(elem);
      }
      
      return elements.ToArray(typeof(Element)) as Element[];
    }

    /// <summary>
    /// Vrací kontent v metatag keywords отделенный запятыми,
    /// или NULL, если не были найдены на странице.
    /// </summary>
    /// <returns></returns>
    private string GetMetaKeywordsString()
    {
      string strRes = null;
      Element[] arr = GetElements("meta", "name", "keywords");
      foreach (Element el in arr)
      {
        string strKey = el["Content"];
        // Keywords from several meta tags are joined with commas, e.g. "a,b" and "c" give "a,b,c";
        // without any tag the result is null.
        if (strRes != null) strRes += ",";
        strRes += strKey;
      }
      return strRes;
    }

    /// <summary>
    /// Klíčová slova z meta tagů keywords oddělená čárkami, nebo null.
    /// </summary>
    public string MetaKeywordsString
    {
      get { return GetMetaKeywordsString(); }
    }

    /// <summary>
    /// Jestli se při načítání mají opravovat styly z MS Office (viz CorrectMso).
    /// </summary>
    public bool CorrectMsoStuff
    {
      get { return bCorrectMsoStuff; }
      set { bCorrectMsoStuff = value; }
    }

    /// <summary>
    /// Вызывает все HREF элементы страниц
    /// </summary>
    public string[] AllHRefs
    {
      get
      {
        if (Body == null) return new string[0];
        ArrayList arrHRefs = new ArrayList();
        foreach (Element elem in Body.GetElementsHavingAttr("href")) arrHRefs.Add(elem.HREF);
        return arrHRefs.ToArray(typeof(string)) as string[];
      }
    }

    /// <summary>
    /// Вызывает все HREF элементы страниц абсолютно
    /// </summary>
    public string[] AllHRefsAbsolute
    {
      get
      {
        string[] allHRefs = AllHRefs;
        string[] arrRes = new string[allHRefs.Length];
        // The result keeps the order and length of AllHRefs.
        for (int i = 0; i < allHRefs.Length; i++)
        {
          arrRes[i] = this.MakeURLAbsolute(allHRefs[i]);
        }
        return arrRes;
      }
    }
    
    /// <summary>
    /// Вызывает absolute все HREF элементы страницы, принадлежащие этому же сайту.
    /// </summary>
    public string[] AllInternalHRefs
    {
      get
      {
        ArrayList arrRes = new ArrayList();
        string[] allHRefs = AllHRefsAbsolute;
        foreach (string s in allHRefs)
        {
          if (IsURLInternal(s)) arrRes.Add(s);
        }
        return arrRes.ToArray(typeof(string)) as string[];
      }
    }
  }
}
