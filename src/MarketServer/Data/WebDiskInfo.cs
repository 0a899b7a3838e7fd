using System;
using System.Xml;

namespace ME.MarketServer.Data
{
  /// <summary>
  /// Info o WEBu na disku serveru
  /// </summary>
  public class WebDiskInfo
  {
    #region Members
    public long     Size       = 0;      // Velikost souborů WEBu v bajtech
    #endregion Members

    #region Construction / destruction
    // ================================================================
    /// <summary>
    /// Konstruktor, který zrekonstruuje svůj obsah z XML
    /// </summary>
    /// <param name="elem">XML element (row) s popisem WEBu na disku</param>
    // ================================================================
    public WebDiskInfo(XmlElement elem)
    {
      Size      = Convert.ToInt64(elem.GetAttribute("Size"));
    }
    #endregion Construction / destruction
  }
}
