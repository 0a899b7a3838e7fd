/*
 * Exercises the two grid controls on real, shown forms. ArrayDataGrid shows an array of Rec
 * objects through an inner DataGrid and a GridFormatter. ME.WinForm.DataGridView declares its
 * columns between EnterDesignMode and FinishDesignMode and takes its rows from AddDataArray. The
 * helpers build a grid, show the form and call Application.DoEvents so the grid has bound its data
 * before the test reads it.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Xunit;
using ME.DataGridEx;
using PlanManager.WinUI.Expressions;

namespace ME.Tests.WinForm
{
	public class GridTests
	{
		private static Rec[] Recs(params string[] arrNames)
		{
			Rec[] arrRecs = new Rec[arrNames.Length];
			// IDs run from 1 in the order of the names, so Recs("b", "c", "a") gives b=1, c=2 and
			// a=3.
			for (int i = 0; i < arrNames.Length; i++) arrRecs[i] = new Rec { ID = i + 1, Nazev = arrNames[i] };
			return arrRecs;
		}

		/// <summary>An ArrayDataGrid on a shown form, with ID and Nazev columns.</summary>
		private static ArrayDataGrid ShowGrid(Form form, bool bCheckBoxes, Rec[] arrRecs)
		{
			ArrayDataGrid grid = new ArrayDataGrid();
			grid.Dock = DockStyle.Fill;
			grid.ShowCheckBoxes = bCheckBoxes;
			form.Controls.Add(grid);
			GridFormatter formatter = new GridFormatter();
			formatter.AddColumnFormatter("ID", "Číslo");
			formatter.AddColumnFormatter("Nazev", "Název", true);
			grid.GridFormatter = formatter;
			grid.DataSource = arrRecs;
			form.Show();
			Application.DoEvents();
			return grid;
		}

		private static DataGrid Inner(ArrayDataGrid grid)
		{
			// The inner DataGrid is the first child control; tests use it to set the current cell
			// or send keys.
			return (DataGrid)grid.Controls[0];
		}

		[Fact]
		public void ArrayDataGrid_ShowsSortsAndChangesRows()
		{
			using (Form form = new Form())
			{
				Rec[] arrRecs = Recs("b", "c", "a");
				ArrayDataGrid grid = ShowGrid(form, false, arrRecs);
				Assert.Equal(3, grid.RowCount);
				Assert.Same(arrRecs[0], grid.SelectedItem);

				// false sorts Nazev descending, so b, c, a becomes c, b, a; row 2 is then a, which
				// is arrRecs[2].
				grid.Sort(new Order[] { new Order("Nazev", false) });
				Assert.Equal("c", ((Rec)grid[0]).Nazev);
				Inner(grid).Select(2);
				Assert.Equal(new Rec[] { arrRecs[2] }, grid.SelectedItems);
				string strTyped = "";
				// Keys pressed in the inner grid must reach handlers attached to the
				// ArrayDataGrid.
				grid.KeyPress += (sender, e) => strTyped += e.KeyChar;
				Ui.Press(Inner(grid), 'k');
				Assert.Equal("k", strTyped);

				Rec recNew = new Rec { ID = 4, Nazev = "d" };
				grid.AddRow(recNew);
				grid.RemoveRow(arrRecs[1]);
				Assert.Equal(3, grid.RowCount);
				// DataSource keeps the original order rather than the sorted one: b, a, then the
				// appended d.
				Assert.Equal(new Rec[] { arrRecs[0], arrRecs[2], recNew }, grid.DataSource);
				string[] arrLines = grid.GetTextTable().Split(new string[] { "\r\n" }, StringSplitOptions.None);
				// The header uses property names, not captions. Text values are quoted and numbers
				// are not; each field ends in a tab and each line in CRLF, so the split leaves a
				// final empty string.
				Assert.Equal(new string[] { "ID\tNazev\t", "1\t\"b\"\t", "3\t\"a\"\t", "4\t\"d\"\t", "" }, arrLines);
			}
		}

		[Fact]
		public void ArrayDataGrid_EditableGridGivesNullPropertiesAndNoObjectForNewRow()
		{
			using (Form form = new Form())
			{
				ArrayDataGrid grid = ShowGrid(form, false, new Rec[] { new Rec { ID = 1 } });
				grid.ReadOnly = false;
				Rec rec = (Rec)grid.SelectedItem;
				// An unset string property comes through as null, not as an empty string.
				Assert.Null(rec.Nazev);
				// the user steps into the grid's new row
				Inner(grid).CurrentCell = new DataGridCell(1, 0);
				Assert.Equal(1, Inner(grid).CurrentRowIndex);
				// The new row has no object behind it, so SelectedItem is null.
				Assert.Null(grid.SelectedItem);
			}
		}

		[Fact]
		public void ArrayDataGrid_CheckBoxColumnShowsRowState()
		{
			using (Form form = new Form())
			{
				ArrayDataGrid grid = ShowGrid(form, true, Recs("a", "b"));
				// checkBoxes is a column of the grid's DataTable; the row values must match the
				// column style's TrueValue and FalseValue.
				grid.DataTable.Rows[0]["checkBoxes"] = true;
				DataGridBoolColumn column = (DataGridBoolColumn)Inner(grid).TableStyles[0].GridColumnStyles["checkBoxes"];
				Assert.Equal(column.TrueValue, grid.DataTable.Rows[0]["checkBoxes"]);
				Assert.Equal(column.FalseValue, grid.DataTable.Rows[1]["checkBoxes"]);
			}
		}

		[Fact]
		public void ArrayDataGrid_NewDataKeepsTheLastRowCurrent()
		{
			using (Form form = new Form())
			{
				ArrayDataGrid grid = ShowGrid(form, false, Recs("a", "b", "c"));
				Inner(grid).CurrentRowIndex = 2;
				Rec[] arrNew = Recs("a", "b", "c");
				// Replacing the data keeps current row index 2, so the selection is the new
				// array's third item.
				grid.DataSource = arrNew;
				Assert.Same(arrNew[2], grid.SelectedItem);
			}
		}

		private class RecEx : Rec { }

		[Fact]
		public void ArrayDataGrid_TakesSubclassItemsAndLeavesOutNullItems()
		{
			using (Form form = new Form())
			{
				Rec recEx = new RecEx { ID = 2, Nazev = "b" };
				Rec[] arrRecs = new Rec[] { new Rec { ID = 1, Nazev = "a" }, null, recEx };
				ArrayDataGrid grid = ShowGrid(form, false, arrRecs);
				// The null item is dropped, leaving two rows, and the RecEx row holds the very
				// same object.
				Assert.Equal(2, grid.RowCount);
				Assert.Same(recEx, grid[1]);
				grid.RemoveRow(recEx);
				Assert.Equal(new Rec[] { arrRecs[0] }, grid.DataSource);
			}
		}

		/// <summary>A table grid with an editable text column, a bool column and the row objects.</summary>
		private static ME.WinForm.DataGridView ShowTableGrid(Form form, Rec[] arrRecs)
		{
			ME.WinForm.DataGridView grid = new ME.WinForm.DataGridView();
			grid.Dock = DockStyle.Fill;
			form.Controls.Add(grid);
			grid.EnterDesignMode();
			grid.AddIntColumn("ID", "Číslo", 40, false, false);
			grid.AddTextColumn("Nazev", "Název", 100, true, true);
			grid.AddBoolColumn("Hotovo", "Hotovo", 33, false);
			grid.AddObjectColumn(typeof(Rec));
			grid.FinishDesignMode();
			grid.AddDataArray(arrRecs);
			form.Show();
			Application.DoEvents();
			return grid;
		}

		[Fact]
		public void DataGridView_TypedCellShowsInChangedObjects()
		{
			using (Form form = new Form())
			{
				Rec[] arrRecs = Recs("a", "b");
				ME.WinForm.DataGridView grid = ShowTableGrid(form, arrRecs);
				grid.Focus();
				// Row 1, column 1 is the Nazev cell of b; typing x there edits it.
				grid.CurrentCell = new DataGridCell(1, 1);
				Application.DoEvents();
				Ui.Press(((DataGridTextBoxColumn)grid.TableStyles[0].GridColumnStyles["Nazev"]).TextBox, 'x');
				// Stores the current row so that RestoreRowIndex can bring it back after the
				// changes are read.
				grid.StoreRowIndex();

				object[] arrChanged = grid.GetChangedObjects();
				// Changed rows come back as new Rec objects built from the row values, while
				// arrRecs[1] keeps b.
				Assert.Equal(new Rec[] { new Rec { ID = 2, Nazev = "x" } }, arrChanged);
				Assert.Equal("b", arrRecs[1].Nazev);
				grid.RestoreRowIndex();
				Assert.Same(arrRecs[1], grid.SelectedItem);
			}
		}

		[Fact]
		public void DataGridView_RowThatFailsToAddThrows()
		{
			using (ME.WinForm.DataGridView grid = new ME.WinForm.DataGridView())
			{
				grid.EnterDesignMode();
				grid.AddTextColumn("Nazev", 100, false, false);
				grid.FinishDesignMode();
				// The only column here rejects the null Nazev; AddDataArray throws and no row
				// remains.
				Assert.Throws<NoNullAllowedException>(() => grid.AddDataArray(new object[] { new Rec { ID = 1 } }));
				Assert.Equal(0, grid.Rows.Count);
			}
		}

		[Fact]
		public void DataGridView_BoolColumnTakesItsWidth()
		{
			using (Form form = new Form())
			{
				ME.WinForm.DataGridView grid = ShowTableGrid(form, Recs("a", "b"));
				// The bool column keeps the width 33 given to AddBoolColumn.
				Assert.Equal(33, grid.TableStyles[0].GridColumnStyles["Hotovo"].Width);
			}
		}
	}
}
