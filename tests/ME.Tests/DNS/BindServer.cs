using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace ME.Tests.DNS
{
	/// <summary>
	/// BIND 9 (Debian's bind9) on 127.0.0.1:53 with the zone me.test of this folder, run from a
	/// temporary copy of named.conf and me.test.zone; stopped on Dispose.
	/// </summary>
	public class BindServer : IDisposable
	{
		private Process process;
		private string strDir;

		public BindServer()
		{
			strDir = Path.Combine(Path.GetTempPath(), "me-dns-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(strDir);
			string strSource = Path.Combine(Stand.RepoDir, "tests", "ME.Tests", "DNS");
			foreach (string strFile in new string[] { "named.conf", "me.test.zone" })
				File.Copy(Path.Combine(strSource, strFile), Path.Combine(strDir, strFile));

			StringBuilder sbLog = new StringBuilder();
			ManualResetEvent done = new ManualResetEvent(false);
			bool bRunning = false;
			ProcessStartInfo psi = new ProcessStartInfo("/usr/sbin/named", "-g -c named.conf");
			psi.WorkingDirectory = strDir;
			psi.UseShellExecute = false;
			psi.RedirectStandardError = true;
			process = Process.Start(psi);
			process.ErrorDataReceived += delegate(object sender, DataReceivedEventArgs e)
			{
				// Ends at " running" or when named quits (e.g. port 53 already taken)
				if (e.Data == null) { done.Set(); return; }
				lock (sbLog) sbLog.AppendLine(e.Data);
				if (e.Data.EndsWith(" running")) { bRunning = true; done.Set(); }
			};
			process.BeginErrorReadLine();
			done.WaitOne(15000);
			if (!bRunning)
			{
				process.WaitForExit(2000);
				Dispose();
				throw new Exception("named did not start:\n" + sbLog);
			}
		}

		public void Dispose()
		{
			if (!process.HasExited)
			{
				process.Kill();
				process.WaitForExit(5000);
			}
			Directory.Delete(strDir, true);
		}
	}
}
