using System.Collections;
using System.Windows.Forms;

namespace ME.WinForm
{
	/// <summary>
	/// ComboBox, jehoz polozky nesou text a hodnotu. Polozky se pridavaji do fronty (AddSoft) a do
	/// seznamu najednou (FlushAdded).
	/// </summary>
	public class ComboEx : ComboBox
	{
		private ArrayList arrAdded = new ArrayList();

		public void Init()
		{
			arrAdded.Clear();
			Items.Clear();
		}

		public void AddSoft(string strText, object objValue)
		{
			arrAdded.Add(new Item(strText, objValue));
		}

		public void FlushAdded()
		{
			BeginUpdate();
			Items.AddRange(arrAdded.ToArray());
			EndUpdate();
			arrAdded.Clear();
		}

		/// <summary>
		/// Hodnota vybrane polozky; nastaveni vybere polozku s touto hodnotou, jinak zadnou.
		/// </summary>
		public object Value
		{
			get
			{
				Item item = SelectedItem as Item;
				return (item != null) ? item.Value : null;
			}
			set
			{
				for (int i = 0; i < Items.Count; i++)
				{
					if (object.Equals(((Item)Items[i]).Value, value))
					{
						SelectedIndex = i;
						return;
					}
				}
				SelectedIndex = -1;
			}
		}

		private class Item
		{
			private string strText;
			public object Value;

			public Item(string strText, object objValue)
			{
				this.strText = strText;
				this.Value = objValue;
			}

			public override string ToString()
			{
				return strText;
			}
		}
	}
}
