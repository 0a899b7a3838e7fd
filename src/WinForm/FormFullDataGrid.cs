/*
 * Modal list form that shows records in an ArrayDataGrid and opens subclass-supplied edit forms to
 * create, edit and delete them. The constructor puts a ButtonTag delegate in the Tag of each
 * toolbar button, and the click handler calls it with objInfo; the Space key and the grid's edit
 * callback lead to the same editing path. Subclasses supply the rows, the edit form, the formatter
 * and the deletion by overriding the virtual members. Every change ends with LoadData(whereCond),
 * which re-runs the query that ShowIt last passed in. CursorWait shows the wait cursor for the
 * length of a using block.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;

using ME.Ut;
using ME.SQL;
using ME.DataGridEx;

namespace ME.WinForm
{
	public class FormFullDataGrid : FormBase
	{
        protected ArrayDataGrid dataGrid;
        private System.Windows.Forms.ToolBarButton toolBarButton_Novy;
        private System.Windows.Forms.ToolBarButton toolBarButton_Edit;
        private System.Windows.Forms.ToolBarButton toolBarButton_Smazat;
        private System.Windows.Forms.ToolBarButton toolBarButton_Separator;
        private System.Windows.Forms.ToolBar toolBar_Base;
        private System.Windows.Forms.ImageList imageList1;
		private System.ComponentModel.IContainer components;

        public FormFullDataGrid()
            : this(true)
        {
        }

        /// <summary>
        /// Remembered by ShowIt and the command methods and passed on to the edit forms;
        /// EditFunction reuses the last stored value.
        /// </summary>
        protected object objInfo = null;
        /// <summary>
        /// Stays null until LoadData runs, so reloads before ShowIt query with a null condition.
        /// </summary>
        protected WhereCondition whereCond = null;

        protected bool bUseToolbar = true;

        /// <summary>
        /// InitializeComponent must run first because it creates the grid and buttons that the
        /// following lines wire up.
        /// </summary>
        public FormFullDataGrid(bool bUseToolbar)
		{
            this.bUseToolbar = bUseToolbar;

            InitializeComponent();

            KeyPreview = true;

            dataGrid.GridFormatter = GridFormatter;
            dataGrid.EditFunction = new EditFunction(EditFunction);
            
            dataGrid.CatchKeyPressFun = new ArrayDataGrid.CatchKeyPress(CatchKeyPress);

            toolBarButton_Novy.Tag = new ButtonTag(ShowNewForm);
            toolBarButton_Edit.Tag = new ButtonTag(ShowEditForm);
            toolBarButton_Smazat.Tag = new ButtonTag(DeleteObject);

            // With the toolbar removed, OnSizeChanged moves the grid to the top edge.
            if (!bUseToolbar)
                Controls.Remove(toolBar_Base);
		}

        protected object SelectedItem { get { return dataGrid.SelectedItem; }}

        /// <summary>
        /// Loads the rows before ShowDialog, which blocks until the form closes.
        /// </summary>
        public virtual void ShowIt(WhereCondition where, Object objInfo)
        {
            this.objInfo = objInfo;
            
            LoadData(where);

            this.ShowDialog();
        }

        protected virtual void LoadData(WhereCondition where) 
        {
            this.whereCond = where;
            dataGrid.DataSource = GetDataSource(where);
        }

        public void ShowNewForm(object objInfo)
        {											
            try
            {
                this.objInfo = objInfo;

                using (FormEditBase form = CreateEditingForm())
                {
                    // "OK a nový" opens another blank record
                    while (form.ShowNew(objInfo)) { }
                    LoadData(whereCond);
                }
            }
            catch (Exception ex)
            {
                Ut.Message.Error(ex);
            }
        }
        
        public void ShowEditForm(object objInfo)
        {
            try
            {
                this.objInfo = objInfo;

                // A missing selection, or one that is not an IDataObjectBase, returns without
                // opening a form.
                IDataObjectBase selObject = dataGrid.SelectedItem as IDataObjectBase;
                if (selObject == null)
                    return;

                using (FormEditBase form = CreateEditingForm())
                {
                    form.ShowEdit(selObject, objInfo);
                    LoadData(whereCond);
                }
            }
            catch (Exception ex)
            {
                Ut.Message.Error(ex);
            }
        }

        protected void DeleteObject(object objInfo)
        {
            try
            {
                this.objInfo = objInfo;

                // The as cast gives null unless SelectedItems is itself an IDataObjectBase-typed
                // array, and that case returns like an empty selection.
                IDataObjectBase[] selObjects = dataGrid.SelectedItems as IDataObjectBase[];
                if (selObjects == null || selObjects.Length == 0)
                    return;

                DeleteObjectsInternal(selObjects);
                LoadData(whereCond);
            }
            catch (Exception ex)
            {
                Ut.Message.Error(ex);
            }
        }

        /// <summary>
        /// The base version only asserts in debug builds and deletes nothing, so deletion works
        /// only where a subclass overrides it.
        /// </summary>
        protected virtual void DeleteObjectsInternal(IDataObjectBase[] arrData)
        {
            Debug.Assert(false, "Nezimplementováno");
        }

        protected virtual GridFormatter GridFormatter
        {
            get { return new GridFormatter(); }
        }

        protected virtual object[] GetDataSource(WhereCondition where)
        {
            return new object[0];
        }

        /// <summary>
        /// New, Open, Space and the grid's edit callback all call this, so a subclass must override
        /// it before they are used.
        /// </summary>
        protected virtual FormEditBase CreateEditingForm()
        {
            throw new Exception("IMPLEMENT THIS");
        }

        protected virtual bool CatchKeyPress(KeyPressEventArgs e)
        {
            // The char is cast to its code, so a space (32) equals Keys.Space (32).
            Keys key = (Keys)e.KeyChar;

            if (key == Keys.Space)
            {
                ManageEdit();
                return true;
            }

            return false;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // KeyPreview brings the key presses of the grid and of its cell edit box here first
            if (CatchKeyPress(e))
                e.Handled = true;
            else
                base.OnKeyPress(e);
        }

        /// <summary>
        /// Exceptions from the edit form are reported here and not passed on, and the grid is
        /// reloaded after the form closes.
        /// </summary>
        protected void EditFunction(object obj)
        {
            try
            {
                IDataObjectBase data = obj as IDataObjectBase;
                Debug.Assert(data != null);

                using (FormEditBase form = CreateEditingForm())
                {
                    form.ShowEdit(data, objInfo);
                    LoadData(whereCond);
                }
            }
            catch (Exception ex)
            {
                Ut.Message.Error(ex);
            }
        }

        protected void ManageEdit()
        {
            using (CursorWait wait = new CursorWait(this))
            {
                object obj = dataGrid.SelectedItem;
                if (obj != null)
                    EditFunction(obj);
            }
        }

        protected delegate void ButtonTag(object objInfo);
        
        #region Windows Form Designer generated code
        /// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormFullDataGrid));
            this.dataGrid = new ME.DataGridEx.ArrayDataGrid();
            this.toolBar_Base = new System.Windows.Forms.ToolBar();
            this.toolBarButton_Novy = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton_Edit = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton_Separator = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton_Smazat = new System.Windows.Forms.ToolBarButton();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // dataGrid
            // 
            this.dataGrid.DataSource = null;
            this.dataGrid.GridFormatter = null;
            this.dataGrid.Location = new System.Drawing.Point(0, 48);
            this.dataGrid.MultiSelect = true;
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.ReadOnly = true;
            this.dataGrid.ShowCheckBoxes = false;
            this.dataGrid.Size = new System.Drawing.Size(584, 328);
            this.dataGrid.TabIndex = 0;
            // 
            // toolBar_Base
            // 
            this.toolBar_Base.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.toolBar_Base.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.toolBarButton_Novy,
            this.toolBarButton_Edit,
            this.toolBarButton_Separator,
            this.toolBarButton_Smazat});
            this.toolBar_Base.ButtonSize = new System.Drawing.Size(16, 16);
            this.toolBar_Base.DropDownArrows = true;
            this.toolBar_Base.ImageList = this.imageList1;
            this.toolBar_Base.Location = new System.Drawing.Point(0, 0);
            this.toolBar_Base.Name = "toolBar_Base";
            this.toolBar_Base.ShowToolTips = true;
            this.toolBar_Base.Size = new System.Drawing.Size(584, 42);
            this.toolBar_Base.TabIndex = 14;
            this.toolBar_Base.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_Base_ButtonClick);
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
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // FormFullDataGrid
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(584, 374);
            this.Controls.Add(this.toolBar_Base);
            this.Controls.Add(this.dataGrid);
            this.Name = "FormFullDataGrid";
            this.Text = "FormTestBase";
            this.ResumeLayout(false);

        }
		#endregion
		#endregion

        /// <summary>
        /// Stretches the grid over the client area below the designer's top of 48; a 584x374 client
        /// area gives a grid 326 high at y 48, or 374 high at y 0 without the toolbar.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            int nTop = dataGrid.Location.Y;
            if (!bUseToolbar)
                nTop = 0;

            int nHeight = ClientSize.Height - nTop;
            dataGrid.SetBounds(0, nTop, ClientSize.Width, nHeight);

            base.OnSizeChanged(e);
        }

        private void toolBar_Base_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            using (CursorWait wait = new CursorWait(this))
            {
                try
                {
                    // The separator button has no Tag, so clicking it does nothing.
                    ButtonTag tag = e.Button.Tag as ButtonTag;
                    if (tag != null)
                        tag(objInfo);
                }
                catch (Exception ex)
                {
                    Ut.Message.Error(ex);
                }
            }
        }
    }

    /// <summary>
    /// Meant for a using block so the previous cursor comes back even when the block throws; nested
    /// instances restore in turn because each saves the cursor it found.
    /// </summary>
    public class CursorWait : IDisposable
    {
        private Cursor curOrig;
        private Form form;

        public CursorWait(Form form)
        {
            this.form = form;
            this.curOrig = form.Cursor;
            
            form.Cursor = Cursors.WaitCursor;
        }

        #region IDisposable Members

        public void Dispose()
        {
            form.Cursor = curOrig;
        }

        #endregion
    }
}
