using System.Collections;

namespace ME.Ut
{
	/// <summary>
	/// Fronta (first in - first out) bezpecna pro vice vlaken.
	/// </summary>
	public class MTSArrayList
	{
		private ArrayList arrItems = new ArrayList();

		public int Count
		{
			get { lock (arrItems) return arrItems.Count; }
		}

		public void Add(object obj)
		{
			lock (arrItems) arrItems.Add(obj);
		}

		public void Clear()
		{
			lock (arrItems) arrItems.Clear();
		}

		/// <summary>
		/// Atomicky vyjme prvni polozku; null, pokud je fronta prazdna.
		/// </summary>
		public object GetFirstAndRemoveIt()
		{
			lock (arrItems)
			{
				if (arrItems.Count == 0) return null;
				object obj = arrItems[0];
				arrItems.RemoveAt(0);
				return obj;
			}
		}
	}
}
