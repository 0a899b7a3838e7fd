/*
 * Extends the Windows Forms DataGrid with reflection access to its private first-visible-row field
 * and its own right-click handling. A right click selects the row under the pointer and hands its
 * index to an optional EditRow callback instead of running the grid's default mouse-up handling.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Reflection;
using ME.Ut;

namespace ME.DataGridEx
{
	public class DataGridEnc : DataGrid
	{
		public DataGridEnc() {
		}

		/// <summary>
		/// Optional callback; while it is null, right clicks only move the current row.
		/// </summary>
		private EditRow funEditRow = null;
		public EditRow EditRow {
			set { funEditRow = value; }
		}

		// .NET names the field firstVisibleRow, Mono first_visible_row
		private static readonly string strFirstVisibleRow = typeof(System.Windows.Forms.DataGrid).GetField("firstVisibleRow", BindingFlags.Instance | BindingFlags.NonPublic) != null ? "firstVisibleRow" : "first_visible_row";

		public int FirstVisibleRow {
			get { 
				// Looking the field up on typeof(DataGrid) with DeclaredOnly finds the private
				// field declared on DataGrid itself, even though this is a subclass instance.
				return (int)typeof(System.Windows.Forms.DataGrid).InvokeMember(strFirstVisibleRow, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetField, null, this, null);
			}
			set { 
				typeof(System.Windows.Forms.DataGrid).InvokeMember(strFirstVisibleRow, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetField, null, this, new object[] {value});
			}
		}



		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Right-button releases skip base.OnMouseUp, so the grid's own mouse-up handling runs
			// only for other buttons.
			if(e.Button == MouseButtons.Right) {
				DataGrid.HitTestInfo hitInfo = this.HitTest(new Point(e.X, e.Y));
				// a click on the header or below the rows hits no row (-1) and moves nothing
				if(hitInfo.Row >= 0) this.CurrentRowIndex = hitInfo.Row;
				// The callback runs after the row is made current, so it sees that row selected.
				if(hitInfo.Row >= 0 && funEditRow != null) funEditRow(hitInfo.Row);
			} else base.OnMouseUp(e);
		}
	}
}
