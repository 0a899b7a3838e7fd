/*
 * Shows an array of objects in a DataGridEnc grid by turning it into a DataTable. The table can
 * start with a bool check box column, then has one column per formatter column, or per readable
 * public property when the formatter has none, and ends with a column named after the element
 * type's full name that holds each source object. The DataSource setter converts and binds the
 * array, builds a new RowManager, and puts back the earlier sort, current row, first visible row
 * and column widths. The indexer, SelectedItems and the DataSource getter read items back through
 * that object column. Refresh reapplies the formatter and keeps the scroll position and widths.
 * Key presses, clicks and double clicks on the inner grid are raised again as this control's own
 * events.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using ME.Ut;

namespace ME.DataGridEx {

  public class ArrayDataGrid : UserControl {
    /// <summary>
    /// Name of the optional first column, typed bool, that ConvertSchema adds and MapObjectToRow
    /// sets to false when ShowCheckBoxes is on.
    /// </summary>
    private const string CheckBoxColumnName = "checkBoxes";

    private DataGridEnc grid;    
    /// <summary>
    /// Element type of the last array given to DataSource; its FullName names the object column and
    /// property types are resolved against it, so it is null until data has been assigned.
    /// </summary>
    private Type typArrayType;
    private GridFormatter formatter;
    private bool bShowCheckBoxes;
    /// <summary>
    /// Built again on each DataSource assignment; RowCount and the add/remove methods go through
    /// it, so they need data to have been assigned first.
    /// </summary>
    private RowManager rowManager;
    private CatchKeyPress catchKeyPress = null;
    private bool bMultiSelect = true;
    private EditFunction funEdit = null;
    
    /// <summary>
    /// Returning true marks the key as handled, and OnKeyPress then skips the base handling.
    /// </summary>
    public delegate bool CatchKeyPress(KeyPressEventArgs e);
    public CatchKeyPress CatchKeyPressFun
    {
      // pokud potrebuju KeyPress event zachytavat, tak se pouziva tato property
      set
      {
        catchKeyPress = value;
      }
    }
    
    /// <summary>
    /// Called by EditRow with the item of the row the inner grid asks to edit; without it, edit
    /// requests do nothing.
    /// </summary>
    public EditFunction EditFunction
    {
      set
      {
        funEdit = value;
      }
    }

    public DataTable DataTable {
      get {          
        return this.grid.DataSource as DataTable;
      }
    }

    [Browsable(false)]
    public Array DataSource {
      get {
        // Builds a new array from the object column in the table's Rows order, so the current sort
        // of the view does not change the order.
        if(this.grid.DataSource as DataTable != null) return ConvertDataTableToArray(this.grid.DataSource as DataTable, typArrayType);
        else                                          return null;
      }
      set {
        // A null array is ignored and the grid keeps its current data.
        if(value == null) return;
        if(this.formatter == null) throw new ArgumentException("ArrayDataGrid.DataSource: Formatter není nastaven");
        // The element type comes from the array type itself: for example a TextHolder[] gives
        // TextHolder, whose full name then names the object column.
        this.typArrayType = value.GetType().GetElementType();
        string strSortBefore = null;
        // Widths are keyed by column mapping name and are captured before rebinding, then
        // reapplied by SetColumnWidths at the end of the setter.
        SortedList cws = GetColumnWidths();
        DataTable tbl = this.grid.DataSource as DataTable;
        if (tbl != null) { 
          strSortBefore = tbl.DefaultView.Sort;
        }
        // Current and first visible rows are kept as plain indexes, so they are restored by
        // position and not by item. Row 3 stays current even if a different item lands there.
        int nRowIndex = this.grid.CurrentRowIndex;
        int nFirstRow = this.grid.FirstVisibleRow;
        DataTable table = ConvertData(value);
        this.grid.DataSource = table;
        // Refresh formats the new table before the row manager is built and the saved state is put
        // back.
        this.Refresh();
        this.rowManager = new RowManager(this.grid, this, this.typArrayType);
        // vratim nalezene trideni
        if (strSortBefore != null) {
          tbl = this.grid.DataSource as DataTable;
          if (tbl != null) {
            // A saved sort that names a column missing from the new table throws; the exception is
            // swallowed and the view stays unsorted.
            try {
              tbl.DefaultView.Sort = strSortBefore; 
            }
            catch (Exception) {
            }
          }
        }
        // vratim nalezene umisteni v zobrazenych radcich
        if(0 <= nRowIndex && nRowIndex < value.Length) {
          // Restored only if the new table is long enough: an old current row 7 with 5 new rows
          // leaves the grid's own choice.
          if(tbl.Rows.Count > nRowIndex) this.grid.CurrentRowIndex = nRowIndex;
        }
        // 16.10.2008: ruzne rozsirene vlastnosti mi nastavovaly FirstVisibleRow na -1 a skoncilo mi to chybou
        DataTable dt = this.grid.DataSource as DataTable;
        if(dt != null) {
          // The same row-count bound is used for the first visible row.
          if(dt.Rows.Count > nFirstRow) this.grid.FirstVisibleRow = nFirstRow;
        }
        // 11.04.2008: vratim sirky
        this.SetColumnWidths(cws);
      }
    }

    [Browsable(false)]
    public GridFormatter GridFormatter {
      get {
        return this.formatter;
      }
      set {
        // Null is ignored; otherwise the check box setting is passed on and Refresh reformats the
        // grid at once.
        if(value == null) return;
        this.formatter = value;
        this.formatter.ShowCheckBoxes = this.bShowCheckBoxes;
        this.Refresh();
      }
    }

    [Browsable(false)]
    public object SelectedItem {
      get {
        // CurrentRowIndex is a position in the view, and -1 (no current row) gives null through
        // the indexer.
        return this[this.grid.CurrentRowIndex];
      }
    }

    // 14.07.2008: Spatne nastavene CurrentRowIndex se projevovalo zobrazenym lastRow
    public object this[int i] { 
      // i indexes the DefaultView, so it follows the current sort and filter; an index past the
      // view's end throws from the view.
      get {
        if(i < 0) return null;
        else      return GetObject(((DataTable)grid.DataSource).DefaultView[i].Row, this.typArrayType);
      }
    }

    [Browsable(false)]
    public Array SelectedItems {
      get {
        ArrayList arrSelected = new ArrayList();
        DataTable table = (DataTable)this.grid.DataSource;
        // The loop is bounded by the table's row count, and i is used both as the grid row passed
        // to IsSelected and as the view index passed to the indexer.
        for(int i = 0; i < table.Rows.Count; i++) {
          if(this.grid.IsSelected(i)) arrSelected.Add(this[i]);
        }
        // 09.07.2008: pokud neni zadny vybrany, tak zobrazim ten s current row
        if(arrSelected.Count == 0) {
          object o = this.SelectedItem;
          if(o != null) arrSelected.Add(o);
        }
        // Returns a typed array of the element type; it is empty when nothing is selected and
        // there is no current row.
        return arrSelected.ToArray(this.typArrayType);
      }
    }

    // 18.07.2008: moznost nastaveni multiselectu DataGridu
    public bool MultiSelect
    {
      get
      {
        // Only grid_MouseDown reads this flag.
        return this.bMultiSelect;
      }
      set
      {
        this.bMultiSelect = value;
      }
    }

    public bool ShowCheckBoxes {
      get {
        return this.bShowCheckBoxes;
      }
      set {
        // Takes effect on the schema at the next DataSource assignment and on the formatter at the
        // next Refresh or GridFormatter set.
        this.bShowCheckBoxes = value;
      }
    }

    public bool ReadOnly {
      get {
        return this.grid.ReadOnly;
      }
      set {
        this.grid.ReadOnly = value;
      }
    }

    /// <summary>
    /// celkový počet řádků
    /// </summary>
    [Browsable(false)]
    public int RowCount {
      get {
        return this.rowManager.Count;
      }
    }

    // Initialisation
    public ArrayDataGrid() {
      this.InitializeComponent();

      // Routes the inner grid's edit requests to the EditRow method below.
      this.grid.EditRow = new EditRow(this.EditRow);

      this.grid.Click += new EventHandler(this.grid_Click);
      this.grid.DoubleClick += new EventHandler(this.grid_DoubleClick);
      this.grid.MouseDown += new MouseEventHandler(this.grid_MouseDown);
      this.grid.KeyPress += new KeyPressEventHandler(this.grid_KeyPress);

      // bez titulku
      this.grid.CaptionVisible = false;
    }
    
    /// <summary>
    /// nRow goes through the indexer, so it is a view index and the callback receives the item with
    /// edited cells already copied back.
    /// </summary>
    private void EditRow(int nRow)
    {
      if (this.funEdit != null)
      {
        this.funEdit(this[nRow]);
      }
    }
    
    /// <summary>
    /// Přidá nový řádek k datům a odpovídající item k Array
    /// </summary>
    public void AddRow(object obj) {
      // Delegated to the RowManager built for the current grid and element type.
      rowManager.AddRow(obj);
    }

    /// <summary>
    /// Přidá nové řádky k datům a odpovídající itemy k Array
    /// </summary>
    public void AddRows(System.Array objects) {
      rowManager.AddRows(objects);
    }

    /// <summary>
    /// Odstraní řádek z data a odpovídající item z Array
    /// </summary>
    public void RemoveRow(object obj) {
      rowManager.RemoveRow(obj);
    }

    /// <summary>
    /// Odstraní řádky z data a odpovídající itemy z Array
    /// </summary>
    public void RemoveRows(Array objects) {
      this.rowManager.RemoveRows(objects);
    }
    
    /// <summary>
    /// Odstraní řádky z view filter
    /// </summary>
    public void RemoveFilter() {
      ((DataTable)this.grid.DataSource).DefaultView.RowFilter = string.Empty;
    }

    /// <summary>
    /// Odstraní řádky ze třídění
    /// </summary>
    public void ResetSort() {
      DataTable tbl = this.grid.DataSource as DataTable;
      if (tbl != null) { 
        tbl.DefaultView.Sort = null;
      }
    }

    public string GetSort() {
      // Returns null when no DataTable is bound, and otherwise the view's current sort string.
      DataTable tbl = this.grid.DataSource as DataTable;
      if (tbl != null) { 
        return tbl.DefaultView.Sort;
      }
      return null;
    }
    
    /// <summary>
    /// Nastaví třídění podle daného stringu
    /// </summary>
    /// <param name="strSort">Sort on multiple columns separated by comma (ColumnName ASC|DESC, ColumnName ASC|DESC)</param>
    public void Sort(string strSort) {
      // Unlike the DataSource setter, this does not catch errors, so an invalid sort string throws
      // to the caller.
      DataTable tbl = this.grid.DataSource as DataTable;
      if (tbl != null) { 
        tbl.DefaultView.Sort = strSort;
      }
    }
    
    /// <summary>
    /// Třídit sloupec
    /// </summary>
    public void Sort(PlanManager.WinUI.Expressions.Order[] orders)
    {
      // Each order's Build result is joined with commas: two orders building "X" and "Y" give
      // "X,Y". A null or empty array gives an empty string, which clears the sort.
      string strOrders = string.Empty;
      
      if (orders != null)
      {
        bool bFirst = true;
        foreach (PlanManager.WinUI.Expressions.Order order in orders)
        {
          string strSep = ",";
          // Only the first order gets no separator in front of it.
          if (bFirst)
          {
            bFirst = false;
            strSep = string.Empty;
          }
          strOrders += strSep + order.Build();
        }
      }
      
      ((DataTable)this.grid.DataSource).DefaultView.Sort = strOrders;
    }

    /// <summary>
    /// Nasetuje data gridu z arraye stringu. Jednoducha moznost jak zobrazit pole stringu (napr. pri importu do existujici databaze)
    /// </summary>
    /// <param name="arrStrings"> Naplni se jen 1 sloupec - "Text" </param>
    public void SetDataSource(string[] arrStrings, string strNazev, int nWidth)
    {
      // A one-column formatter maps "Text" to TextHolder.Text with the given caption and width. It
      // is set before DataSource because that setter throws when no formatter exists.
      GridFormatter formatter = new GridFormatter();
      formatter.AddColumnFormatter("Text", strNazev, typeof(DataGridTextBoxColumn), nWidth);
      this.GridFormatter = formatter;

      ArrayList arr = new ArrayList();
      foreach (string strText in arrStrings)
      {
        // Each string is wrapped so the column can be read as a property; a null string becomes a
        // DBNull cell.
        arr.Add(new TextHolder(strText));
      }
      this.DataSource = arr.ToArray(typeof(TextHolder));
    }
    
    #region Holder
    // holder pro SetDataSource(string[] string)
    private class TextHolder
    {
      private string strText = null;
      public string Text
      {
        get
        {
          return this.strText;
        }
        set
        {
          this.strText = value;
        }
      }
      
      public TextHolder(string strText)
      {
        this.strText= strText;
      }
    }
    #endregion
    
    /// <summary>
    /// Drzim string ve schrance
    /// </summary>
    public void CopyToClipboard()
    {
      // Puts the tab-separated text from GetTextTable on the clipboard as plain string data.
      string strTable = this.GetTextTable();
      System.Windows.Forms.Clipboard.SetDataObject(strTable);
    }
    
    /// <summary>
    /// Ziskam string
    /// </summary>
    public string GetTextTable()
    {
      // Writes a header line of column names and then one line per table row, in table order and
      // not view order. Every cell ends in a tab and every line ends in CRLF: columns Name, Size
      // and the object column give "Name\tSize\t\r\n".
      string strTable = null;
      string strLine = null;
      DataTable data = this.grid.DataSource as DataTable;
      // odstranim posledni sloupecek, ktery obsahuje typ GridVIPu
      int nIMax = data.Columns.Count - 1;
      for(int i = 0; i < nIMax; i++)
      {
        DataColumn column = data.Columns[i];
        strLine += column.ColumnName + "\t";
      }
      strTable = strLine  + "\r\n";
      
      foreach (DataRow dataRow in data.Rows)
      {
        strLine = null;
        for(int i = 0; i < nIMax; i++)
        {
          object obj = dataRow.ItemArray[i];
          string strValue = ME.Ut.Obj.GetDataString(obj, false);
          // Line breaks become spaces and the value is trimmed, so each record stays on one line
          // of text.
          strValue = strValue.Replace("\n", " ");
          strValue = strValue.Replace("\r", " ");
          strValue = strValue.Trim();
          strLine = strLine + strValue + "\t";
        }
        strTable = strTable + strLine + "\r\n";
      }
      return strTable;
    }

    #region DataTable

    /// <summary>
    /// controls initialisation
    /// </summary>
    private void InitializeComponent() {
      this.grid = new DataGridEnc();	

      ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
      this.SuspendLayout();
      // 
      // grid
      // 
      this.grid.DataMember = "";
      this.grid.Dock = DockStyle.Fill;
      this.grid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
      this.grid.Location = new System.Drawing.Point(0, 0);
      this.grid.Name = "grid";
      this.grid.Size = new System.Drawing.Size(150, 150);
      this.grid.TabIndex = 0;

      Controls.Add(this.grid);
      
      this.Name = "DataGrid";
      ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// converts DataTable to System.Array
    /// </summary>
    public Array ConvertDataTableToArray(DataTable dataTable, Type arrayType) {
      ArrayList arrayList = new ArrayList();
      // Each row must have the object column named after arrayType's full name, and rows are read
      // in Rows order.
      foreach(DataRow row in dataTable.Rows) {
        arrayList.Add(row[arrayType.FullName]);
      }
      return arrayList.ToArray(arrayType);
    }

    /// <summary>
    /// converts System.Array to DataTable
    /// </summary>
    public DataTable ConvertData(Array array) {
      // Builds the formatter or property columns first and then appends the object column, so the
      // object column is always last.
      Type type = array.GetType().GetElementType();
      DataTable table = this.ConvertSchema(type);
      table.Columns.Add(new DataColumn(type.FullName, type));
      // GetColumnWidths and SetColumnWidths look up the table style under this table name.
      table.TableName = "DefaultTable";
      
      // a null item gives no row and is left out
      foreach(object obj in array) {
        // Null items are skipped, so the table can have fewer rows than the array, and row
        // positions then no longer match array indexes.
        if(obj != null) table.Rows.Add(MapObjectToRow(obj, table));
      }
      
      return table;
    }

    /// <summary>
    /// converts object structure to DataTable
    /// </summary>
    public DataTable ConvertSchema(Type type) {
      // Column types are resolved against the typArrayType field, which the DataSource setter
      // assigns before calling ConvertData.
      DataTable table = new DataTable();
      if(bShowCheckBoxes) table.Columns.Add(new DataColumn(CheckBoxColumnName, typeof(bool)));
      
      // props created by ColumnFormatter
      foreach(string name in ColumnNames) {
        // A dotted name is resolved one property at a time; a name that matches no public property
        // makes GetPropType throw, so the whole conversion fails.
        Type typProperty = this.GetPropType(this.typArrayType, name);
        DataColumn column = table.Columns.Add(name, typProperty);
        column.ReadOnly = false;
      }
      return table;
    }
    
    /// <summary>
    /// vraci public properties typu, ktery se ziskava reflexi
    /// </summary>
    private PropertyInfo[] GetProperties(Type type) {
      ArrayList properties = new ArrayList();
      // Only public instance properties that can be read are returned.
      foreach(PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public)) {
        if(property.CanRead) properties.Add(property);
      }
      return (PropertyInfo[])properties.ToArray(typeof(PropertyInfo));
    }
    
    /// <summary>
    /// vraci jmena sloupcu, ktere se ziskaji reflexi
    /// </summary>
    public string[] ColumnNames {
      get {
        ArrayList names = new ArrayList();
        // Formatter columns take precedence; reflection over the element type is used only when
        // the formatter defines no columns. A formatter must exist.
        if(this.formatter.ColumnFormatters.Count > 0) {
          foreach(ColumnFormatter colFormatter in this.formatter.ColumnFormatters) {
            names.Add(colFormatter.ColumnName);
          }
        } else {
          foreach(PropertyInfo property in this.GetProperties(typArrayType)) {
            names.Add(property.Name);
          }
        }
        return names.ToArray(typeof(string)) as string[];
      }
    }

    /// <summary>
    /// mapuje objekt do aktuálních sloupců
    /// </summary>
    internal DataRow MapObjectToRow(object obj, DataTable table) { 
      // A null object gives no row, which matches ConvertData skipping null items.
      if(obj == null) return null;
      DataRow row = table.NewRow();
      if(bShowCheckBoxes) row[CheckBoxColumnName] = false;
      // 20.06.2008: GetPropValue2 navic umoznuje vraceni "joinovane" property pomoci "delimiteru", kterym je tecka
      foreach(string strName in this.ColumnNames)
      {
        // For a dotted name such as "Owner.Name", Owner is read first and then its Name property.
        row[strName] = this.GetPropValue2(obj, strName);
      }

      // Every row keeps the source object in a last column named after the array element type's
      // full name, which a subclass item shares. ConvertDataTableToArray, FindRow and GetObject
      // read it back from there.
      row[this.typArrayType.FullName] = obj;
      return row;
    }

    /// <summary>
    /// Recursive path reader. "A.B.C" is split at the first dot into "A" and "B.C". A null link
    /// anywhere in the path gives DBNull for the whole path, and a name starting with a dot is not
    /// split. Errors are reported through Message.Error and give null.
    /// </summary>
    private object GetPropValue2(object obj, string strName) { 
      try
      {
      // 03.12.2007 - null pro ORACLE neumi ...
      if(obj == null || obj == System.DBNull.Value) return System.DBNull.Value;
      int nTecka = strName.IndexOf('.');
      if(nTecka > 0)
      {
        string strFirst = strName.Substring(0, nTecka);
        string strRest = strName.Substring(nTecka + 1);
        object objFirst = GetPropValue2(obj, strFirst);
        return GetPropValue2(objFirst, strRest);
      }

      object objValue = Obj.GetProperty(obj, strName);
      // Null property values are stored as DBNull so the DataTable accepts them.
      if(objValue == null) objValue = System.DBNull.Value;
      return objValue;
      }
      catch(System.Exception e)
      {
        ME.Ut.Message.Error(e);
        return null;
      }
    }

    /// <summary>
    /// Follows the same dotted path as GetPropValue2 but over types, giving the column type for
    /// ConvertSchema; errors are thrown again to the caller.
    /// </summary>
    private Type GetPropType(Type type, string strName)
    { 
      try
      {
        int nTecka = strName.IndexOf('.');
        if(nTecka > 0)
        {
          string strFirst = strName.Substring(0, nTecka);
          string strRest = strName.Substring(nTecka + 1);
          Type typFirst = GetPropType(type, strFirst);
          return GetPropType(typFirst, strRest);
        }

        return type.GetProperty(strName).PropertyType;
      }
      catch(Exception e)
      {
        throw e;
      }
    }


    /// <summary>
    /// Reads one property and maps null to DBNull, like the end of GetPropValue2.
    /// </summary>
    private object GetPropValue(PropertyInfo property, object obj) {
      object objValue = property.GetValue(obj, null);
      if(objValue == null) return DBNull.Value;
      else                 return objValue;
    }
    #endregion

    #region Row
    /// <summary>
    /// Scans the table's Rows in order and returns the first row whose stored object equals obj
    /// with the same hash code, or is the same reference; returns null when none matches.
    /// </summary>
    internal DataRow FindRow(object obj, DataTable table) {
      foreach(DataRow row in table.Rows) {
        if(row[this.typArrayType.FullName].Equals(obj) && 
          row[this.typArrayType.FullName].GetHashCode() == obj.GetHashCode() ||
          row[this.typArrayType.FullName] == obj) 
          return row;
      }
      return null;
    }
    #endregion

    #region Object
    /// <summary>
    /// Returns the object held in the row. When the grid is editable, it first copies edited cells
    /// back onto it.
    /// </summary>
    private object GetObject(DataRow row, Type type) {
      object obj = row[type.FullName];
      // a new row has no object yet (DBNull)
      if(obj == null || obj == DBNull.Value) return null;
      if(!grid.ReadOnly) 
      {
        PropertyInfo[] properties = this.GetProperties(type);
        // Properties are matched to columns by their plain name, so dotted columns are never
        // written back.
        foreach(PropertyInfo property in properties) {
          System.Diagnostics.Debug.WriteLine(property.Name);
          if(property.CanWrite) {
            string strCaption = formatter.GetCaptionFromName(property.Name);

            // A property the formatter has no caption for is skipped and keeps the object's own
            // value.
            if (strCaption != null)
            {
              object value = row[property.Name];
              // null properties are stored as DBNull
              if(value == DBNull.Value) value = null;
              property.SetValue(obj, value, null);
            }
          }
        }
      }
      return obj;
    }
    #endregion
    
    #region Column widths
    /// <summary>
    /// Returns an empty list when nothing is bound or no table style exists under the table's name.
    /// </summary>
    private SortedList GetColumnWidths() {
      SortedList cws = new SortedList();
      DataTable tbl = this.grid.DataSource as DataTable;
      if (tbl != null) { 
        DataGridTableStyle tbls = grid.TableStyles[tbl.TableName];
        if (tbls != null) { 
          foreach(DataGridColumnStyle cs in tbls.GridColumnStyles) { 
            cws[cs.MappingName] = cs.Width;
          }
        }
      }
      return cws;
    }
    
    /// <summary>
    /// Only columns whose mapping name is in the saved list get their width back; new columns keep
    /// their formatted width.
    /// </summary>
    private void SetColumnWidths(SortedList arrColumnWidths) {
      DataTable tbl = this.grid.DataSource as DataTable;
      if (tbl != null) { 
        DataGridTableStyle tbls = grid.TableStyles[tbl.TableName];
        if (tbls != null) { 
          foreach(DataGridColumnStyle cs in tbls.GridColumnStyles) { 
            string strMappingName = cs.MappingName;            
            if (arrColumnWidths.ContainsKey(strMappingName)) { 
              cs.Width = (int)arrColumnWidths[strMappingName];
            }
          }
        }
      }
    }
    #endregion    

    #region Overrides
    /// <summary>
    /// The first visible row and widths are captured before formatting and put back afterwards, so
    /// a reformat does not scroll the grid or reset the widths.
    /// </summary>
    public override void Refresh() {    
      int nFirstRow = this.grid.FirstVisibleRow;
      SortedList cws = GetColumnWidths();
      base.Refresh();
      // A default formatter is created when none is set, so after the first Refresh the DataSource
      // setter no longer throws for a missing formatter.
      if(this.formatter == null) this.formatter = new GridFormatter();
      this.formatter.ShowCheckBoxes = this.bShowCheckBoxes;
      this.formatter.Format(this.grid);

      DataTable dt = this.grid.DataSource as DataTable;
      if(dt != null) { 
        if(dt.Rows.Count > nFirstRow) this.grid.FirstVisibleRow = nFirstRow;
      }

      SetColumnWidths(cws);
    }
    #endregion  Overrides
    
    #region Event Handlers
    /// <summary>
    /// Base handling runs unless a callback is set and that callback returns true.
    /// </summary>
    protected override void OnKeyPress(KeyPressEventArgs e) {
      // Runs the base handling, and so the KeyPress event, unless a callback is set and returns
      // true.
      if (this.catchKeyPress == null || !this.catchKeyPress(e)) base.OnKeyPress(e);
    }

    // klavesy vnitrniho gridu
    private void grid_KeyPress(object sender, KeyPressEventArgs e)
    {
      // Key presses in the inner grid go through the same filter, so the callback sees them too.
      this.OnKeyPress(e);
    }

    private void grid_Click(object sender, EventArgs e)
    {
      // Raised again as this control's Click with empty arguments; the mouse data is not passed
      // on.
      this.OnClick(EventArgs.Empty);
    }

    private void grid_DoubleClick(object sender, EventArgs e)
    {
      this.OnDoubleClick(EventArgs.Empty);
    }

    // 18.07.2008: tohle anuluje vyber radku pokud je multi select false, jinak vraci DataSource okamzite po kliku muze s nim uzivatel manipulovat
    private void grid_MouseDown(object sender, MouseEventArgs e)
    {
      // A right click leaves the selection unchanged.
      if (e.Button == MouseButtons.Right) return;

      if(!this.bMultiSelect)
      {
        // With multi-select off, a click on a cell selects the hit row through grid.Select; clicks
        // on headers or empty space are ignored.
        DataGrid.HitTestInfo hitInfo = grid.HitTest(e.X, e.Y);
        if (hitInfo.Type == DataGrid.HitTestType.Cell)
        {
          grid.Select(hitInfo.Row);
        }
      }
    }
    #endregion
  }
}
