/*
 * Drives the list, tree and edit forms of the WinForm library through their buttons, keys and
 * mouse clicks, and checks which editing calls they make. The small subclasses at the top fill the
 * forms with fixed Rec data and save nothing. Instead they record each call as text in arrCalls
 * and each WhereCondition passed to a load in arrWheres; the editing form they create is a
 * NotingEdit sharing that call list. Each test opens a form inside a Ui<T> scope whose action runs
 * against the shown form and ends by closing it, then asserts on what was recorded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Xunit;
using ME.DataGridEx;
using ME.SQL;
using ME.WinForm;

namespace ME.Tests.WinForm
{
	public class ListFull : FormFullDataGrid
	{
		/// <summary>
		/// Call log filled by NotingEdit and DeleteObjectsInternal, in the order the form made the
		/// calls.
		/// </summary>
		public List<string> arrCalls = new List<string>();
		public List<WhereCondition> arrWheres = new List<WhereCondition>();
		/// <summary>
		/// Passed to each NotingEdit; when true, the tests expect one OK-and-new answer, so a
		/// second blank form opens.
		/// </summary>
		public bool bRepeatOnce = false;
		public Rec[] arrRecs = { new Rec { ID = 1, Nazev = "a" }, new Rec { ID = 2, Nazev = "b" } };
		/// <summary>
		/// The DataGrid is the first child control of the dataGrid field.
		/// </summary>
		public DataGrid Grid { get { return (DataGrid)dataGrid.Controls[0]; } }

		/// <summary>
		/// Returns a fresh formatter on every read, captioning only the Nazev column.
		/// </summary>
		protected override GridFormatter GridFormatter
		{
			get
			{
				GridFormatter formatter = new GridFormatter();
				formatter.AddColumnFormatter("Nazev", "Název");
				return formatter;
			}
		}
		/// <summary>
		/// Every load of the list passes through here, so the number of entries is the number of
		/// loads.
		/// </summary>
		protected override object[] GetDataSource(WhereCondition where)
		{
			arrWheres.Add(where);
			return arrRecs;
		}
		protected override FormEditBase CreateEditingForm() { return new NotingEdit(arrCalls, bRepeatOnce); }
		/// <summary>
		/// Logs only the first selected record, which is enough for the one-row selections in these
		/// tests.
		/// </summary>
		protected override void DeleteObjectsInternal(IDataObjectBase[] arrData) { arrCalls.Add("delete " + ((Rec)arrData[0]).Nazev); }
	}

	public class ListTable : FormDataGridView
	{
		public List<string> arrCalls = new List<string>();
		public List<WhereCondition> arrWheres = new List<WhereCondition>();
		public bool bRepeatOnce = false;
		public DataGrid Grid { get { return dataGrid; } }

		/// <summary>
		/// Declares the columns and refills the three rows on every load. The object column of type
		/// Rec carries the record that editing and deleting get back.
		/// </summary>
		protected override void LoadDataGrid(WhereCondition where)
		{
			arrWheres.Add(where);
			dataGrid.EnterDesignMode();
			dataGrid.AddIntColumn("ID", 40, false, false);
			dataGrid.AddTextColumn("Nazev", "Název", 100, false, true);
			dataGrid.AddObjectColumn(typeof(Rec));
			dataGrid.FinishDesignMode();
			dataGrid.AddDataArray(new object[] { new Rec { ID = 1, Nazev = "a" }, new Rec { ID = 2, Nazev = "b" }, new Rec { ID = 3, Nazev = "c" } });
		}
		protected override FormEditBase CreateEditingForm() { return new NotingEdit(arrCalls, bRepeatOnce); }
		protected override void DeleteObjectsInternal(IDataObjectBase[] arrData) { arrCalls.Add("delete " + ((Rec)arrData[0]).Nazev); }
	}

	public class Tree : FormFullTreeView
	{
		public List<string> arrCalls = new List<string>();
		public bool bRepeatOnce = false;
		public TreeView View { get { return (TreeView)treeControl.Controls[0]; } }

		public override object GetRoot()
		{
			Rec root = new Rec { ID = 1, Nazev = "kořen" };
			root.Kids = new Rec[] { new Rec { ID = 2, Nazev = "x" }, new Rec { ID = 3, Nazev = "y" } };
			return root;
		}
		protected override FormEditBase CreateEditingForm() { return new NotingEdit(arrCalls, bRepeatOnce); }
	}

	public class EditRec : FormEditBase
	{
		public TextBox textNazev = new TextBox();
		public ComboEx comboParent = new ComboEx();
		public Button buttonOK = new Button();
		public Button buttonOKNew = new Button();
		public Rec[] arrParents;
		public List<Rec> arrInserted = new List<Rec>();
		public List<Rec> arrUpdated = new List<Rec>();

		/// <summary>
		/// Stacks the controls vertically and wires OK to ManageOKClick and the second button to
		/// ManageOKAndNew, the two ways the form base saves.
		/// </summary>
		public EditRec(Rec[] arrParents)
		{
			this.arrParents = arrParents;
			comboParent.Top = 30;
			buttonOK.Top = 60;
			buttonOKNew.Top = 90;
			Controls.AddRange(new Control[] { textNazev, comboParent, buttonOK, buttonOKNew });
			buttonOK.Click += delegate { ManageOKClick(); };
			buttonOKNew.Click += delegate { ManageOKAndNew(); };
		}
		protected override IDataObjectBase CreateNew() { return new Rec(); }
		/// <summary>
		/// Fills the text box and selects rec.Parent among arrParents in the combo.
		/// </summary>
		protected override void LoadData(IDataObjectBase obj)
		{
			Rec rec = (Rec)obj;
			Set(textNazev, rec.Nazev);
			SetCombo(comboParent, arrParents, rec.Parent);
		}
		/// <summary>
		/// Reads back the trimmed name and the chosen parent into the object that Insert or Update
		/// then receives.
		/// </summary>
		protected override void SaveData(IDataObjectBase obj)
		{
			Rec rec = (Rec)obj;
			rec.Nazev = GetTrim(textNazev);
			rec.Parent = (Rec)Get(comboParent);
		}
		protected override void Insert(IDataObjectBase objData) { arrInserted.Add((Rec)objData); }
		protected override void Update(IDataObjectBase objData) { arrUpdated.Add((Rec)objData); }
	}

	/// <summary>The caller's writer over a data row.</summary>
	public class RowWriter : IDataRecordWriter
	{
		private DataRow row;
		public RowWriter(DataRow row) { this.row = row; }
		/// <summary>
		/// Write-only indexer: each value goes straight into the named column of the row.
		/// </summary>
		public object this[string strName] { set { row[strName] = value; } }
	}

	public class FormTests
	{
		[Fact]
		public void FormFullDataGrid_ButtonsReachEditFormAndDelete()
		{
			WhereCondition where = new WhereCondition();
			using (ListFull form = new ListFull())
			{
				// Presses New, Open and Delete in turn; Open and Delete act on the current row,
				// the first record, a.
				using (new Ui<ListFull>(f => { Ui.Click(f, "Nový"); Ui.Click(f, "Otevřít"); Ui.Click(f, "Smazat"); f.Close(); }))
					form.ShowIt(where, "info");
				Assert.Equal(new string[] { "new info", "edit a", "delete a" }, form.arrCalls);
				// Four loads, all with the same WhereCondition: the first showing plus one reload
				// after each of the three buttons.
				Assert.Equal(new WhereCondition[] { where, where, where, where }, form.arrWheres);
			}
		}

		[Fact]
		public void FormDataGridView_ButtonsReachEditFormAndDelete()
		{
			WhereCondition where = new WhereCondition();
			using (ListTable form = new ListTable())
			{
				using (new Ui<ListTable>(f => { Ui.Click(f, "Nový"); Ui.Click(f, "Otevřít"); Ui.Click(f, "Smazat"); f.Close(); }))
					form.ShowIt(where, "info");
				Assert.Equal(new string[] { "new info", "edit a", "delete a" }, form.arrCalls);
				Assert.Equal(new WhereCondition[] { where, where, where, where }, form.arrWheres);
			}
		}

		[Fact]
		public void FormDataGridView_ClickAfterReloadMakesRowCurrent()
		{
			using (ListTable form = new ListTable())
			{
				int nCurrent = -1;
				// Clicks row 2, then New, which reloads the grid, then row 2 again. Row 2 must be
				// current afterwards, so Open edits c; New passes the null info on as an empty
				// text.
				using (new Ui<ListTable>(f => { Ui.ClickCell(f.Grid, 2, 1); Ui.Click(f, "Nový"); Ui.ClickCell(f.Grid, 2, 1); nCurrent = f.Grid.CurrentRowIndex; Ui.Click(f, "Otevřít"); f.Close(); }))
					form.ShowIt(null, null);
				Assert.Equal(2, nCurrent);
				Assert.Equal(new string[] { "new ", "edit c" }, form.arrCalls);
			}
		}

		[Fact]
		public void FormFullDataGrid_SpaceOpensClickedRow()
		{
			using (ListFull form = new ListFull())
			{
				// Clicking a cell moves focus into the first column's edit box; a space typed
				// there must still open the clicked record, b.
				using (new Ui<ListFull>(f => { Ui.ClickCell(f.Grid, 1, 0); Ui.Press(((DataGridTextBoxColumn)f.Grid.TableStyles[0].GridColumnStyles[0]).TextBox, ' '); f.Close(); }))
					form.ShowIt(null, null);
				Assert.Equal(new string[] { "edit b" }, form.arrCalls);
			}
		}

		[Fact]
		public void ListForms_SpaceOpensSelectedRecord()
		{
			using (ListFull full = new ListFull())
			{
				// Setting CurrentRowIndex alone, without a click, chooses the record that space
				// opens.
				using (new Ui<ListFull>(f => { f.Grid.CurrentRowIndex = 1; Ui.Press(f.Grid, ' '); f.Close(); }))
					full.ShowIt(null, null);
				Assert.Equal(new string[] { "edit b" }, full.arrCalls);
			}
			using (ListTable view = new ListTable())
			{
				using (new Ui<ListTable>(f => { f.Grid.CurrentRowIndex = 1; Ui.Press(f.Grid, ' '); f.Close(); }))
					view.ShowIt(null, null);
				Assert.Equal(new string[] { "edit b" }, view.arrCalls);
			}
		}

		[Fact]
		public void OkAndNew_OpensAnotherBlankRecord()
		{
			using (ListFull full = new ListFull { bRepeatOnce = true })
			{
				// No Ui scope is used: NotingEdit answers by itself, and with bRepeatOnce the list
				// asks for a blank record twice.
				full.ShowNewForm("a");
				Assert.Equal(new string[] { "new a", "new a" }, full.arrCalls);
			}
			using (ListTable view = new ListTable { bRepeatOnce = true })
			{
				view.ShowNewForm("b");
				Assert.Equal(new string[] { "new b", "new b" }, view.arrCalls);
			}
			using (Tree tree = new Tree { bRepeatOnce = true })
			{
				tree.ShowNewForm();
				Assert.Equal(new string[] { "new ", "new " }, tree.arrCalls);
			}
		}

		[Fact]
		public void FormEditBase_OkSavesThroughInsertAndUpdate()
		{
			Rec p1 = new Rec { ID = 1, Nazev = "p1" }, p2 = new Rec { ID = 2, Nazev = "p2" };
			Rec rec = new Rec { ID = 5, Nazev = "starý", Parent = p1 };
			using (EditRec edit = new EditRec(new Rec[] { p1, p2 }))
			{
				bool bRepeat;
				using (new Ui<EditRec>(f => { f.textNazev.Text = "nový"; f.comboParent.Value = p2; f.buttonOKNew.PerformClick(); }))
					bRepeat = edit.ShowNew(null);
				Assert.True(bRepeat);
				Assert.Equal(new Rec[] { new Rec { Nazev = "nový", Parent = p2 } }, edit.arrInserted);

				DialogResult result;
				string strShown = null;
				using (new Ui<EditRec>(f => { strShown = f.textNazev.Text + "/" + f.comboParent.Text; f.textNazev.Text = "jiný"; f.buttonOK.PerformClick(); }))
					result = edit.ShowEdit(rec, null);
				Assert.Equal("starý/p1", strShown);
				Assert.Equal(DialogResult.OK, result);
				Assert.Equal(new Rec[] { new Rec { ID = 5, Nazev = "jiný", Parent = p1 } }, edit.arrUpdated);
				// The record handed to ShowEdit keeps its old name; only the object given to
				// Update carries jiný.
				Assert.Equal("starý", rec.Nazev);
			}
		}

		[Fact]
		public void FormFullTreeView_ShowsNodesAndSpaceEditsSelected()
		{
			using (Tree tree = new Tree())
			{
				string strNodes = null;
				using (new Ui<Tree>(f =>
				{
					TreeNode root = f.View.Nodes[0];
					strNodes = root.Text + ":" + root.Nodes[0].Text + "," + root.Nodes[1].Text;
					// Selecting the second child and pressing space edits that node's record.
					f.View.SelectedNode = root.Nodes[1];
					Ui.Press(f.View, ' ');
					f.Close();
				}))
					tree.ShowIt();
				Assert.Equal("kořen:x,y", strNodes);
				Assert.Equal(new string[] { "edit y" }, tree.arrCalls);
			}
		}

		[Fact]
		public void Util_SavesAndLoadsRecordFields()
		{
			DataTable table = new DataTable();
			table.Columns.Add("s", typeof(string));
			table.Columns.Add("n", typeof(int));
			table.Columns.Add("z", typeof(int));
			table.Columns.Add("b", typeof(bool));
			table.Columns.Add("d", typeof(decimal));
			DataRow row = table.NewRow();
			RowWriter writer = new RowWriter(row);
			ME.WinForm.Util.Save(writer, "s", "text");
			ME.WinForm.Util.Save(writer, "n", 7);
			// SaveZeroAsNull writes DBNull for 0, as the assertion on z confirms.
			ME.WinForm.Util.SaveZeroAsNull(writer, "z", 0);
			ME.WinForm.Util.Save(writer, "b", true);
			ME.WinForm.Util.Save(writer, "d", 1.5m);
			table.Rows.Add(row);
			Assert.Equal(DBNull.Value, row["z"]);

			using (DataTableReader reader = table.CreateDataReader())
			{
				reader.Read();
				string strValue; int nValue, nZero; bool bValue; decimal decValue;
				ME.WinForm.Util.Load(reader, "s", out strValue);
				ME.WinForm.Util.Load(reader, "n", out nValue);
				// Load turns the DBNull in z back into 0.
				ME.WinForm.Util.Load(reader, "z", out nZero);
				ME.WinForm.Util.Load(reader, "b", out bValue);
				ME.WinForm.Util.Load(reader, "d", out decValue);
				Assert.Equal(new object[] { "text", 7, 0, true, 1.5m }, new object[] { strValue, nValue, nZero, bValue, decValue });
			}
		}
	}
}
