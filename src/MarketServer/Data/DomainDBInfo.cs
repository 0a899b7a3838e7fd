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
    public string   Code       = null;   // Jméno domény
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
      Code      = elem.GetAttribute("Code");
    }
    #endregion Construction / destruction
  }
}
