namespace ME.Settings
{
	public class Dialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox textBox_PathDatabase;
		private System.Windows.Forms.TextBox textBox_PathWebLoad;
		private System.Windows.Forms.TextBox textBox_PathExport;
		private System.Windows.Forms.TextBox textBox_PathFileCache;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox textBox_ServerJmeno;
		private System.Windows.Forms.TextBox textBox_ServerHeslo;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.TextBox textBox_IgnumHeslo;
		private System.Windows.Forms.TextBox textBox_IgnumJmeno;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Button button_Cancel;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

		public Dialog()
		{
			InitializeComponent();
		}


        static public void RunSettings()
        {
            try 
            {
                using (Dialog		dialog = new Dialog())
                {
					dialog.LoadData();
                    dialog.ShowDialog();
                }
            }
			catch (System.Exception ex) { ME.Ut.Message.Error(ex); }
        }

		private void LoadData()
		{
			textBox_PathDatabase.Text =		Settings.Manager.PathDatabase_NE;
			textBox_PathExport.Text =		Settings.Manager.PathExport_NE;
			textBox_PathFileCache.Text =	Settings.Manager.PathInternetCacheRaw_NE;
			textBox_PathWebLoad.Text =		Settings.Manager.PathWebLoadRaw_NE;

			textBox_IgnumJmeno.Text =		Settings.Manager.DomenaCZUcetRaw_NE;
			textBox_IgnumHeslo.Text =		Settings.Manager.DomenaCZHesloRaw_NE;

			textBox_ServerJmeno.Text =		Settings.Manager.ServerUcet_NE;
			textBox_ServerHeslo.Text =		Settings.Manager.ServerHeslo_NE;
		}


		private void SaveData()
		{
			string		strDatabase, strExport, strWebLoad;
			strDatabase = CheckSeparator(textBox_PathDatabase.Text.Trim());
			strExport   = CheckSeparator(textBox_PathExport.Text.Trim());
			strWebLoad  = CheckSeparator(textBox_PathWebLoad.Text.Trim());

			CheckDirectory(strDatabase);
			CheckDirectory(strExport);
			CheckDirectory(strWebLoad);
			Settings.Manager.PathDatabase =	strDatabase;
			Settings.Manager.PathExport =	strExport;
			Settings.Manager.PathWebLoad =	strWebLoad;

			Settings.Manager.DomenaCZUcet =	textBox_IgnumJmeno.Text.Trim();
			Settings.Manager.DomenaCZHeslo =textBox_IgnumHeslo.Text.Trim();

			Settings.Manager.ServerUcet =	textBox_ServerJmeno.Text.Trim();
			Settings.Manager.ServerHeslo =	textBox_ServerHeslo.Text.Trim();
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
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
            this.textBox_PathDatabase = new System.Windows.Forms.TextBox();
            this.textBox_PathWebLoad = new System.Windows.Forms.TextBox();
            this.textBox_PathExport = new System.Windows.Forms.TextBox();
            this.textBox_PathFileCache = new System.Windows.Forms.TextBox();
            this.textBox_ServerJmeno = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.textBox_ServerHeslo = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.textBox_IgnumHeslo = new System.Windows.Forms.TextBox();
            this.textBox_IgnumJmeno = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.button_OK = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBox_PathDatabase
            // 
            this.textBox_PathDatabase.Location = new System.Drawing.Point(104, 32);
            this.textBox_PathDatabase.Name = "textBox_PathDatabase";
            this.textBox_PathDatabase.Size = new System.Drawing.Size(384, 20);
            this.textBox_PathDatabase.TabIndex = 0;
            this.textBox_PathDatabase.Text = "";
            // 
            // textBox_PathWebLoad
            // 
            this.textBox_PathWebLoad.Location = new System.Drawing.Point(104, 72);
            this.textBox_PathWebLoad.Name = "textBox_PathWebLoad";
            this.textBox_PathWebLoad.Size = new System.Drawing.Size(384, 20);
            this.textBox_PathWebLoad.TabIndex = 1;
            this.textBox_PathWebLoad.Text = "";
            // 
            // textBox_PathExport
            // 
            this.textBox_PathExport.Location = new System.Drawing.Point(104, 112);
            this.textBox_PathExport.Name = "textBox_PathExport";
            this.textBox_PathExport.Size = new System.Drawing.Size(384, 20);
            this.textBox_PathExport.TabIndex = 2;
            this.textBox_PathExport.Text = "";
            // 
            // textBox_PathFileCache
            // 
            this.textBox_PathFileCache.Enabled = false;
            this.textBox_PathFileCache.Location = new System.Drawing.Point(104, 152);
            this.textBox_PathFileCache.Name = "textBox_PathFileCache";
            this.textBox_PathFileCache.Size = new System.Drawing.Size(384, 20);
            this.textBox_PathFileCache.TabIndex = 3;
            this.textBox_PathFileCache.Text = "";
            // 
            // textBox_ServerJmeno
            // 
            this.textBox_ServerJmeno.Location = new System.Drawing.Point(56, 32);
            this.textBox_ServerJmeno.Name = "textBox_ServerJmeno";
            this.textBox_ServerJmeno.Size = new System.Drawing.Size(168, 20);
            this.textBox_ServerJmeno.TabIndex = 4;
            this.textBox_ServerJmeno.Text = "";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.textBox_PathWebLoad);
            this.groupBox1.Controls.Add(this.textBox_PathExport);
            this.groupBox1.Controls.Add(this.textBox_PathDatabase);
            this.groupBox1.Controls.Add(this.textBox_PathFileCache);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Location = new System.Drawing.Point(24, 24);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(520, 200);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Umístění databází a souborů";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(24, 72);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(80, 16);
            this.label2.TabIndex = 5;
            this.label2.Text = "Stažené weby:";
            // 
            // label3
            // 
            this.label3.Enabled = false;
            this.label3.Location = new System.Drawing.Point(24, 152);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(72, 16);
            this.label3.TabIndex = 6;
            this.label3.Text = "File cache:";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(24, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 16);
            this.label1.TabIndex = 4;
            this.label1.Text = "Databáze:";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(24, 112);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(64, 16);
            this.label4.TabIndex = 7;
            this.label4.Text = "Export:";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.textBox_ServerHeslo);
            this.groupBox2.Controls.Add(this.textBox_ServerJmeno);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Location = new System.Drawing.Point(24, 248);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(248, 104);
            this.groupBox2.TabIndex = 6;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Přístup na Market server (connector)";
            // 
            // textBox_ServerHeslo
            // 
            this.textBox_ServerHeslo.Location = new System.Drawing.Point(56, 64);
            this.textBox_ServerHeslo.Name = "textBox_ServerHeslo";
            this.textBox_ServerHeslo.PasswordChar = '*';
            this.textBox_ServerHeslo.Size = new System.Drawing.Size(168, 20);
            this.textBox_ServerHeslo.TabIndex = 5;
            this.textBox_ServerHeslo.Text = "";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(16, 32);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(48, 16);
            this.label5.TabIndex = 6;
            this.label5.Text = "Jméno:";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(16, 64);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(40, 16);
            this.label6.TabIndex = 7;
            this.label6.Text = "Heslo:";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.textBox_IgnumHeslo);
            this.groupBox3.Controls.Add(this.textBox_IgnumJmeno);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Controls.Add(this.label8);
            this.groupBox3.Location = new System.Drawing.Point(296, 248);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(248, 104);
            this.groupBox3.TabIndex = 7;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Přístup na www.domena.cz";
            // 
            // textBox_IgnumHeslo
            // 
            this.textBox_IgnumHeslo.Location = new System.Drawing.Point(56, 64);
            this.textBox_IgnumHeslo.Name = "textBox_IgnumHeslo";
            this.textBox_IgnumHeslo.PasswordChar = '*';
            this.textBox_IgnumHeslo.Size = new System.Drawing.Size(168, 20);
            this.textBox_IgnumHeslo.TabIndex = 5;
            this.textBox_IgnumHeslo.Text = "";
            // 
            // textBox_IgnumJmeno
            // 
            this.textBox_IgnumJmeno.Location = new System.Drawing.Point(56, 32);
            this.textBox_IgnumJmeno.Name = "textBox_IgnumJmeno";
            this.textBox_IgnumJmeno.Size = new System.Drawing.Size(168, 20);
            this.textBox_IgnumJmeno.TabIndex = 4;
            this.textBox_IgnumJmeno.Text = "";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(16, 32);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(48, 16);
            this.label7.TabIndex = 6;
            this.label7.Text = "Jméno:";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(16, 64);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(40, 16);
            this.label8.TabIndex = 7;
            this.label8.Text = "Heslo:";
            // 
            // button_OK
            // 
            this.button_OK.Location = new System.Drawing.Point(368, 376);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(72, 23);
            this.button_OK.TabIndex = 8;
            this.button_OK.Text = "OK";
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // button_Cancel
            // 
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(472, 376);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(72, 23);
            this.button_Cancel.TabIndex = 9;
            this.button_Cancel.Text = "Storno";
            // 
            // Dialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(568, 413);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Dialog";
            this.Text = "Všeobecné nastavení";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

		private string CheckSeparator(string strDir)
		{
			if (Ut.Text.IsEmpty(strDir)) return strDir;

			char		chLast = strDir[strDir.Length-1];
			if (chLast != '\\' && chLast != '/') strDir += System.IO.Path.DirectorySeparatorChar;

			return strDir;
		}


		private void CheckDirectory(string strDir)
		{
			if (strDir == null || strDir.Length == 0) return;

			if (strDir.EndsWith("\\") ||
				strDir.EndsWith("/")) strDir = strDir.Substring(0, strDir.Length-1);

			if (!System.IO.Directory.Exists(strDir)) throw new System.Exception("Složka \"" + strDir + "\" neexistuje");
		}

		private void button_OK_Click(object sender, System.EventArgs e)
		{
			try 
			{
				SaveData();
				Close();
			}
			catch (System.Exception ex) { Ut.Message.Error(ex); }
		}

    }
}
