/*
 * A dialog that hosts a TreeControl and also serves as that control's ITreeControlProvider,
 * answering its questions about roots, children, names, unique values and context menus.
 * Subclasses must supply CreateEditingForm and GetRoot. ShowNewForm and ShowEditForm open an
 * editing form for the selected node's tag and then reload the whole tree through LoadData. Tags
 * that do not implement IDataObjectTreeBase are handled through reflection on properties named
 * "ID", "Kids_…" and "Nazev". Space opens the selected item for editing and Ctrl+Space creates a
 * new one.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ME.Ut;
using System.Reflection;


namespace ME.WinForm
{
	public class FormFullTreeView : FormBase, ITreeControlProvider
	{
		protected TreeControl treeControl;

		private System.ComponentModel.Container components = null;

		public FormFullTreeView()
		{
			InitializeComponent();
		}
		public virtual void ShowIt()
		{
			// The tree is filled before the modal loop starts; ShowDialog blocks until the form
			// closes.
			this.LoadData();
			this.ShowDialog();
		}
		public virtual void LoadData()
		{
			// The form itself, which implements ITreeControlProvider, is handed to the tree.
			treeControl.LoadData(this);
		}
		/// <summary>
		/// Vytvori a zobrazi dialog, kterym se vytvori novy objekt do stromu
		/// </summary>
		public void ShowNewForm()
		{
            try
            {
                // The using block disposes the editing form even when ShowNew throws. An exception
                // from CreateEditingForm, including the base one, ends up in the catch below.
                using (FormEditBase frm = CreateEditingForm())
                {
                    // The tag is read once, so every record created in the loop gets the same tag,
                    // which may be null when nothing is selected.
                    Object objTag = treeControl.SelectedTag;
                    // "OK a nový" opens another blank record
                    while (frm.ShowNew(objTag)) { }

                    //ted uz je novy vytvoren
                    this.LoadData();
                }
            }
            catch (System.Exception e)
            {
                ME.Ut.Message.Error(e);
            }
		}

		public void ShowEditForm()
		{
            try
            {
                IDataObjectBase objTag = treeControl.SelectedTag as IDataObjectBase;
                // Only tags that implement IDataObjectBase can be edited; with no selection, or
                // with another tag type, no form opens.
                if (objTag == null) return;

                using (FormEditBase frm = this.CreateEditingForm())
                {
                    frm.ShowEdit(objTag, /*objParent*/null);
                    // The result of ShowEdit is not checked, so the tree is reloaded whether or
                    // not anything changed.
                    this.LoadData();
                }
            }
            catch (System.Exception e)
            {
                ME.Ut.Message.Error(e);
            }
		}
		protected virtual FormEditBase CreateEditingForm()
		{
			// The base version always throws, so creating or editing works only in subclasses that
			// override this method.
			throw new Exception("IMPLEMENT THIS");
		}
		public virtual Object GetRoot()
		{
			System.Diagnostics.Debug.Assert(false, "Implementuj GetRoot");
			return null;
		}
		public virtual ContextMenu GetContextMenu(TreeNode node)
		{
			throw new ExceptionMessage("Vnitřní chyba: Není implementován GetContextMenu");
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.treeControl = new TreeControl();
			this.SuspendLayout();
			// 
			// treeControl
			// 
			this.treeControl.Location = new System.Drawing.Point(0, 0);
			this.treeControl.Name = "treeControl";
			this.treeControl.Size = new System.Drawing.Size(392, 328);
			this.treeControl.TabIndex = 0;
			// 
			// FormFullTreeView
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(392, 326);
			this.Controls.Add(this.treeControl);
			this.Name = "FormFullTreeView";
			this.Text = "FormTestBase";
			this.ResumeLayout(false);

		}
		#endregion
		protected override void OnSizeChanged(EventArgs e)
		{
			int nTop = treeControl.Location.Y;
			int nHeight = ClientSize.Height - nTop;
			// The tree keeps its top offset and fills the rest of the client area; at 392x326 with
			// the top at 0 it gets bounds (0, 0, 392, 326).
			treeControl.SetBounds(0,  nTop, ClientSize.Width, nHeight);
			base.OnSizeChanged (e);
		}

		/// <summary>
		/// If the object is of DataObjectTreeBase, he returns the value of its
		/// ID property as Int32.
		/// </summary>
		#region ITreeControlProvider members
		public virtual System.ValueType GetUniqueValue(TreeNode node)
		{
			object tag = node.Tag;
			IDataObjectTreeBase objTreeBase = tag as IDataObjectTreeBase;
			if (objTreeBase != null)
			{
				return objTreeBase.ID;
			}
			else
			{
				// Najde property "ID", pokud je implementovano
				System.Reflection.PropertyInfo info = tag.GetType().GetProperty("ID");
				if (info == null) return 0;
				// The cast unboxes to int, so an ID property of another type throws
				// InvalidCastException; a missing ID yields 0.
				return (int)info.GetValue(tag, null);
			}
		}

		public virtual object[] GetKids(Object parent)
		{
			IDataObjectTreeBase objParent = parent as IDataObjectTreeBase;
			if (objParent == null)
			{
				foreach (PropertyInfo info in parent.GetType().GetProperties())
				{
					// The first public property whose name starts with "Kids_" is used, in the
					// order GetProperties returns them. A value that is not object[] becomes null.
					if (info.Name.StartsWith("Kids_")) return info.GetValue(parent, null) as Object[];
				}
                throw new Exception("Nenalezena property \"Parent_For\"");
			}
			return objParent.KidsObjArray;
		}
		public virtual string GetName(Object obj)
		{
			IDataObjectTreeBase objTreeBase = obj as IDataObjectTreeBase;
			if (objTreeBase == null)
			{
				System.Reflection.PropertyInfo info = obj.GetType().GetProperty("Nazev");
                if (info == null) throw new ExceptionMessage("Vnitřní chyba: Není implementován IDataObjectTreeBase");
				// A "Nazev" value that is not a string becomes null.
				return info.GetValue(obj, null) as string;
			}
			return objTreeBase.Nazev;
		}
		#endregion

		public virtual bool NotifyKeyPress(KeyPressEventArgs e)
		{
			bool bCtrl = ((ModifierKeys & Keys.Control) != 0);
			bool bAlt = ((ModifierKeys & Keys.Alt) != 0);
			bool bShift = ((ModifierKeys & Keys.Shift) != 0);

			// The KeyChar for a space is 32, which equals Keys.Space. Returning true tells the
			// caller the key was handled.
			switch ((Keys)e.KeyChar)
			{
				case Keys.Space:
					if (bCtrl) ShowNewForm();
					else ShowEditForm();	
					return true;
			}
			return false;
		}
	}
}
