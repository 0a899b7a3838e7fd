using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using ME.WinForm;

namespace ME.Tests.WinForm
{
	/// <summary>A caller's record: list row, combo item and tree node.</summary>
	public class Rec : IDataObjectBase, IDataObjectTreeBase
	{
		public int ID { get; set; }
		public string Nazev { get; set; }
		public Rec Parent { get; set; }
		public bool Hotovo { get; set; }
		public Rec[] Kids = new Rec[0];
		public object[] KidsObjArray { get { return Kids; } }
		public string NazevDoComba { get { return Nazev; } }
		public IDataObjectBase Clone() { return (Rec)MemberwiseClone(); }
		public override bool Equals(object obj)
		{
			Rec rec = obj as Rec;
			return rec != null && rec.ID == ID && rec.Nazev == Nazev && rec.Parent == Parent;
		}
		public override int GetHashCode() { return ID; }
	}

	/// <summary>An edit form that only notes what the list and tree forms ask of it.</summary>
	public class NotingEdit : FormEditBase
	{
		private List<string> arrCalls;
		private bool bRepeatOnce;
		public NotingEdit(List<string> arrCalls, bool bRepeatOnce)
		{
			this.arrCalls = arrCalls;
			this.bRepeatOnce = bRepeatOnce;
		}
		public override bool ShowNew(object objInfo)
		{
			arrCalls.Add("new " + objInfo);
			bool bRepeat = bRepeatOnce;
			bRepeatOnce = false;
			return bRepeat;
		}
		public override DialogResult ShowEdit(IDataObjectBase obj, object objInfo)
		{
			arrCalls.Add("edit " + ((Rec)obj).Nazev);
			return DialogResult.Cancel;
		}
	}

	/// <summary>
	/// Acts as the user on the UI thread (the test's thread): a WinForms timer runs the action on
	/// the first shown form of type T; any other modal window (an error box) is closed and noted.
	/// </summary>
	public class Ui<T> : IDisposable where T : Form
	{
		private Timer timer = new Timer();
		private Exception exc = null;
		public List<string> arrOther = new List<string>();

		public Ui(Action<T> act)
		{
			bool bDone = false;
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form form in new List<Form>(EnumForms()))
				{
					if (form is T && form.Visible && !bDone)
					{
						bDone = true;
						try { act((T)form); }
						catch (Exception e) { exc = e; form.Close(); }
					}
					else if (!(form is T) && form.Modal)
					{
						arrOther.Add(form.Text + ": " + Texts(form));
						form.DialogResult = DialogResult.Cancel;
					}
				}
			};
			timer.Start();
		}

		private static IEnumerable<Form> EnumForms()
		{
			foreach (Form form in Application.OpenForms) yield return form;
		}

		private static string Texts(Control control)
		{
			string str = control.Text;
			foreach (Control child in control.Controls) str += " " + Texts(child);
			return str;
		}

		public void Dispose()
		{
			timer.Dispose();
			if (exc != null) throw new Exception("UI action failed", exc);
			if (arrOther.Count > 0) throw new Exception("Unexpected window: " + string.Join(" | ", arrOther));
		}
	}

	public static class Ui
	{
		/// <summary>Types a character into the control (WM_CHAR), as the keyboard would.</summary>
		public static void Press(Control control, char ch)
		{
			Send(control, 0x0102, (IntPtr)ch, IntPtr.Zero);
		}

		private static void Send(Control control, int nMsg, IntPtr wParam, IntPtr lParam)
		{
			Message msg = Message.Create(control.Handle, nMsg, wParam, lParam);
			typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { msg });
		}

		/// <summary>Clicks the grid's cell with the left mouse button (WM_LBUTTONDOWN, WM_LBUTTONUP);
		/// as with the mouse, the click goes to a visible control that lies over the cell.</summary>
		public static void ClickCell(DataGrid grid, int nRow, int nColumn)
		{
			System.Drawing.Rectangle rect = grid.GetCellBounds(nRow, nColumn);
			System.Drawing.Point point = new System.Drawing.Point(rect.X + 2, rect.Y + 2);
			Control target = grid;
			foreach (Control child in grid.Controls)
				if (child.Visible && child.Bounds.Contains(point)) target = child;
			if (target != grid) point.Offset(-target.Left, -target.Top);
			IntPtr lParam = (IntPtr)((point.Y << 16) | point.X);
			Send(target, 0x0201, (IntPtr)1, lParam);
			Send(target, 0x0202, IntPtr.Zero, lParam);
		}

		/// <summary>Clicks the toolbar button with the given text.</summary>
		public static void Click(Form form, string strButton)
		{
			foreach (Control control in form.Controls)
			{
				ToolBar toolBar = control as ToolBar;
				if (toolBar == null) continue;
				foreach (ToolBarButton button in toolBar.Buttons)
					if (button.Text == strButton)
						typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(toolBar, new object[] { new ToolBarButtonClickEventArgs(button) });
			}
		}
	}
}
