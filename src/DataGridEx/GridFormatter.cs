/*
 * Collects ColumnFormatter objects in the order they are added, along with a
 * column-name-to-caption map, and turns them into one DataGridTableStyle on a WinForms DataGrid.
 * Each AddColumnFormatter overload fills in defaults and ends in the full overload, which appends
 * the formatter and records its caption. Format rebuilds the grid's table styles from the list,
 * with an optional leading bool check box column. Format leaves the grid untouched when it already
 * holds exactly one style whose column mapping names match the formatter names in order.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;

namespace ME.DataGridEx {
	public class GridFormatter {
		/// <summary>
		/// Mapping name given to the check box column; the grid binds the column to the source
		/// column of this name.
		/// </summary>
		private const string CheckBoxColumnName = "checkBoxes";

		/// <summary>
		/// Read by Format, so it must be set before Format is called; the internal ShowCheckBoxes
		/// property reads and writes this same field.
		/// </summary>
		public bool bShowCheckBoxes = false;
		internal bool ShowCheckBoxes { get { return bShowCheckBoxes; } set { bShowCheckBoxes = value; } }

		private ArrayList arrColumnFormatters = new ArrayList();
		internal ArrayList ColumnFormatters { get { return arrColumnFormatters; } }

		/// <summary>
		/// Keyed by column name. Adding a name a second time overwrites its caption here but
		/// appends a second formatter to arrColumnFormatters.
		/// </summary>
		private SortedList arrNameToCaption = new SortedList(); // stringName, stringCaption

		// k danemu jmenu columnu priradi jeho nazev
		public string GetCaptionFromName(string strName) { return arrNameToCaption[strName] as string; }

		public GridFormatter() {
		}

		#region Add columns

		/// <summary>
		/// Defaults used by the shorter overloads: DataGridTextBoxColumn, width -1, left alignment,
		/// no format string and not editable.
		/// </summary>
		public ColumnFormatter AddColumnFormatter(string columnName, string caption) {
			return AddColumnFormatter(columnName, caption, typeof(System.Windows.Forms.DataGridTextBoxColumn), -1, System.Windows.Forms.HorizontalAlignment.Left, null, false);
		}
		public ColumnFormatter AddColumnFormatter(string columnName, string caption, bool bEditable) {
			return AddColumnFormatter(columnName, caption, typeof(System.Windows.Forms.DataGridTextBoxColumn), -1, System.Windows.Forms.HorizontalAlignment.Left, null, bEditable);
		}
		public ColumnFormatter AddColumnFormatter(string columnName, string caption, Type columnStyleType) {
			return AddColumnFormatter(columnName, caption, columnStyleType, -1, System.Windows.Forms.HorizontalAlignment.Left, null, false);
		}
		public ColumnFormatter AddColumnFormatter(string columnName, string caption, Type columnStyleType, bool bEditable) {
			return AddColumnFormatter(columnName, caption, columnStyleType, -1, System.Windows.Forms.HorizontalAlignment.Left, null, bEditable);
		}
		public ColumnFormatter AddColumnFormatter(string columnName, string caption, Type columnStyleType, int nWidth) {
			return AddColumnFormatter(columnName, caption, columnStyleType, nWidth, System.Windows.Forms.HorizontalAlignment.Left, null, false);
		}
		public ColumnFormatter AddColumnFormatter(string columnName, string caption, Type columnStyleType, int nWidth, bool bEditable) {
			return AddColumnFormatter(columnName, caption, columnStyleType, nWidth, System.Windows.Forms.HorizontalAlignment.Left, null, bEditable);
		}
		public ColumnFormatter AddColumnFormatter(string columnName, string caption, Type columnStyleType, int nWidth, System.Windows.Forms.HorizontalAlignment alignment) {
			return AddColumnFormatter(columnName, caption, columnStyleType, nWidth, alignment, null, false);
		}
		public ColumnFormatter AddColumnFormatter(string columnName, string caption, Type columnStyleType, int nWidth, System.Windows.Forms.HorizontalAlignment alignment, bool bEditable) {
			return AddColumnFormatter(columnName, caption, columnStyleType, nWidth, alignment, null, bEditable);
		}
		public ColumnFormatter AddColumnFormatter(string columnName, string caption, Type columnStyleType, int nWidth, System.Windows.Forms.HorizontalAlignment alignment, string strFormat) {
			return AddColumnFormatter(columnName, caption, columnStyleType, nWidth, alignment, strFormat, false);
		}
		public ColumnFormatter AddColumnFormatter(string columnName, string caption, Type columnStyleType, int nWidth, System.Windows.Forms.HorizontalAlignment alignment, string strFormat, bool bEditable) {
			ColumnFormatter columnFormatter = new ColumnFormatter(columnName, caption, columnStyleType, nWidth, alignment, strFormat, bEditable);
			AddColumnFormatter(columnFormatter);
			// GetCaptionFromName reads this entry and returns null for a name that was never
			// added.
			arrNameToCaption[columnName] = caption;
			return columnFormatter;
		}

		private void AddColumnFormatter(ColumnFormatter columnFormatter) {
			arrColumnFormatters.Add(columnFormatter);
		}
		#endregion

		/// <summary>
		/// Naformatuje DataGrid,  musi mit datasource !!!
		/// </summary>
		/// <param name="dataGrid"></param>
		public void Format(System.Windows.Forms.DataGrid dataGrid) {
			Format(dataGrid, String.Empty);
		}
		public void Format(System.Windows.Forms.DataGrid dataGrid, string mappingName) {
			DataGridTableStyle dts;
			// The skip check applies only to a grid with exactly one table style. With check boxes
			// on, the stored style has one more column than there are formatters, so the count
			// test fails and the style is rebuilt on every call.
			if (dataGrid.TableStyles.Count == 1) {
				dts = dataGrid.TableStyles[0];
				if (dts.GridColumnStyles.Count == arrColumnFormatters.Count) {
					int n;
					for (n=0; n<arrColumnFormatters.Count; n++) {
						string strName1 = dts.GridColumnStyles[n].MappingName;
						ColumnFormatter tmpColumnFormatter = arrColumnFormatters[n] as ColumnFormatter;
						// Any entry that is not a ColumnFormatter ends the comparison early, which
						// forces a rebuild.
						if (tmpColumnFormatter == null) {
							break;
						}
						string strName2 = tmpColumnFormatter.ColumnName;
						if (strName1 != strName2) {
							break;
						}
					}
					// n reaches Count only when every mapping name matched in order. With no
					// formatters and an existing style of zero columns, the method also returns
					// here.
					if (n == arrColumnFormatters.Count) 
						return; // not change
				}
			}

			// Both null and "" fall back to "DefaultTable".
			if (mappingName == null || mappingName == "")
				mappingName = "DefaultTable";

			// All existing styles are removed before the new one is added, so the grid ends with a
			// single table style.
			dataGrid.TableStyles.Clear();
			DataGridTableStyle newDts = new DataGridTableStyle();
			newDts.MappingName = mappingName;

			// When enabled, the check box column comes first, ahead of all formatter columns.
			if (this.bShowCheckBoxes) {
				newDts.GridColumnStyles.Add(GetCheckBoxesColumnStyle());
			}

			// Column order in the grid follows the order in which the formatters were added.
			foreach (ColumnFormatter cf in arrColumnFormatters) {
				System.Windows.Forms.DataGridColumnStyle cs = cf.CreateColumnStyle();
				newDts.GridColumnStyles.Add(cs);
			}
			dataGrid.TableStyles.Add(newDts);
		}

		private DataGridColumnStyle GetCheckBoxesColumnStyle() {
			DataGridBoolColumn boolCol = new DataGridBoolColumn();
			boolCol.HeaderText = String.Empty;
			boolCol.MappingName = CheckBoxColumnName;
			boolCol.HeaderText = String.Empty;
			boolCol.AllowNull = false;
			
			// The column is bool: unchecked stores false and checked stores true. AllowNull false
			// leaves no third state.
			boolCol.FalseValue = false;
			boolCol.TrueValue = true;
			// Only used if null were allowed; with AllowNull false it never shows.
			boolCol.NullValue = DBNull.Value;

			// Left editable so the user can tick rows.
			boolCol.ReadOnly = false;
			return boolCol;
		}
	}
	
}
