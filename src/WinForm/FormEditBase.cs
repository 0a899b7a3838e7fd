/*
 * FormEditBase is the base for modal dialogs that edit one IDataObjectBase. ShowNew and ShowEdit
 * set the mode, get the object (from CreateNew, or passed in), fill the controls through LoadData
 * and show the dialog. The OK path (button or Enter) runs CheckData and then SaveDialog:
 * SaveDialog copies the controls into a clone through SaveData, then inserts or updates it, and
 * the form closes via CloseThisForm. The cancel path (Escape) asks CancelDialog instead. OnClosing
 * runs the same save or cancel step for closes not started by CloseThisForm, and
 * bClosingInProgress keeps it from running twice. The remaining helpers move values between
 * controls and data and color empty fields.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;

using ME.Ut;

namespace ME.WinForm
{

    /// <summary> Ovladani dialogu FormEdit *********************************************** </summary>
    /// obsahuje zakladni mechanismus pro FormEdit
    public class FormEditBase : FormBase
	{
		#region Member variables
		/// <summary>
		/// Chooses Insert or Update in SaveDialog; for new objects, the unchanged check is skipped.
		/// </summary>
		protected bool bIsNew = false;
		/// <summary>
		/// Valid only while a Show method runs; it is cleared in their finally blocks.
		/// </summary>
		protected IDataObjectBase objCurrent = null;

		/// <summary>
		/// Set by CloseThisForm so that OnClosing does not save or ask a second time.
		/// </summary>
		private bool bClosingInProgress = false;

		protected Object objInfo = null;

		/// <summary>
		/// Set by ManageOKAndNew; ShowNew returns it so the caller can open another blank dialog.
		/// </summary>
		protected bool bRepeatRequested = false;

		#endregion

		#region Constructors

		private System.ComponentModel.Container components = null;
		public FormEditBase()
		{
			InitializeComponent();

			// Lets OnKeyPress see Enter and Escape before the focused control does.
			KeyPreview = true;
		}

		#endregion

		#region Public methods

		public virtual bool ShowNew(Object objInfo)
		{
			try
			{
				bIsNew = true;
				this.objInfo = objInfo;
				bRepeatRequested = false;
				// The base CreateNew returns null, so subclasses must override it, or LoadData and
				// SaveDialog get null.
				objCurrent = CreateNew();
				LoadData(objCurrent);
				this.ShowDialog();
				// Returns the repeat flag, not the DialogResult.
				return bRepeatRequested;
			}
			finally
			{
				objCurrent = null;
			}
		}

		public virtual DialogResult ShowEdit(IDataObjectBase obj, Object objInfo)
		{
			try
			{
				bIsNew = false;
				this.objInfo = objInfo;
				bRepeatRequested = false;
				objCurrent = obj;
				LoadData(objCurrent);
				return ShowDialog();
			}
			finally
			{
				objCurrent = null;
			}
		}

		#endregion

		#region Overridable data access methods
		protected virtual IDataObjectBase CreateNew()
		{
			return null;
		}
		protected virtual void LoadData(IDataObjectBase obj)
		{
			Debug.Assert(false,"Implementuj LoadData() override");
		}
		protected virtual void SaveData(IDataObjectBase obj)
		{
			Debug.Assert(false,"Implementuj SaveData() override"); 
		}
		protected virtual void Insert(IDataObjectBase objData)
		{
			Debug.Assert(false,"Implementuj Insert() override");
		}
		protected virtual void Update(IDataObjectBase objData)
		{
			Debug.Assert(false,"Implementuj Update() override");
		}

		/// <summary>
		/// The base accepts everything. Overrides can throw to stop saving or cancelling, and the
		/// calling handler shows the error. bIsCanceling is true on the cancel path.
		/// </summary>
		protected virtual void CheckData(bool bIsCanceling)
		{
		}

		#endregion

		#region Overridable dialog handling methods

		protected virtual void ManageOKAndNew()
		{
			using (new CursorWait(this))
			{
				try
				{
					CheckData(false);
				
					if (SaveDialog())
					{
						CloseThisForm(DialogResult.OK);
						// This runs after Close, but before ShowDialog returns in ShowNew, which
						// then returns true.
						bRepeatRequested = true;
					}
				}
				catch (Exception ex)
				{
					ME.Ut.Message.Error(ex);
				}
			}
		}

		protected virtual void Save()
		{
			using (new CursorWait(this))
			{
				try
				{
					CheckData(false);
					// The dialog stays open; objCurrent becomes the saved clone, so later saves
					// compare against it.
					SaveDialog();
				}
				catch (Exception ex)
				{
					ME.Ut.Message.Error(ex);
				}
			}
		}

		protected virtual void ManageOKClick()
		{
			using (new CursorWait(this))
			{
				try
				{
					CheckData(false);
				
					if (SaveDialog())
						CloseThisForm(DialogResult.OK);
				}
				catch (ExceptionUserBreak)
				{
					// ExceptionUserBreak passes on to the caller instead of being shown as an
					// error.
					throw;
				}
				catch (Exception ex)
				{
					ME.Ut.Message.Error(ex);
				}
			}
		}

		protected virtual void ManageCancelClick()
		{
			using (new CursorWait(this))
			{
				try
				{
					CheckData(true);

					if (CancelDialog())
						CloseThisForm(DialogResult.Cancel);
				}
				catch (Exception ex)
				{
					ME.Ut.Message.Error(ex);
				}
			}
		}

		protected virtual bool SaveDialog()
		{
			// Controls are saved into a clone, so objCurrent stays as it was if SaveData, Insert
			// or Update throws.
			IDataObjectBase objData = objCurrent.Clone();
			SaveData(objData);

			// An edit with no changes writes nothing; a new object is always inserted.
			if (!bIsNew && objData.Equals(objCurrent))
				return true;

			if (bIsNew)
				Insert(objData);
			else
				Update(objData);
			
			objCurrent = objData;
			
			return true;
		}

		protected virtual bool CancelDialog()
		{
			// An ID of 0 counts as unsaved data, so the user must confirm that it will be lost.
			bool bCancelNew = (objCurrent.ID == 0);
			if (bCancelNew)
				return ME.Ut.Message.Question("Nová data nebudou uložena. Souhlasíte?");
			else
				return true;
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// Closes not started by CloseThisForm, such as the title-bar button, save when
			// DialogResult is OK and otherwise ask to cancel; a false answer cancels the close.
			if (!bClosingInProgress)
			{
				if (this.DialogResult == DialogResult.OK)
					e.Cancel = !SaveDialog();
				else
					e.Cancel = !CancelDialog();

			}

			// The flag is reset so the next close attempt goes through the checks again.
			bClosingInProgress = false;

			base.OnClosing (e);
		}

		#endregion

		protected void CloseThisForm(DialogResult res)
		{
			bClosingInProgress = true;
			this.DialogResult = res;
			Close();
		}

		protected virtual Color GetWarnColor(bool bIsWarning)
		{
			return bIsWarning ? Color.FromArgb(0xFF, 0xFF, 0xC0) : Color.White;
		}
		protected virtual Color GetDisabledColor()
		{
			return SystemColors.Control;
		}
		protected virtual void WarnIfEmpty(TextBox textBox)
		{
			if (textBox.Enabled)
				textBox.BackColor = GetWarnColor(textBox.Text.Trim() == "");
			else
				textBox.BackColor = GetDisabledColor();
		}

		protected virtual void WarnIfEmpty(ComboBox combo)
		{
			if (combo.Enabled)
				combo.BackColor = GetWarnColor(combo.SelectedItem == null);
			else
				combo.BackColor = GetDisabledColor();
		}

		protected virtual void WarnIfEmpty(NumericUpDown num)
		{
			try
			{
				// A value of zero counts as empty; exceptions are ignored, so the color simply
				// stays unchanged.
				num.BackColor = GetWarnColor(num.Value == 0);
			}
			catch (Exception)
			{}
		}

		/// <summary>
		/// Items are added through AddSoft and then FlushAdded, and the selection is set only
		/// afterwards, once the items exist.
		/// </summary>
		protected void SetCombo(ComboEx combo, IDataObjectBase[] arrObjects, IDataObjectBase objSelected)
		{
			combo.Init();
			foreach(IDataObjectBase obj in arrObjects)
				combo.AddSoft(obj.NazevDoComba, obj);

			combo.FlushAdded();
			combo.Value = objSelected;
		}

		protected void Set(ComboEx combo, object obj)
		{
			combo.Value = obj;
		}
		protected object Get(ComboEx combo)
		{
			return combo.Value;
		}
		protected void Set(TextBox textBox, string strData)
		{
			textBox.Text = ME.Ut.Text.NullIfEmpty(strData);
		}
		protected string GetTrim(TextBox textBox)
		{
			return ME.Ut.Text.NullIfEmpty(textBox.Text);
		}
		protected string GetNoTrim(TextBox textBox)
		{
			return textBox.Text;
		}

		protected void Set(NumericUpDown num, decimal decValue)
		{
			num.Value = decValue;
		}
		protected decimal Get(NumericUpDown num)
		{
			return num.Value;
		}
		protected decimal GetRound2(NumericUpDown num)
		{
			// Math.Round rounds to even at midpoints: 2.345 gives 2.34 and 2.355 gives 2.36.
			return Math.Round(num.Value, 2);
		}
		protected int GetInt(NumericUpDown num)
		{
			// Also rounds to even: 2.5 gives 2 and 3.5 gives 4.
			return (int)Math.Round(num.Value);
		}

		protected void Set(CheckBox checkBox, bool bValue)
		{
			checkBox.Checked = bValue;
		}
		protected bool Get(CheckBox checkBox)
		{
			return checkBox.Checked;
		}
		

		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(392, 266);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormEditBase";
			this.Text = "FormBase";
		}
		#endregion
		#endregion

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// KeyChar 13 matches Keys.Return and 27 matches Keys.Escape; every other key goes to
			// the base handler.
			switch((Keys)e.KeyChar)
			{
			case Keys.Return: 
				ManageOKClick();
				break;
			case Keys.Escape: 
				ManageCancelClick();
				break;
			default:
				base.OnKeyPress (e);
				break;
			};
		}
	};
}
