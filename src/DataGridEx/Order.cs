namespace PlanManager.WinUI.Expressions
{
	/// <summary>
	/// Trideni podle jednoho sloupce pro ArrayDataGrid.Sort.
	/// </summary>
	public class Order
	{
		private string strColumn;
		private bool bAscending;

		public Order(string strColumn, bool bAscending)
		{
			this.strColumn = strColumn;
			this.bAscending = bAscending;
		}

		/// <summary>
		/// Text trideni pro DataView.Sort, napr. "Nazev DESC".
		/// </summary>
		public string Build()
		{
			return "[" + strColumn + "]" + (bAscending ? " ASC" : " DESC");
		}
	}
}
