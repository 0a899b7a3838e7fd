using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ME.Tests
{
	/// <summary>
	/// Test helpers: the repository's folders, a free loopback port, the stand-in server and
	/// closing a modal message box from the UI thread.
	/// </summary>
	public static class Stand
	{
		public static string RepoDir
		{
			get
			{
				string strDir = AppDomain.CurrentDomain.BaseDirectory;
				while (!Directory.Exists(Path.Combine(strDir, "stubs")))
					strDir = Path.GetDirectoryName(strDir.TrimEnd('/'));
				return strDir;
			}
		}

		public static string OutDir
		{
			get { return AppDomain.CurrentDomain.BaseDirectory; }
		}

		public static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int nPort = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return nPort;
		}

		/// <summary>Starts stubs/remote_servers.py on a free port and waits until it listens.</summary>
		public static Process StartRemoteServers(out int nPort, string strArgs)
		{
			nPort = FreePort();
			ProcessStartInfo psi = new ProcessStartInfo("python3",
				"\"" + Path.Combine(RepoDir, "stubs", "remote_servers.py") + "\" --port " + nPort + " " + strArgs);
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			Process p = Process.Start(psi);
			p.StandardOutput.ReadLine();
			return p;
		}

		/// <summary>
		/// Answers the next modal dialog (a message box) with the given result, from a timer on
		/// the UI thread, as a user would; actSeen, if given, first sees the dialog.
		/// </summary>
		public static void AnswerNextDialog(DialogResult result, Action<Form> actSeen = null)
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 200;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (!form.Modal) continue;
					timer.Stop();
					if (actSeen != null) actSeen(form);
					form.DialogResult = result;
					return;
				}
			};
			timer.Start();
		}
	}
}
