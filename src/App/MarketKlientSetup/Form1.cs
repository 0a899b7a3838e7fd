/*
 * Installs an application by downloading a zip archive and extracting it, with Main driving a
 * small status dialog instead of a message loop. Main picks the install folder, downloads the
 * archive into memory, waits until the old executable can be opened exclusively, extracts through
 * a temporary zip file and starts the executable. Cancel closes the form after confirmation, and
 * Main stops once it sees the form disposed.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using ME.Ut;
using ME.GZip;
using ME.GZip.Zip;

namespace ME.App.MarketKlientSetup
{
    public class Form1 : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button_Cancel;
		/// <summary>
		/// Lets Main replace the status text at each installation stage.
		/// </summary>
		public string Label {
			get { return label1.Text; }
			set { label1.Text = value; }
		}

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public Form1()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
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
			this.label1 = new System.Windows.Forms.Label();
			this.button_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(40, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(312, 29);
			this.label1.TabIndex = 0;
			this.label1.Text = "Instalace nové verze Market Klient 4.0";
			// 
			// button_Cancel
			// 
			this.button_Cancel.Location = new System.Drawing.Point(136, 104);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(75, 23);
			this.button_Cancel.TabIndex = 1;
			this.button_Cancel.Text = "Storno";
			this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(378, 152);
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "Form1";
			this.Text = "Instalátor aplikace Market Klient 4.0";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Windows Forms controls require a single-threaded apartment on the UI thread.
		/// </summary>
		[STAThread]
        static void Main(string[] arrArgs)
        {
			Form1 _form = new Form1();
			try {
				string _installPath;
				string _executablePath;
				string _applicationURL = @"http://klient.example/install/Klient40.zip";

				//extract and copy the files from URL to path
				try {
					// An argument is taken as the executable's full path, and the files are
					// extracted into that executable's folder.
					if(arrArgs.Length > 0) {
						_executablePath = arrArgs[0];
						_installPath = Path.GetDirectoryName(_executablePath);
					} else {
						_installPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
						_installPath = Ut.File.JoinPaths(_installPath, @"Market Express\Market Klient");
						Ut.File.CreateDirectoryIfNotExists(_installPath);
						_executablePath = Ut.File.JoinPaths(_installPath, @"MarketKlient.exe");
					}
					_form.Label = "Stahuji instalační soubory ...";
					_form.Show();
					// No Application.Run loop drives the form, so DoEvents is what repaints it and
					// lets a Cancel click be handled; without it the dialog stays blank.
					Application.DoEvents();
					byte[] _zipData = Http.Loader.LoadByteData(_applicationURL);
					_form.Label = "Instalování souborů ...";
					Application.DoEvents();
					//check if the application is running, if it is insist on the user to exit it.
					if(System.IO.File.Exists(_executablePath)) {
						// Retries until an exclusive open succeeds or the user cancels; a
						// confirmed Cancel disposes the form, which ends the loop, and the check
						// after it then returns.
						for(bool _exeLocked=true; _exeLocked && !_form.IsDisposed; ) {
							try {
								// FileShare.None fails while a running instance holds the
								// executable open.
								using(FileStream _fs = System.IO.File.Open(_executablePath, FileMode.OpenOrCreate,FileAccess.ReadWrite,FileShare.None)) {
									_fs.Close();
									_exeLocked = false;
								}
							} catch(Exception) {
								_form.Label = "Prosíme, ukončete všechny spuštěné instance programu Market Klient";
								Application.DoEvents();
							}
						}
					}
					//Storno potvrzené během stahování nebo čekání instalaci ukončí
					if(_form.IsDisposed)
						return;
					//copy files from memory to path
					_form.Label = "Kopírování souborů ...";
					// The downloaded bytes go to a temporary .zip because FastZip extracts from a
					// file path.
					using(TempFile _tempFile = TempFile.Create(TempFile.TempDir, ".zip")) {
						_tempFile.Write(_zipData);
						_tempFile.SoftClose();
						FastZip _fastZip = new FastZip();
						_fastZip.ExtractZip(_tempFile.FilePath, _installPath, "");
					}
					_form.Label = "Instalace programu Market Klient dopadla úspěšně";
					System.Diagnostics.Process.Start(_executablePath);
					_form.Hide();
				} catch(Exception _ex) {
					Ut.Message.Error(_ex);
				}
			} finally {
			}
		}

		/// <summary>
		/// Closing a form shown with Show disposes it, which the waiting loop and the check in Main
		/// detect.
		/// </summary>
		private void button_Cancel_Click(object sender, System.EventArgs e) {
			if(Ut.WinForm.Succeeded(Ut.Message.WarningYNC("Chcete opravdu zrušit instalaci nové verze programu Market Klient?"))) Close();
		}
	}
}
