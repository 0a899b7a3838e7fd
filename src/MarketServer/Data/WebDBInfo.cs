using System;
using System.Xml;

namespace ME.MarketServer.Data
{
  /// <summary>
  /// Info pro konkretni WEB
  /// </summary>
  public class WebDBInfo
  {
    #region Members
    public int      WebID      = 0;      // ID WEBu
    public int		SubjectID  = 0;      // ID subjektu
    public string	Name       = null;   // Jmeno WEBu
    public string   WebCode    = null;   // Kod WEBu
    public string   Owner      = null;   // Owner WEBu
    #endregion Members

    #region Construction / destruction
    // ================================================================
    /// <summary>
    /// Konstruktor implicitni
    /// </summary>
    // ================================================================
    public WebDBInfo( )
	{
    }

    // ================================================================
    /// <summary>
    /// Kosntruktor, ktery pres rekonstruuje svuj obsah z XML
    /// </summary>
    /// <param name="elem">XMLovy element obsahajici popis duduci databaze</param>
    // ================================================================
    public WebDBInfo(XmlElement elem)
    {
      // GetAttribute returns an empty string for a missing attribute, and Convert.ToInt32 throws
      // FormatException on it. WebID and SubjectID must therefore be present and numeric.
      WebID     = Convert.ToInt32(elem.GetAttribute("WebID"));
      SubjectID = Convert.ToInt32(elem.GetAttribute("SubjectID"));
      // Attribute names are case-sensitive, and this one is lowercase "name". Missing string
      // attributes give empty strings, not null.
      Name      = elem.GetAttribute("name");
      WebCode   = elem.GetAttribute("WebCode");
      Owner     = elem.GetAttribute("Owner");
	}
    #endregion Construction / destruction
  }
}
