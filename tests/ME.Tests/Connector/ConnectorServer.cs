/*
 * Runs a local connector server for the tests and points the application settings at it. The
 * constructor creates an empty store directory for this instance and starts the server process
 * with that store and one account. It then saves the four connector settings before overwriting
 * them with the local port and account. Dispose writes the saved settings back, stops the process
 * and deletes the store, so each test that wraps its work in a using block starts from an empty
 * server.
 */
using System;
using System.Diagnostics;
using System.IO;
using ME.MarketServer.Interface;
using ME.Misc;

namespace ME.Tests.Connector
{
	/// <summary>
	/// The stand-in connector server with its account, and the settings pointed at it (restored
	/// on Dispose).
	/// </summary>
	public class ConnectorServer : IDisposable
	{
		public const string User = "ucet", Password = "heslo", FullName = "Pavel Vzorek";
		public int Port;
		/// <summary>
		/// A new GUID per instance keeps each store directory apart from every other one.
		/// </summary>
		public string Store = Path.Combine(Path.GetTempPath(), "store-" + Guid.NewGuid().ToString("N"));
		private Process process;
		private string strOldURL, strOldAdminURL, strOldUcet, strOldHeslo;

		public ConnectorServer()
		{
			Directory.CreateDirectory(Store);
			process = Stand.StartRemoteServers(out Port, "--store \"" + Store + "\" --user " + User
				+ " --password " + Password + " --fullname \"" + FullName + "\" --agent 7");
			// The old values are read before anything is overwritten, and Dispose writes them
			// back.
			strOldURL = Settings.Manager.GetRegistryKeyNoException("ConnectorURL");
			strOldAdminURL = Settings.Manager.GetRegistryKeyNoException("ConnectorAdminURL");
			strOldUcet = Settings.Manager.ServerUcet_NE;
			strOldHeslo = Settings.Manager.ServerHeslo_NE;
			// Port is filled by StartRemoteServers through its out parameter, so these URLs can
			// only be built after that call.
			Settings.Manager.ConnectorURL = "http://127.0.0.1:" + Port + "/connector/";
			Settings.Manager.ConnectorAdminURL = "http://127.0.0.1:" + Port + "/connector/admin.aspx";
			Settings.Manager.ServerUcet = User;
			Settings.Manager.ServerHeslo = Password;
		}

		public SecurityHolder Account
		{
			get { return new SecurityHolder(User, Password); }
		}

		public void Dispose()
		{
			Settings.Manager.ConnectorURL = strOldURL;
			Settings.Manager.ConnectorAdminURL = strOldAdminURL;
			Settings.Manager.ServerUcet = strOldUcet;
			Settings.Manager.ServerHeslo = strOldHeslo;
			process.Kill();
			process.Dispose();
			Directory.Delete(Store, true);
		}
	}

	/// <summary>What a caller of Connector hands in as its progress report.</summary>
	public class Progress : ProgressReport
	{
		/// <summary>
		/// Stays -1 until the connector reports progress; the tests read the last value and the
		/// last label.
		/// </summary>
		public int nProgress = -1;
		public string strLabel;
		public int RelProgress { set { nProgress = value; } }
		public bool CancelRequired { get { return false; } }
		public string Label { set { strLabel = value; } }
	}
}
