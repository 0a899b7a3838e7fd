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
		[Fact]
		public void MainDownloadsExtractsAndStartsTheClient()
		{
			int nPort;
			string strInstall = Path.Combine(Path.GetTempPath(), "inst-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(strInstall);
			string strExe = Path.Combine(strInstall, "MarketKlient.exe");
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
			Assert.True(File.Exists(strExe));
			string strStarted = Path.Combine(strInstall, "started.txt");
			for (int i = 0; i < 100 && !File.Exists(strStarted); ++i)
				Thread.Sleep(100);
			Assert.Contains("started", File.ReadAllText(strStarted));
		}

		[Fact]
		public void CancelAsksAndClosesOnYes()
		{
			using (Form1 form = new Form1())
			{
				form.Show();
				Button button = (Button)form.Controls["button_Cancel"];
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
