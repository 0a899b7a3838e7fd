/*
 * Runs the installer form's private static Main through reflection, with the target exe path as
 * its only argument. Meanwhile a process from Stand.StartRemoteServers is reached as a proxy on
 * 127.0.0.1. The proxy settings are global, so RunMain saves and restores them and kills the
 * server process in finally, even when Main throws. The tests check that the exe is written and
 * started, that a confirmed cancel leaves an old exe in place, and how the cancel button answers
 * the question dialog.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ME.App.MarketKlientSetup;
using Xunit;

namespace ME.Tests
{
	public class InstallerTests
	{
		/// <summary>Runs the installer's Main for the given exe against the stand-in, reached as a proxy.</summary>
		private static void RunMain(string strExe)
		{
			int nPort;
			using (System.Diagnostics.Process server = Stand.StartRemoteServers(out nPort,
				"--client \"" + Path.Combine(Stand.OutDir, "MarketKlient.exe") + "\""))
			{
				bool bProxyUse = Settings.Manager.ProxyUse;
				string strProxyURI = Settings.Manager.ProxyURI;
				try
				{
					Settings.Manager.ProxyUse = true;
					Settings.Manager.ProxyURI = "127.0.0.1";
					Settings.Manager.ProxyPort = nPort;
					// Main is static and non-public, so it is found through BindingFlags and
					// invoked with a null target; Invoke blocks until Main returns, so the checks
					// after RunMain see the finished install.
					typeof(Form1).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic)
						.Invoke(null, new object[] { new string[] { strExe } });
				}
				finally
				{
					Settings.Manager.ProxyUse = bProxyUse;
					Settings.Manager.ProxyURI = strProxyURI;
					server.Kill();
				}
			}
		}

		[Fact]
		public void MainDownloadsExtractsAndStartsTheClient()
		{
			// Each test uses its own new temp folder, so runs do not see each other's files.
			string strInstall = Path.Combine(Path.GetTempPath(), "inst-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(strInstall);
			string strExe = Path.Combine(strInstall, "MarketKlient.exe");
			RunMain(strExe);
			Assert.True(File.Exists(strExe));
			string strStarted = Path.Combine(strInstall, "started.txt");
			// The client runs as its own process, so its marker file may appear later; the loop
			// waits up to 100 × 100 ms, which is 10 s.
			for (int i = 0; i < 100 && !File.Exists(strStarted); ++i)
				Thread.Sleep(100);
			Assert.Contains("started", File.ReadAllText(strStarted));
		}

		[Fact]
		public void StornoWhileTheClientRunsStopsTheInstall()
		{
			string strInstall = Path.Combine(Path.GetTempPath(), "inst-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(strInstall);
			string strExe = Path.Combine(strInstall, "MarketKlient.exe");
			File.WriteAllText(strExe, "old");
			// The running client holds its exe; it ends after a while.
			FileStream fsClient = File.Open(strExe, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
			using (new System.Threading.Timer(delegate { fsClient.Close(); }, null, 6000, Timeout.Infinite))
			{
				// Storno, confirmed, while the installer waits for the client to end
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
				timer.Interval = 200;
				timer.Tick += delegate
				{
					foreach (Form form in Application.OpenForms)
					{
						if (!(form is Form1) || !((Form1)form).Label.StartsWith("Prosíme")) continue;
						timer.Stop();
						// The answer is set before the click so that the confirmation dialog the
						// click opens is answered Yes.
						Stand.AnswerNextDialog(DialogResult.Yes);
						((Button)form.Controls["button_Cancel"]).PerformClick();
						return;
					}
				};
				timer.Start();
				RunMain(strExe);
				timer.Dispose();
				fsClient.Close();
			}
			// The unchanged content and the missing started.txt show that after the cancel nothing
			// was replaced or launched.
			Assert.Equal("old", File.ReadAllText(strExe));
			Assert.False(File.Exists(Path.Combine(strInstall, "started.txt")));
		}

		[Fact]
		public void CancelAsksAndClosesOnYes()
		{
			using (Form1 form = new Form1())
			{
				form.Show();
				Button button = (Button)form.Controls["button_Cancel"];
				// A No answer keeps the form shown; only the Yes that follows closes it.
				Stand.AnswerNextDialog(DialogResult.No);
				button.PerformClick();
				Assert.True(form.Visible);
				Stand.AnswerNextDialog(DialogResult.Yes);
				button.PerformClick();
				Assert.False(form.Visible);
			}
		}
	}
}
