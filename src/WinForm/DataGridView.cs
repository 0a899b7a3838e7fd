using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Data;
using System.Windows.Forms;
using System.Reflection;

namespace ME.WinForm {
  /// <summary>
  /// Grid backed by a DataTable seen through a DataView. A hidden column named by strObjectIdent
  /// holds each row's source object, and the names of editable columns are kept to detect and copy
  /// back user edits.
  /// </summary>
  public class DataGridView:DataGrid {
    //Implementace pomocí DataTable a DataRowView
    //Pàidává moény ureèující vazbu na objekt
    private const string strObjectIdent="__Object__";

    DataView dataView;
    DataTable dataTable;
    public DataRowCollection Rows {
      get { return dataTable.Rows; }
    }
    public string Sort {
      get { return dataView.Sort; }
      set {dataView.Sort=value;}
    }
    public object SelectedItem {
      get {
        //vrací prvek, který je úplnì vybraný (pøes nìj se pøechodí øádek,
        //a øádek je vybraný nebo modifikovaný)
        if (dataTable.Columns[strObjectIdent]==null) throw new System.ArgumentException();
        return this[CurrentRowIndex];
      }
    }
    public object this[int nRow] {
      get {
        if (nRow<0) return null;
        // nRow is a position in the DataView, so it follows the current sort order, not the
        // table's insertion order.
        DataRow row=dataView[nRow].Row;
        return row[strObjectIdent];
      }
    }
    public int GetRowNo(DataRow row) {return GetRowIndex(row)+1;}
    public int GetRowIndex(DataRow row) {
      // returns -1 if not found
      for (int count=dataTable.Rows.Count,i=0;i<count;i++) {
        // Compares against view rows, so the index returned is the sorted display position.
        DataRow row2=dataView[i].Row;
        if (Object.ReferenceEquals(row2,row)) return i;
      }
      return -1;
    }
    public Array SelectedItems {
      get {
        //vrací pole vybraných øádkù, pokud je vybraný jen jeden (aktivní), tak pole s jedním prvkem
        ArrayList ar=new ArrayList();
        for (int i=0;i<dataTable.Rows.Count;i++) {
          if (IsSelected(i)) ar.Add(this[i]);
        }
        // When no row is highlighted, the current row is used, so one active row gives a
        // one-element array. With no current row the array is empty.
        if (ar.Count==0) {
          object obj=SelectedItem;
          if (obj!=null) ar.Add(obj);
        }
        // Needs AddObjectColumn to have been called, because the array element type is the object
        // column's type.
        return ar.ToArray(typeObject);
      }
    }

    private DataGridTableStyle tableStyle=null;
    private bool bDesignMode=false;
    private ArrayList arrEditableColumns=new ArrayList();
    private Type typeObject=null;
    private int nCurrentRowIndex=-1;
    private string strOriginalSort=null;
    public DataGridView() {
      dataView=new DataView();
      dataView.AllowNew=false;
      dataView.AllowDelete=false;
      dataView.AllowEdit=true;
      dataTable=new DataTable("Tabulka");
      dataView.Table=dataTable;
      // Subscribed before the grid binds, so it runs ahead of the grid's own handler.
      dataView.ListChanged+=new ListChangedEventHandler(dataView_ListChanged);

      DataSource=dataView;
    }
    private void dataView_ListChanged(object sender, ListChangedEventArgs e) {
      // Under Mono a shown grid whose empty table gets its first row (as on every reload) never
      // moves its current row again; bound anew first, it takes the row in.
      if (e.ListChangedType==ListChangedType.ItemAdded && dataView.Count==1) {
        DataSource=null;
        DataSource=dataView;
      }
    }
    public void StoreRowIndex() {
      nCurrentRowIndex=CurrentRowIndex;
      if (nCurrentRowIndex>=0) {
        // finish edit
        int colIndex=CurrentCell.ColumnNumber;
        int rowIndex=CurrentCell.RowNumber;
        DataGridColumnStyle column=TableStyles[0].GridColumnStyles[colIndex];
        // BeginEdit refuses while the cell is being edited; the edit is ended and kept either way
        BeginEdit(column,rowIndex);
        EndEdit(column,rowIndex,false);
      }
    }
    public void RestoreRowIndex() {
      if (0<=nCurrentRowIndex && nCurrentRowIndex<dataTable.Rows.Count)
        // restore if still valid (rows count not changed since StoreRowIndex called)
        CurrentRowIndex=nCurrentRowIndex;
    }

    // get / set changed objects where set means load new objects (clear collections first!)

    public int ChangedObjectsCount { get {
      int result=0;
      foreach (DataRow row in dataTable.Rows)
        if (IsChanged(row))
          result++;
      return result;
    }}
    public object[] GetChangedObjects() {
      // Returns null, not an empty array, when no object column exists.
      if (typeObject==null) return null; // no AddObjectColumn called

      ArrayList newArr=new ArrayList();
      foreach (DataRow row in dataTable.Rows)
        if (IsChanged(row)) {
          object obj=row[strObjectIdent];
          // clone item
          MethodInfo cloneMethod=obj.GetType().GetMethod("Clone",Type.EmptyTypes);
          if (cloneMethod!=null)
            obj=cloneMethod.Invoke(obj,new object[] {});
          // update cloned item property values (required properties only)
          UpdateChanged(obj,row);
          // add to returned list
          newArr.Add(obj);
        }

      return newArr.ToArray(typeObject) as object[];
    }
    private void UpdateChanged(object obj, DataRow row) {
      Type type=obj.GetType();
      foreach (string propName in arrEditableColumns) {
        object value=row[propName];
        if (value==DBNull.Value) value=null;
        PropertyInfo property=type.GetProperty(propName);
        if (property==null) throw new ExceptionMessage("Nenalezena property "+propName+" v třídě "+type.FullName);
        try {
          object oldValue=property.GetValue(obj,null);
          // The setter is called only for values that differ, so unchanged properties see no
          // setter side effects.
          if (!Object.Equals(value,oldValue))
            property.SetValue(obj,value,null);
        }
        catch (TargetInvocationException exc) {
          // Rethrows the setter's own exception instead of the reflection wrapper.
          throw exc.InnerException;
        }
      }
    }
    private bool IsChanged(DataRow row) {
      object obj=row[strObjectIdent];
      if (obj==null) return false; // not yet loaded row
      foreach (string propName in arrEditableColumns) {
        // Normalize makes DBNull, null and "" equal. For example, a null property shown in a blank
        // text cell is not counted as changed.
        object valueA=Normalize(GetPropValue2(obj,propName));
        object valueB=Normalize(row[propName]);
        if (!Object.Equals(valueA,valueB)) return true;
      }
      return false;
    }
    private object Normalize(object obj) {
      if (obj==DBNull.Value) return null;
      if (Object.Equals(obj,"")) return null;
      return obj;
    }

    // grid design

    public void Clear() {
      EnterDesignMode();
      // Leaves one hidden column named " " so the grid still has a table to map to.
      AddHiddenColumn(" ");
      FinishDesignMode();
    }
    public void EnterDesignMode() {
      // ends the current cell's edit, or under Mono its edit box stays shown over the grid
      if (tableStyle!=null) foreach (DataGridColumnStyle column in tableStyle.GridColumnStyles) EndEdit(column,CurrentCell.RowNumber,true);
      dataTable.Rows.Clear();
      dataTable.Columns.Clear();
      typeObject=null;
      TableStyles.Clear();
      tableStyle=new DataGridTableStyle();
      tableStyle.MappingName=dataTable.TableName;
      arrEditableColumns.Clear();
      // Sort is saved and cleared because the sorted columns are about to be removed.
      strOriginalSort=Sort;
      Sort=null;
      bDesignMode=true;
    }
    public void FinishDesignMode() {
      Debug.Assert(bDesignMode);
      TableStyles.Add(tableStyle);

      if (strOriginalSort!=null) {
        try {
          // Sorting is restored only if the saved sort still fits the new columns. A failure
          // leaves the view unsorted.
          Sort=strOriginalSort;
        }
        catch (Exception) { }
      }

      bDesignMode=false;
    }

    // AddRow, AddDataArray jsou metody pro NACTENI dat do tabulky (tj. ne getchanged)

    public void AddRow(params object[] arrObj) {
      try {
        // A row that fails to add, for example with a null in a non-nullable column, throws to the
        // caller, as in AddRows.
        dataTable.Rows.Add(arrObj);
      }
      catch (Exception) { throw; }
    }
    public void AddRows(ArrayList arrRows) {
      foreach (object[] arrObj in arrRows) {
        dataTable.Rows.Add(arrObj);
      }
    }
    public ArrayList GetRowsArray() {
      ArrayList arr=new ArrayList();
      foreach (DataRow row in dataTable.Rows)
        arr.Add(row.ItemArray);
      return arr;
    }
    public void AddDataArray(object[] arrData) {
      foreach (object obj in arrData)
        AddDataObject(obj);
    }
    public void AddDataObject(object obj) {
      int colCount=dataTable.Columns.Count;
      object[] arrRow=new object[colCount];
      // Values are filled in column order by reading the property named after each column. The
      // object column receives the object itself.
      for (int i=0;i<colCount;i++) {
        DataColumn column=dataTable.Columns[i];
        if (column.ColumnName!=strObjectIdent) // hladame hodnotu propertaku
          arrRow[i]=GetPropValue2(obj,column.ColumnName);
        else
          arrRow[i]=obj;
      }
      AddRow(arrRow);
    }
    private object GetPropValue2(object obj,string strName) {
      // umi jen public propertaky
      try {
        // A null link in a dotted path such as "A.B" gives DBNull, so the cell shows blank.
        if (obj==null || obj==DBNull.Value) return DBNull.Value;
        int nDotPos=strName.IndexOf('.');
        // A name starting with a dot is not split and is read as a simple name.
        if (nDotPos>0) {
          // jmeno slozene v hierarchii (strName reprezentuje property a z ni vyctenou property obj)
          string strFirst=strName.Substring(0,nDotPos);
          string strRest=strName.Substring(nDotPos+1);
          Object objTmp=GetPropValue2(obj,strFirst);
          return GetPropValue2(objTmp,strRest);
        }
        // jmeno jednoduche
        Object objResult=ME.Ut.Obj.GetProperty(obj,strName);
        if (objResult==null) return DBNull.Value;
        return objResult;
      }
      catch (Exception exc) {
        ME.Ut.Message.Error(exc);
        // After the error is reported, null is stored in the cell.
        return null;
      }
    }

    public void AddBoolColumn(string strName, int nWidth, bool bCanEdit) {
      AddBoolColumn(strName,strName,nWidth,bCanEdit);
    }
    public void AddBoolColumn(string strName, string strHeaderText, int nWidth, bool bCanEdit) {
      AddDataColumn(strName,typeof(bool),bCanEdit,false);
      AddBoolStyleColumn(strName,strHeaderText,nWidth,bCanEdit);
    }
    public void AddTextColumn(string strName, int nWidth, bool bCanEdit, bool bAllowNull) {
      AddTextColumn(strName,strName,nWidth,bCanEdit,bAllowNull);
    }
    public void AddTextColumn(string strName, string strHeaderText, int nWidth, bool bCanEdit, bool bAllowNull) {
      AddDataColumn(strName,typeof(string),bCanEdit,bAllowNull);
      AddTextStyleColumn(strName,strHeaderText,nWidth,bCanEdit);
    }
    public void AddIntColumn(string strName, int nWidth, bool bCanEdit, bool bAllowNull) {
      AddIntColumn(strName,strName,nWidth,bCanEdit,bAllowNull);
    }
    public void AddIntColumn(string strName, string strHeaderText, int nWidth, bool bCanEdit, bool bAllowNull) {
      AddDataColumn(strName,typeof(Int32),bCanEdit,bAllowNull);
      AddIntStyleColumn(strName,strHeaderText,nWidth,null,bCanEdit);
    }
    public void AddDecimalColumn(string strName, string strHeaderText, int nWidth, string strFormat, bool bCanEdit, bool bAllowNull) {
      AddDataColumn(strName,typeof(Decimal),bCanEdit,bAllowNull);
      AddDecimalStyleColumn(strName,strHeaderText,nWidth,strFormat,bCanEdit);
    }
    public void AddHiddenColumn(string strName) {
      AddDataColumn(strName,typeof(Object),false,true);
    }
    public void AddObjectColumn(Type type) {
      // maximum one object column
      Debug.Assert(typeObject==null);
      typeObject=type;
      // The object column is read-only and is never among the editable columns, so it is not
      // compared or copied back.
      AddDataColumn(strObjectIdent,type,false,true);
    }
    private void AddDataColumn(string strName, Type type, bool bCanEdit, bool bAllowNull) {
      DataColumn column=new DataColumn(strName,type);
      column.ReadOnly=!bCanEdit;
      column.AllowDBNull=bAllowNull;
      dataTable.Columns.Add(column);
      // A single editable column makes the whole grid writable, and nothing here sets it back to
      // read-only.
      if (bCanEdit && ReadOnly) ReadOnly=false;
      // store editable column names
      if (bCanEdit) arrEditableColumns.Add(strName);
    }
    private void AddBoolStyleColumn(string strName,string strHeaderText,int nWidth,bool bCanEdit) {
      DataGridBoolColumn column=new DataGridBoolColumn();
      column.HeaderText=strHeaderText;
      column.MappingName=strName;
      column.Width=nWidth;
      column.ReadOnly=!bCanEdit;
      // Bool data columns are non-nullable, so the checkbox has no third state.
      column.AllowNull=false;
      tableStyle.GridColumnStyles.Add(column);
    }
    private void AddTextStyleColumn(string strName,string strHeaderText,int nWidth,bool bCanEdit) {
      DataGridTextBoxColumn column=new DataGridTextBoxColumn();
      column.HeaderText=strHeaderText;
      column.MappingName=strName;
      // DBNull cells show as blank.
      column.NullText="";
      column.Width=nWidth;
      column.ReadOnly=!bCanEdit;
      tableStyle.GridColumnStyles.Add(column);
    }
    private void AddIntStyleColumn(string strName,string strHeaderText,int nWidth,string strFormat,bool bCanEdit) {
      DataGridTextBoxColumn column=new DataGridTextBoxColumn();
      column.HeaderText=strHeaderText;
      column.MappingName=strName;
      column.NullText="";
      column.Width=nWidth;
      column.ReadOnly=!bCanEdit;
      column.Alignment=HorizontalAlignment.Right;
      if (strFormat!=null) column.Format=strFormat;
      tableStyle.GridColumnStyles.Add(column);
    }
    private void AddDecimalStyleColumn(string strName,string strHeaderText,int nWidth,string strFormat,bool bCanEdit) {
      DataGridTextBoxColumn column=new DataGridTextBoxColumn();
      column.HeaderText=strHeaderText;
      column.MappingName=strName;
      column.NullText="";
      column.Width=nWidth;
      column.ReadOnly=!bCanEdit;
      column.Alignment=HorizontalAlignment.Right;
      if (strFormat!=null) column.Format=strFormat;
      tableStyle.GridColumnStyles.Add(column);
    }

  }

}
