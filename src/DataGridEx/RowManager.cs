/*
 * Adds and removes rows in the DataTable bound as the grid's data source. Objects are turned into
 * rows by the ArrayDataGrid's MapObjectToRow and looked up by its FindRow. Table reads
 * grid.DataSource on every access, so the source must be a DataTable whenever a member runs, or
 * the cast throws.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace ME.DataGridEx
{
	// adds and removes rows in the grid's data table
	public class RowManager
	{
		System.Windows.Forms.DataGrid grid; // the grid whose data source holds the rows
		ME.DataGridEx.ArrayDataGrid arrayGrid;

		// the type of object that each row stands for
		Type arrayType;

		private System.Data.DataTable Table
		{
			get
			{
				return (System.Data.DataTable) grid.DataSource;
			}
		}
		public int Count
		{
			get
			{
				return Table.Rows.Count;
			}
		}

		
		internal RowManager(System.Windows.Forms.DataGrid grid, ME.DataGridEx.ArrayDataGrid arrayGrid,  Type arrayType)
		{
			this.arrayGrid = arrayGrid;
			this.grid = grid;
			this.arrayType = arrayType;

		}
		public void AddRow(object obj)
		{
			if(obj == null)
				throw new ApplicationException("obj can't be null", new ArgumentNullException("obj"));
			 
			// The exact type comparison rejects instances of derived classes as well as unrelated
			// types.
			if(obj.GetType() != arrayType)
				throw new ApplicationException( 
					string.Format("obj is not a {0}.", arrayType.FullName) 
					);
			this.Table.Rows.Add(arrayGrid.MapObjectToRow(obj, Table));
		}
		/// <summary>
		/// An invalid element stops the loop with an exception, and elements added before it stay
		/// in the table.
		/// </summary>
		public void AddRows(System.Array objects)
		{
			foreach(object obj in objects)
			{
				this.AddRow(obj);
			}
		}
		public void RemoveRow(object obj)
		{
			DataRow toRemove = arrayGrid.FindRow(obj, this.Table);
			// An object with no matching row is skipped without error.
			if(toRemove == null)
				return;

			this.Table.Rows.Remove(toRemove);
		}
		public void RemoveRows(System.Array objects)
		{
			foreach(object obj in objects)
				this.RemoveRow(obj);
		}

	}
}
