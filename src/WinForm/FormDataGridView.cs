/*
 * Provides a base dialog that lists records in a grid and lets the user create, open or delete
 * them through a toolbar or the space key. A caller passes a filter to ShowIt, which stores it
 * through LoadData, asks the subclass to fill the grid, and shows the form modally. Each toolbar
 * button carries a ButtonTag delegate that the click handler invokes with the stored objInfo.
 * Every action then reloads the grid with that same stored filter, while subclasses supply the
 * grid contents, the editing form and the deletion.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ME.SQL;

namespace ME.WinForm
{
	public class FormDataGridView : FormBase
	{
		protected DataGridView dataGrid;

		private System.Windows.Forms.ToolBarButton toolBarButton_Novy;
		private System.Windows.Forms.ToolBarButton toolBarButton_Edit;
		private System.Windows.Forms.ToolBarButton toolBarButton_Smazat;
		private System.Windows.Forms.ToolBarButton toolBarButton_Separator;
		private System.Windows.Forms.ToolBar toolBar_Base;
		private System.Windows.Forms.ImageList imageList1;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Returns whatever the grid reports as its current item, without casting it.
		/// </summary>
		protected object SelectedItem
		{
			get
			{
				return dataGrid.SelectedItem;
			}
		}

		#region Konstruktor a prez.metody
		public FormDataGridView () : this (true) {}

		/// <summary>
		/// Context object handed to editing forms and toolbar actions; ShowIt and each action that
		/// receives one overwrite it.
		/// </summary>
		protected object objInfo = null;
		/// <summary>
		/// The last filter given to LoadData, passed back on every reload after an insert, edit or
		/// delete.
		/// </summary>
		protected WhereCondition whereCond = null;
		protected bool bUseToolbar = true;

		public FormDataGridView (bool bUseToolbar) : base ()
		{
			this.bUseToolbar = bUseToolbar;

			InitializeComponent ();

			KeyPreview = true;

			// Tags can only be set after InitializeComponent creates the buttons; the click
			// handler reads them to pick the action to run.
			toolBarButton_Novy.Tag = new ButtonTag (ShowNewForm);
			toolBarButton_Edit.Tag = new ButtonTag (ShowEditForm);
			toolBarButton_Smazat.Tag = new ButtonTag (DeleteObject);

			// Because bUseToolbar is already set, OnSizeChanged will also stretch the grid up to
			// the top edge.
			if (!bUseToolbar)
				this.Controls.Remove (this.toolBar_Base);
		}
		#endregion

		#region *** Veřejné metody ***
		/// <summary>
		/// Signature of a toolbar action; it receives the form's objInfo.
		/// </summary>
		protected delegate void ButtonTag (object objInfo);

		/// <summary>
		/// objInfo is stored before LoadData so a subclass filling the grid can read it; ShowDialog
		/// blocks until the form closes.
		/// </summary>
		public virtual void ShowIt (WhereCondition where, object objInfo)
		{
			this.objInfo = objInfo;
			LoadData (where);

			ShowDialog ();
		}
		
		/// <summary>
		/// Overrides should call this base or otherwise keep whereCond current, since every reload
		/// passes whereCond back here.
		/// </summary>
		protected virtual void LoadData (WhereCondition where)
		{
			whereCond = where;
			LoadDataGrid (where);
		}

		public void ShowNewForm (object objInfo)
		{
			try
			{
				this.objInfo = objInfo;

				using (FormEditBase frm = CreateEditingForm ())
				{
					// "OK a nový" opens another blank record
					while (frm.ShowNew (objInfo)) { }
					// The grid reloads only once, after the last editing dialog returns false, not
					// after each saved record.
					LoadData (whereCond);
				}
			}
			catch (Exception ex)
			{
				ME.Ut.Message.Error (ex);
			}
		}

		public void ShowEditForm (object objInfo)
		{
			try
			{
				this.objInfo = objInfo;

				// Only a selected item implementing IDataObjectBase can be edited; anything else
				// ends the method without a reload.
				IDataObjectBase obj = dataGrid.SelectedItem as IDataObjectBase;

				if (obj == null)
					return;
				
				using (FormEditBase frm = CreateEditingForm ())
				{
					frm.ShowEdit (obj, objInfo);
					LoadData (whereCond);
				}
			}
			catch (Exception ex)
			{
				ME.Ut.Message.Error (ex);
			}
		}

		protected void DeleteObject (object objInfo)
		{
			try
			{
				this.objInfo = objInfo;

				// The selection must come back as an IDataObjectBase array; with no array or an
				// empty one, nothing is deleted or reloaded.
				IDataObjectBase []arrData = dataGrid.SelectedItems as IDataObjectBase[];

				if (arrData == null || arrData.Length == 0)
					return;

				DeleteObjectsInternal (arrData);
				LoadData (whereCond);
			}
			catch (Exception ex)
			{
				ME.Ut.Message.Error (ex);
			}	
		}

		protected virtual void DeleteObjectsInternal (IDataObjectBase []arrData)
		{
			System.Diagnostics.Debug.Assert (false, "Nezimplementováno");
		}

		protected virtual void LoadDataGrid (WhereCondition where)
		{}

		protected virtual FormEditBase CreateEditingForm ()
		{
			throw new Exception ("IMPLEMENT THIS");
		}

		/// <summary>
		/// Returns true when the key was consumed. The character is cast straight to Keys: a space
		/// has code 32, which equals Keys.Space, so space opens the selected record. Overrides can
		/// add keys and fall back to this base.
		/// </summary>
		protected virtual bool CatchKeyPress (System.Windows.Forms.KeyPressEventArgs e)
		{
			Keys key = (Keys)e.KeyChar;

			switch (key)
			{
				case Keys.Space:
					ManageEdit ();
					return true;
			}

			return false;
		}

		protected override void OnKeyPress (KeyPressEventArgs e)
		{
			// KeyPreview brings the grid's key presses here first
			if (CatchKeyPress (e))
				e.Handled = true;
			else
				base.OnKeyPress (e);
		}
		#endregion

		#region +++ Editační metody +++
		/// <summary>
		/// Unlike ShowEditForm, this uses the objInfo already stored on the form rather than taking
		/// a new one.
		/// </summary>
		protected void EditFunction (object obj)
		{
			try
			{
				IDataObjectBase iobj = obj as IDataObjectBase;
				System.Diagnostics.Debug.Assert (iobj != null);

				using (FormEditBase frm = CreateEditingForm ())
				{
					frm.ShowEdit (iobj, objInfo);
					LoadData (whereCond);
				}
			}
			catch (Exception ex)
			{
				ME.Ut.Message.Error (ex);
			}
		}

		protected void ManageEdit ()
		{
			// The wait cursor lasts until the using block ends, so it covers the whole editing
			// dialog and the reload.
			using (new CursorWait (this))
			{
				object obj = dataGrid.SelectedItem;

				if (obj != null)
					EditFunction (obj);
			}
		}
		#endregion

		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				// components owns imageList1, so disposing it also frees the toolbar images.
				if (components != null)
				{
					components.Dispose ();
				}
			}

			base.Dispose (disposing);
		}

		private void InitializeComponent ()
		{
			this.components = new System.ComponentModel.Container ();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager (typeof (FormDataGridView));
			this.dataGrid = new DataGridView ();
			this.toolBar_Base = new System.Windows.Forms.ToolBar ();
			this.toolBarButton_Novy = new System.Windows.Forms.ToolBarButton ();
			this.toolBarButton_Edit = new System.Windows.Forms.ToolBarButton ();
			this.toolBarButton_Separator = new System.Windows.Forms.ToolBarButton ();
			this.toolBarButton_Smazat = new System.Windows.Forms.ToolBarButton ();
			this.imageList1 = new System.Windows.Forms.ImageList (this.components);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit ();
			this.SuspendLayout ();
			// 
			// dataGrid
			// 
			this.dataGrid.CaptionVisible = false;
			this.dataGrid.DataMember = "";
			this.dataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid.Location = new System.Drawing.Point (0, 48);
			this.dataGrid.Name = "dataGrid";
			this.dataGrid.ReadOnly = true;
			this.dataGrid.Size = new System.Drawing.Size (584, 328);
			this.dataGrid.Sort = "";
			this.dataGrid.TabIndex = 0;
			// 
			// toolBar_Base
			// 
			this.toolBar_Base.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar_Base.Buttons.AddRange (new System.Windows.Forms.ToolBarButton[] {
            this.toolBarButton_Novy,
            this.toolBarButton_Edit,
            this.toolBarButton_Separator,
            this.toolBarButton_Smazat});
			this.toolBar_Base.ButtonSize = new System.Drawing.Size (16, 16);
			this.toolBar_Base.DropDownArrows = true;
			this.toolBar_Base.ImageList = this.imageList1;
			this.toolBar_Base.Location = new System.Drawing.Point (0, 0);
			this.toolBar_Base.Name = "toolBar_Base";
			this.toolBar_Base.ShowToolTips = true;
			this.toolBar_Base.Size = new System.Drawing.Size (584, 42);
			this.toolBar_Base.TabIndex = 14;
			this.toolBar_Base.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler (this.toolBar_Base_ButtonClick);
			// 
			// toolBarButton_Novy
			// 
			this.toolBarButton_Novy.ImageIndex = 0;
			this.toolBarButton_Novy.Text = "Nový";
			this.toolBarButton_Novy.ToolTipText = "Nový";
			// 
			// toolBarButton_Edit
			// 
			this.toolBarButton_Edit.ImageIndex = 1;
			this.toolBarButton_Edit.Text = "Otevřít";
			this.toolBarButton_Edit.ToolTipText = "Otevřít";
			// 
			// toolBarButton_Separator
			// 
			this.toolBarButton_Separator.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButton_Smazat
			// 
			this.toolBarButton_Smazat.Text = "Smazat";
			this.toolBarButton_Smazat.ToolTipText = "Smazat";
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size (16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject ("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// FormDataGridView
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size (5, 13);
			this.ClientSize = new System.Drawing.Size (584, 374);
			this.Controls.Add (this.toolBar_Base);
			this.Controls.Add (this.dataGrid);
			this.Name = "FormDataGridView";
			this.Text = "DataGridView";
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit ();
			this.ResumeLayout (false);

		}

		/// <summary>
		/// With the designer size 584×374 and the toolbar shown, the grid starts at y 48 and gets
		/// 374 − 48 = 326 pixels; without the toolbar it starts at 0 with all 374.
		/// </summary>
		protected override void OnSizeChanged (EventArgs e)
		{
			int y = dataGrid.Location.Y;

			if (!bUseToolbar)
				y = 0;

			int h = this.ClientSize.Height - y;

			dataGrid.SetBounds (0, y, this.ClientSize.Width, h);

			base.OnSizeChanged (e);
		}

		private void toolBar_Base_ButtonClick (object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			using (new CursorWait (this))
			{
				try
				{
					ButtonTag tag = e.Button.Tag as ButtonTag;

					// The separator has no tag, so clicking it does nothing; an exception from the
					// action is shown as an error, and CursorWait is still disposed.
					if (tag != null)
						tag (objInfo);
				}
				catch (Exception ex)
				{
					ME.Ut.Message.Error (ex);
				}
			}
		}
	}
}
