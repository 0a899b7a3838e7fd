/*
 * Builds an HTML page as a list of text fragments that are joined only when FinishDocument is
 * called. StartDocument writes the head with the StyleMain CSS and the opening body tag, and
 * resets the state flags. The heading, text and TableStart methods call CheckStart, so using them
 * before StartDocument starts a document implicitly. The flags bInTable and bInTableRow enforce
 * the order table start, row start, cells, row end, table finish. Each table method throws
 * ArgumentException when called out of that order.
 */
using System;
using System.Collections;

namespace ME.Html
{
  /// <summary>
  /// Pomůcka pro vytvoření html dokumentu
  /// </summary>
  public class Writer
  {
    /// <summary>
    /// bStarted and bFinished guard the document as a whole; bInTable and bInTableRow track an open
    /// table element and an open row.
    /// </summary>
    private bool bStarted = false;
    private bool bFinished = false;
    private bool bInTable = false;
    private bool bInTableRow = false;
    /// <summary>
    /// Kód pro Style na začátek
    /// </summary>
    private string strStyleMain = "body{font-family: Arial;} table{border: solid 2px black; border-collapse: collapse; font-size: 9pt;}td{border: solid 1px gray; padding: 3px;} ";
    /// <summary>
    /// Kód pro Style na začátek
    /// </summary>
    public string StyleMain
    {
      // Read only by StartDocument, so a value set after the document has started applies only
      // from the next StartDocument.
      set { this.strStyleMain = value; }
      get { return this.strStyleMain; }
    }

    /// <summary>
    /// Html kod - odkaz na href
    /// </summary>
    static public string Anchor(string strHRef)
    {
      return Anchor(strHRef, strHRef);
    }
    /// <summary>
    /// Html kod - odkaz na href
    /// </summary>
    static public string Anchor(string strHRef, string strText)
    {
      // The href goes through ME.Ut.File.GetURLWithHttpAndWww while the visible text stays as
      // given; the one-argument overload uses the unmodified URL as text. target=_blank opens the
      // link in a new window.
      strHRef = ME.Ut.File.GetURLWithHttpAndWww(strHRef);
      return "<a href=\"" + strHRef + "\" target=\"_blank\">" + strText + "</a>";
    }


    /// <summary>
    /// Null until StartDocument runs; each write appends one fragment.
    /// </summary>
    private ArrayList arrHTML = null;

    public Writer()
    {
    }

    /// <summary>
    /// Založ html dokument
    /// </summary>
    public void StartDocument()
    {
      StartDocument(null);
    }
    /// <summary>
    /// Založ html dokument
    /// </summary>
    public void StartDocument(string strStyle)
    {
      // A new list discards anything written before, so calling StartDocument again starts an
      // empty document.
      arrHTML = new ArrayList();

      string strDoc = "<html><head><meta content=\"text/html; charset=UTF-8\" http-equiv=\"Content-Type\" /><meta content=\"no\" http-equiv=\"imagetoolbar\" /><style>" + this.strStyleMain + "</style></head>";
      arrHTML.Add(strDoc);
      // strStyle becomes an inline style on body, separate from the CSS block in head.
      if (ME.Ut.Text.IsNotEmpty(strStyle)) {
        arrHTML.Add("<body style=\"" + strStyle + "\">\r\n");
      } else {
        arrHTML.Add("<body>\r\n");
      }
      
      bStarted = true;
      bFinished = false;
      bInTable = false;
      bInTableRow = false;
    }

    public void WriteH1(string strText)
    {
      CheckStart();
      arrHTML.Add("<h1>" + strText + "</h1>\r\n");
    }
    public void WriteH1(string strText, string strStyle)
    {
      CheckStart();
      arrHTML.Add("<h1 style=\"" + strStyle + "\">" + strText + "</h1>\r\n");
    }
    public void WriteH2(string strText)
    {
      CheckStart();
      arrHTML.Add("<h2>" + strText + "</h2>\r\n");
    }
    public void WriteH2(string strText, string strStyle)
    {
      CheckStart();
      arrHTML.Add("<h2 style=\"" + strStyle + "\">" + strText + "</h2>\r\n");
    }
    public void WriteH3(string strText)
    {
      CheckStart();
      arrHTML.Add("<h3>" + strText + "</h3>\r\n");
    }
    public void Write(string strText)
    {
      CheckStart();
      arrHTML.Add(strText);
    }
    public void WriteLine(string strText)
    {
      Write(strText);
      BR();
    }

    /// <summary>
    /// Zalomeni radku
    /// </summary>
    public void BR()
    {
      CheckStart();
      arrHTML.Add("<br />\r\n");
    }
    /// <summary>
    /// Horizontalni cara
    /// </summary>
    public void HR()
    {
      CheckStart();
      arrHTML.Add("<hr />\r\n");
    }

    /// <summary>
    /// Tabulka, zalozeni
    /// </summary>
    public void TableStart()
    {
      TableStart(null);
    }
    public void TableBegin()
    {
      TableStart(null);
    }
    public void TableStart(string strStyle)
    {
      CheckStart();
      // Tables cannot be nested: a second TableStart before TableFinish throws.
      if (bInTable) throw new ArgumentException("Tabulka už je založena");
      if (ME.Ut.Text.IsEmpty(strStyle))
        arrHTML.Add("<table>\r\n");
      else
        arrHTML.Add("<table style=\"" + strStyle + "\">\r\n");
      bInTable = true;
      bInTableRow = false;
    }

    /// <summary>
    /// Tabulka, přidat řádek SIMPLE - TYP STRING
    /// </summary>
    public void TableAddRow(object[] arrColumns)
    {
      TableAddRow(arrColumns, null);
    }
    public void TableAddRowEx(params object[] arrColumns)
    {
      TableAddRow(arrColumns, null);
    }
    /// <summary>
    /// Tabulka, přidat řádek SIMPLE - TYP STRING
    /// </summary>
    public void TableAddRow(object[] arrColumns, string strStyle)
    {
      // The row and cell methods do not call CheckStart; they rely on bInTable, which only
      // TableStart sets, and TableStart starts the document first.
      if (!bInTable)
        throw new ArgumentException("Tabulka není založena");
      // Throws if a row begun with TableRowStart is still open; strStyle styles the tr element,
      // and the cells get their type defaults.
      TableRowStart(strStyle);
      foreach (object objCell in arrColumns)
      {
        TableAddCell(objCell);
      }
      bInTableRow = false;
      arrHTML.Add("</tr>\r\n");
    }
    /// <summary>
    /// Tabulka - začni řádek
    /// </summary>
    public void TableRowStart()
    {
      TableRowStart(null);
    }
    /// <summary>
    /// Tabulka - začni řádek
    /// </summary>
    public void TableRowStart(string strStyle)
    {
      if (!bInTable)
        throw new ArgumentException("Tabulka není založena");
      if (bInTableRow)
        throw new ArgumentException("Řádek už je založen");
      if (ME.Ut.Text.IsEmpty(strStyle))
        arrHTML.Add("<tr>\r\n");
      else
        arrHTML.Add("<tr style=\"" + strStyle + "\">\r\n");
      bInTableRow = true;
    }
    /// <summary>
    /// Tabulka - zakonci radek (neni povinne)
    /// </summary>
    public void TableRowEnd()
    {
      if (!bInTable)
        throw new ArgumentException("Tabulka není založena");
      if (!bInTableRow)
        throw new ArgumentException("Řádek není založena");
      // TableFinish throws while a row is open, so a row begun with TableRowStart must be closed
      // here before the table ends; TableAddRow closes its own row.
      arrHTML.Add("</tr>\r\n");
      bInTableRow = false;
    }
    /// <summary>
    /// Tabulka, přidat buňku - zarovná se to podle typu. 
    /// </summary>
    public void TableAddCell(object obj)
    {
      TableAddCell(obj, null);
    }
    public void TableAddCell(object obj, string strStyle)
    {
      // A null cell becomes an empty string and takes the default branch, giving an empty td.
      if (obj == null) obj = "";
      if (!bInTable)
        throw new ArgumentException("Tabulka není založena");
      if (!bInTableRow)
        throw new ArgumentException("Řádek není založen");
      // The branch is chosen by the runtime type's short name, e.g. a boxed int is named Int32 and
      // is centered; unlisted types such as Int64 fall to the default branch.
      string strType = obj.GetType().Name;
      string strText = null;
      switch(strType)
      {
        case "Decimal":
          // The default alignment is applied only when strStyle is null, so an explicit style,
          // even an empty one, replaces it.
          strText = ME.Ut.Obj.MenaToString((decimal)obj) + "&nbsp;Kč";
          // Non-breaking space characters produced by the formatting are written as the &nbsp;
          // entity, matching the one placed before the unit.
          strText = strText.Replace("\u00A0", "&nbsp;");
          if (strStyle == null) strStyle = "text-align: right;";
          break;
        case "DateTime":
          // ToShortDateString follows the current culture, so the date format depends on the
          // machine's settings.
          strText = ((DateTime)obj).ToShortDateString();
          if (strStyle == null) strStyle = "text-align: right;";
          break;
        case "Double":
        case "Float":
        case "Single":
        case "Int32":
          strText = obj.ToString();
          if (strStyle == null) strStyle = "text-align: center;";
          break;
        default:
          strText = obj.ToString();
          // Newlines in other values become br tags so multi-line text keeps its breaks inside the
          // cell.
          strText = strText.Replace("\n", "<br>");
          break;
      }
      if (ME.Ut.Text.IsEmpty(strStyle))
        arrHTML.Add("<td>" + strText + "</td>");
      else
        arrHTML.Add("<td style=\"" + strStyle + "\">" + strText + "</td>");
    }
    /// <summary>
    /// Tabulka zakončit.
    /// </summary>
    public void TableFinish()
    {
      if (!bInTable)
        throw new ArgumentException("Tabulka není založena");
      if (bInTableRow)
        throw new ArgumentException("Řádek tabulky není ukončen");
      arrHTML.Add("</table>\r\n");
      bInTable = false;
    }
    public void TableEnd()
    {
      TableFinish();
    }

    /// <summary>
    /// Konec Document - vrati finalni vygenerovany html
    /// </summary>
    public string FinishDocument()
    {
      if (!bStarted)
        throw new ArgumentException("HTML dokument není nastartován");
      // An open row implies an open table, so this check also rejects an unfinished row.
      if (bInTable)
        throw new ArgumentException("Tabulka není ukončena");
      // The closing tags are appended once; a further call returns the same document.
      if (!bFinished)
      {
        arrHTML.Add("</body>\r\n</html>\r\n");
        bFinished = true;
      }
      // The fragment list is kept, so each call joins the same list again through
      // ME.Ut.Obj.MergeArrayToString.
      return ME.Ut.Obj.MergeArrayToString(arrHTML);
    }

    private void CheckStart()
    {
      // Lazy start: the first write on a fresh Writer calls StartDocument without a body style.
      if(!bStarted) StartDocument();
    }
  }
}
