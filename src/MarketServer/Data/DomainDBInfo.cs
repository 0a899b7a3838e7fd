using System;
using System.Xml;

namespace ME.MarketServer.Data
{
  /// <summary>
  /// Info o doméně v databázi domén
  /// </summary>
  public class DomainDBInfo
  {
    #region Members
    public int      DomainID   = 0;      // ID domény
    public string   Code       = null;   // Jméno domény
    public string   Owner      = null;   // Vlastník domény
    #endregion Members

    #region Construction / destruction
    // ================================================================
    /// <summary>
    /// Konstruktor, který zrekonstruuje svůj obsah z XML
    /// </summary>
    /// <param name="elem">XML element s popisem domény</param>
    // ================================================================
    public DomainDBInfo(XmlElement elem)
    {
      DomainID  = Convert.ToInt32(elem.GetAttribute("DomainID"));
      Code      = elem.GetAttribute("Code");
      Owner     = elem.GetAttribute("Owner");
    }
    #endregion Construction / destruction
  }
}
