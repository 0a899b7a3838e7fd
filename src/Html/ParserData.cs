using System.Collections;
using ME.Ut;

namespace ME.Html
{
  // ======================================================================
  /// <summary>
  /// Sbira pokladni informace pri parsovani HTML dokumentu.
  /// </summary>
  // ======================================================================

  public class ParserData
  {
    #region Private items

    StringContent stcPageTitle = new StringContent();	// Titulek parsovane stranky.

    Parameter param = new Parameter();					// Parametry obsazene v odkazech <A ... >
    Parameter paramCss = new Parameter();				// Odkazy na Cascade Style Shets

    ArrayList arrPages = new ArrayList();				// Odkazy na dalsi HTML stranky.
    ArrayList arrNonPages = new ArrayList();			// Odkazy na vsechno krome HTML stranek.
    ArrayList arrScripts = new ArrayList();				// Odkazy na skripty (includovane nebo z <SCRIPT LANGUAGE="JavaScript">.

    /// <summary>
    /// Set by SetCurrentLink, or by AddPageLink with bIsItAnchor true.
    /// </summary>
    Link linkCurrent = null;							// Link actual parsed (anchor <A HREF ...).
    ArrayList arrLinkTexts = new ArrayList();			// Bloky textu v ramci jednoho odkazu.
	string strURL;
	string strBaseURL;
    #endregion Private items

    #region URL / BaseURL

	public string URL
	{
		get
		{
			return this.strURL;
		}
		set
		{
			this.strURL = value;
		}
	}

	public string BaseURL
	{
		get
		{
			return this.strBaseURL;
		}
		set
		{
			// Stores the directory part of the value, not the value itself. Reading BaseURL back
			// gives a different string from the one assigned; null stays null.
			this.strBaseURL = value == null ? null : ME.Ut.File.GetDirectoryName(value);
		}
	}
#endregion

	#region Accessors

    // ----------------------------------------------------------------------
    /// <summary>
    /// Pristup k parametru.
    /// </summary>
    // ----------------------------------------------------------------------

    public StringContent PageTitle
    {
      get
      {
        return this.stcPageTitle;
      }
      set
      {
        this.stcPageTitle = value;
      }
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Pristup k parametru.
    /// </summary>
    // ----------------------------------------------------------------------

    public Parameter Param
    {
      get
      {
        return this.param;
      }
      set
      {
        this.param = value;
      }
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Pristup k parametru.
    /// </summary>
    // ----------------------------------------------------------------------

    public Parameter ParamCSS
    {
      get
      {
        return this.paramCss;
      }
      set
      {
        this.paramCss = value;
      }
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Read only. Pristup k poli odkazu na dalsi HTML stranky.
    /// </summary>
    // ----------------------------------------------------------------------

    public Link[] ArrPages
    {
      get
      {
        // Each read copies the list into a new array. Changing that array does not change the
        // list, but the Link objects are shared.
        return (Link[]) this.arrPages.ToArray(typeof(Link));
      }
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Read only. Pristup k poli odkazu na ostatni soubory krom HTML stranek.
    /// </summary>
    // ----------------------------------------------------------------------

    public Link[] ArrNonPages
    {
      get
      {
        return (Link[]) this.arrNonPages.ToArray(typeof(Link));
      }
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Read only. Pristup k poli odkazu na nactene skripty.
    /// </summary>
    // ----------------------------------------------------------------------

    public Link[] ArrScripts
    {
      get
      {
        return (Link[]) this.arrScripts.ToArray(typeof(Link));
      }
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Read only. Pristup k Current Link. Je to anchor, ktery se v danou chvili parsuje.
    /// </summary>
    // ----------------------------------------------------------------------

    public Link CurrentLink
    {
      get
      {
        return this.linkCurrent;
      }

    }
    #endregion

    #region Constructors

    // ----------------------------------------------------------------------
    /// <summary>
    /// Konstruktor.
    /// </summary>
    // ----------------------------------------------------------------------

    public ParserData()
    {
		this.URL = null;
		this.BaseURL = null;
	}

    // ----------------------------------------------------------------------
    /// <summary>
    /// Konstruktor.
    /// </summary>
    // ----------------------------------------------------------------------

    public ParserData(string strURL)
    {
		this.URL = strURL;
		// Both come from the same address: URL keeps it whole and BaseURL keeps its directory.
		this.BaseURL = strURL;
	}

    #endregion

    #region Public methods

    // ----------------------------------------------------------------------
    /// <summary>
    /// Nastavi Current Link. Je to anchor, ktery se v danou chvili parsuje.
    /// </summary>
    /// <param name="link">Link, ktery se nastavi jako Current.</param>
    // ----------------------------------------------------------------------

    public void SetCurrentLink(Link link)
    {
      // Before the switch, the outgoing link's Text is set from its collected pieces, joined and
      // trimmed. Passing null ends collection.
      if (this.linkCurrent!=null)
      {
        string strText = "";

        foreach (StringContent stc in arrLinkTexts)
          strText += stc.Value;

        linkCurrent.Text = strText.Trim();
      }

      this.linkCurrent = link;
      // Cleared after the switch, so the new link starts with no pieces.
      this.arrLinkTexts.Clear();
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Prida text do ramce textu odkazuj.  Pokud je Current Link == NULL, vraci se bez akce.
    /// </summary>
    /// <param name="stcText">Text pridavany do seznamu textu odkazu.</param>
    /// <remarks>Pokud je Current Link == NULL, vraci se bez akce.</remarks>
    // ----------------------------------------------------------------------

    public void AddText(StringContent stcText)
    {
      // Text that arrives while no link is current is dropped.
      if (this.linkCurrent!=null)
        arrLinkTexts.Add(stcText);
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Zadrzi aktualnni text odkazu. Pokud je predchozi posledni 
    /// adr[pred aktualnim praznym] cast textu biely znak, nic no neprida, 
    /// jinak texto siznidne
    /// </summary>
    // ----------------------------------------------------------------------

    public void BreakCurrentText()
    {
      // Adds one space only when the last piece does not already end in whitespace, so repeated
      // breaks never stack spaces. The last piece must be non-empty, because its character at
      // Length-1 is read.
      if (this.linkCurrent!=null && this.arrLinkTexts.Count>0)
      {
        StringContent stc = (StringContent) this.arrLinkTexts[this.arrLinkTexts.Count-1];

        if (!char.IsWhiteSpace(stc.Value[stc.Value.Length-1]))
			this.arrLinkTexts.Add(new StringContent(" "));
      }
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Prida odkaz na dalsi stranku.
    /// Absolutni adresa je ziskana pomoci aktualni BaseURL.
    /// </summary>
    /// <param name="stcLink">Relativni adresa odkazu, ktery se ma pridat.</param>
    /// <param name="bIsItAnchor">true, odkaz <A> a nastavi se jako current
    /// false, ostatni odkazy</param>
    // ----------------------------------------------------------------------    

    public void AddPageLink(StringContent stcLink, bool bIsItAnchor)
    {
      this.AddLink(stcLink, this.arrPages, bIsItAnchor);
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Prida odkaz na soubor jiny nez HTML stranka.
    /// Absolutni adresa je ziskana pomoci aktualni BaseURL.
    /// </summary>
    /// <param name="stcLink">Relativni adresa odkazu, ktery se ma pridat.</param>
    // ----------------------------------------------------------------------

    public void AddNonPageLink(StringContent stcLink)
    {
      // Non-page and script links never become the current link.
      this.AddLink(stcLink, this.arrNonPages, false);
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Prida odkaz na nacteny (z adresy v atributu SRC). Zaznam v poli je pripraven, ale prazdny a necha se pouze
    /// pro pozdejsi hledani a prirazeni skutecneho zdrojoveho textu skriptu.
    /// Absolutni adresa je ziskana pomoci aktualni BaseURL.
    /// </summary>
    /// <param name="stcLink">Relativni adresa odkazu, ktery se ma pridat.</param>
    // ----------------------------------------------------------------------

    public void AddScriptLink(StringContent stcLink)
    {
      this.AddLink(stcLink, this.arrScripts, false);
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Vypocita absolutni URL z URL retezce try. Ten muze pripadne zacinat '.\'nebo '..\'.
    /// Pokud retezec zacina '#' nemeni se.
    /// </summary>
    /// <param name="stcPath">Cest, ktero se ma prepocit.</param>
    /// <returns>Vypoctena URLError adresa.</returns>
    // ----------------------------------------------------------------------

    public string GetAbsolute(StringContent stcPath)
    {
      // An empty path is returned unchanged.
      if (stcPath.Length>0)
      {
        // Fragment links such as "#top" are kept as they are and are not resolved against BaseURL.
        if (stcPath[0]=='#') return stcPath.Value;

        return ME.Ut.File.CompleteURL(stcPath.Value, this.BaseURL, ME.Ut.ProtocolType.HTTP);

      }
      else
        return stcPath.Value;
    }

    #endregion

    #region Private methods
    // ----------------------------------------------------------------------
    /// <summary>
    /// Prida odkaz do ramce odkazu Absolutni adresa je ziskana pomoci aktualni BaseURL.
    /// </summary>
    /// <param name="stcLink">Relativni adresa odkazu, ktery se ma pridat.</param>
    /// <param name="arrList">Ramce do ktereho odkaz prida.</param>
    /// <param name="bIsItAnchor">true, odkaz <A> a nastavi se jako current
    /// false, ostatni odkazy</param>
    // ----------------------------------------------------------------------

    private void AddLink(StringContent stcLink, ArrayList arrList, bool bIsItAnchor)
    {
      // Such links go into no list and, for an anchor, do not become current. Later AddText calls
      // therefore still feed the previous current link.
      if (stcLink.StartsWithNoCase("javascript:") || stcLink.StartsWithNoCase("mailto:")) return;
      string strAbsURL = this.GetAbsolute(stcLink);
      // The Link records the absolute address.
      Link link = new Link(this.URL, strAbsURL, stcLink);

       arrList.Add(link);

       // SetCurrentLink writes the previous link's Text and clears arrLinkTexts.
       if (bIsItAnchor)
         this.SetCurrentLink(link);
    }
    #endregion
  }
}
