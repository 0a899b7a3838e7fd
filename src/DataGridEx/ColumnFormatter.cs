/*
 * Holds the settings for one grid column and turns them into a DataGridColumnStyle on demand.
 * CreateColumnStyle creates an instance of the stored style type by reflection, then copies the
 * caption, mapping name, alignment, read-only flag and width onto it. After that it applies
 * settings that only bool or text box columns have. Unset options default to left alignment, no
 * format string, no fixed width and read-only.
 */
using System;
using System.Windows.Forms;

namespace ME.DataGridEx
{
	// allows flexible formatting of columns

	public class ColumnFormatter
	{
		protected string columnName, caption;

		public string ColumnName
		{
			get
			{
				return columnName;
			}
		}

		System.Windows.Forms.HorizontalAlignment alignment = System.Windows.Forms.HorizontalAlignment.Left;
		string strFormat = null;
		/// <summary>
		/// A value of -1 or any other non-positive width leaves the style's own default width in
		/// place.
		/// </summary>
		int nWidth = -1;
		bool bEditable = false;

		Type columnStyleType;


		public ColumnFormatter(string columnName, string caption, Type columnStyleType)
		{
			this.columnName = columnName;
			this.caption = caption;
			this.columnStyleType = columnStyleType;
		}

		public ColumnFormatter(string columnName, string caption, Type columnStyleType, int nWidth,
			System.Windows.Forms.HorizontalAlignment alignment, string strFormat, bool bEditable)
		{
			this.columnName = columnName;
			this.caption = caption;
			this.columnStyleType = columnStyleType;
			this.alignment = alignment;
			this.strFormat = strFormat;
			this.nWidth = nWidth;
			this.bEditable = bEditable;
		}

		public DataGridColumnStyle CreateColumnStyle()
		{
			// columnStyleType must be a DataGridColumnStyle subclass with a public parameterless
			// constructor, or the creation or the cast throws.
			DataGridColumnStyle ret = (DataGridColumnStyle) System.Activator.CreateInstance(columnStyleType);
			ret.HeaderText = caption;
			ret.MappingName = columnName;
			ret.Alignment = alignment;
			// Null values in the bound column show as blank cells.
			ret.NullText = "";
			ret.ReadOnly = !bEditable;
			if (nWidth > 0) ret.Width = nWidth;

			if (ret is DataGridBoolColumn) 
			{
				DataGridBoolColumn boolColumn = ret as DataGridBoolColumn;
				// The checkbox then has only checked and unchecked states, with no third null
				// state.
				boolColumn.AllowNull = false;
			}

			DataGridTextBoxColumn textColumn = ret as DataGridTextBoxColumn;
			if (textColumn != null)
			{
				textColumn.Format = strFormat;
				
			}
			return ret;
		}
	}
}
