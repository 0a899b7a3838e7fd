/*
 * Exercises the connector calls end to end against a local connector server that is started fresh
 * for each test. The tests cover web files, designs, logins and rights, web records, domains with
 * their DNS entries, result codes, refused logins and downloads through the loader. Every test
 * works with the account the server was started with, so calls that need rights to a web come
 * after SetRightsForWeb.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using ME.Http;
using ME.MarketServer.Data;
using ME.Misc;
using ME.Ut;
using Xunit;
using Conn = ME.MarketServer.Connector;
using S = ME.Tests.Connector.ConnectorServer;

namespace ME.Tests.Connector
{
	public class ConnectorTests
	{
		/// <summary>
		/// Builds a second login; its agent number "12" is what LoginsAndRights later looks up and
		/// passes to SetAccessToWeb.
		/// </summary>
		private static ServerLogin Jana()
		{
			ServerLogin login = new ServerLogin();
			login.strUserName = "jana";
			login.strPassword = "tajne";
			login.strFullName = "Jana Nováková";
			login.strEmail = "jana@example.cz";
			login.strAgentNo = "12";
			return login;
		}

		[Fact]
		public void WebFilesListDownloadUploadDelete()
		{
			using (S s = new S())
			{
				Conn.CreateWebInDB("web1.cz", s.Account);
				// Rights to the web are granted before any upload, an order that every test here
				// keeps.
				Conn.SetRightsForWeb(S.User, S.Password, "web1.cz", S.FullName);
				Conn.SendFileToServer(s.Account, "web1.cz", Encoding.UTF8.GetBytes("<a>žluť</a>"), "data\\a.xml");
				byte[] arrPage = Encoding.UTF8.GetBytes("<html>ahoj</html>");
				FileTicket ticket = new FileTicket();
				ticket.InitFromMemory("index.html", arrPage);
				Progress progress = new Progress();
				Conn.SendFileToServer(s.Account, "web1.cz", ticket, progress, 0, 100);
				// The upload reports a label naming the file through the Progress object.
				Assert.Equal("Posílám soubor \"index.html\"", progress.strLabel);

				Assert.Equal(new[] { "web1.cz" }, Conn.GetWebList(s.Account));
				XmlDocument xmlList = Conn.GetWebFileListXML(s.Account, "web1.cz");
				// Both uploads, the XML file and index.html, appear in the server's file list.
				Assert.Equal(2, xmlList.SelectNodes("/data/serverfiles/file").Count);
				Assert.Equal("žluť", Conn.DownloadXml(s.Account, "web1.cz", "data\\a.xml").DocumentElement.InnerText);
				string strLocal = Path.Combine(s.Store, "index.html");
				Conn.DownloadAndStoreWebFile(s.Account, "web1.cz", "index.html", strLocal, progress);
				Assert.Equal(arrPage, System.IO.File.ReadAllBytes(strLocal));
				// After the download, the stored bytes equal the uploaded ones and progress has
				// reached 100.
				Assert.Equal(100, progress.nProgress);

				Conn.DeleteFile(s.Account, "web1.cz", "index.html");
				// A deleted file makes DownloadXml return null rather than throw.
				Assert.Null(Conn.DownloadXml(s.Account, "web1.cz", "index.html"));
			}
		}

		[Fact]
		public void Designs()
		{
			using (S s = new S())
			{
				// Design files are written straight into the server's store under designs, with no
				// connector call.
				Directory.CreateDirectory(Path.Combine(s.Store, "designs", "modry", "css"));
				System.IO.File.WriteAllText(Path.Combine(s.Store, "designs", "modry", "css", "styl.css"), "body{color:blue}");

				Assert.Equal("modry", Conn.GetDesignListXML(s.Account).SelectSingleNode("//design/@designcode").Value);
				// Paths in the design file list use backslashes and are relative to the design
				// folder.
				Assert.Equal("css\\styl.css", Conn.GetDesignFileListXML(s.Account, "modry").SelectSingleNode("//file/@path").Value);
				string strLocal = Path.Combine(s.Store, "styl.css");
				Conn.DownloadAndStoreDesignFile(s.Account, "modry", "css\\styl.css", strLocal, new Progress());
				Assert.Equal("body{color:blue}", System.IO.File.ReadAllText(strLocal));
			}
		}

		[Fact]
		public void LoginsAndRights()
		{
			using (S s = new S())
			{
				Assert.True(Conn.CreateLogin(Jana(), S.User, S.Password));
				// The login list holds the server's own account first, then the new login.
				Assert.Equal(new[] { S.FullName, "Jana Nováková" },
					Array.ConvertAll(Conn.GetAllLogins(S.User, S.Password), l => l.strFullName));
				int nID = Conn.GetLoginIDFromFullName("Jana Nováková");
				// Lookups by full name and by agent number resolve to the same login ID.
				Assert.Equal(nID, Conn.GetLoginIDFromAgentNo("12"));
				Assert.True(Conn.CheckLoginExists("12", S.User, S.Password));
				Assert.True(Conn.CheckLoginExistsInternal(nID.ToString(), S.User, S.Password));

				Conn.CreateWebInDB("web2.cz", s.Account);
				// 12 is the agent number of the login created above; after this call only that
				// login lists the web, and the server's account sees it again only once
				// SetRightsForWeb grants it.
				Conn.SetAccessToWeb("web2.cz", 12);
				Assert.Equal(new[] { "web2.cz" }, Conn.GetWebList(new SecurityHolder("jana", "tajne")));
				Assert.Empty(Conn.GetWebList(s.Account));
				Assert.True(Conn.SetRightsForWeb(S.User, S.Password, "web2.cz", S.FullName));
				Assert.Equal(new[] { "web2.cz" }, Conn.GetWebList(s.Account));
			}
		}

		[Fact]
		public void WebDatabaseAndDisk()
		{
			using (S s = new S())
			{
				Conn.CreateWebInDB("web3.cz", s.Account);
				Conn.CreateWebOnDisk("web3.cz", s.Account);

				Assert.True(Conn.CheckWebInDB("web3.cz", s.Account));
				Assert.False(Conn.CheckWebInDB("jiny.cz", s.Account));
				WebDBInfo web = Conn.GetWebInDB("web3.cz", s.Account);
				Assert.Equal(S.FullName, web.Owner);
				Assert.Equal(web.WebID, Conn.GetWebIDFromWebCode("web3.cz"));
				Assert.Single(Conn.GetAllWebDB(S.User, S.Password));
				Assert.True(Conn.CheckWebOnDisk("web3.cz", s.Account));
				// A web just created on disk holds no files, so its size is 0.
				Assert.Equal(0, Conn.GetWebOnDisk("web3.cz", s.Account).Size);
				Assert.False(Conn.CheckWebOnDisk("jiny.cz", s.Account));
			}
		}

		[Fact]
		public void DomainsAndDnsCreation()
		{
			using (S s = new S())
			{
				// CreateDomain alone does what the three separate calls do for the second domain,
				// as the loop checks the DB record and both DNS servers for each domain.
				Conn.CreateDomain("priklad.cz", S.User, S.Password);
				Conn.CreateDomainInDB("druhy.cz", s.Account);
				Conn.CreateDomainOnPrimaryDNS("druhy.cz", s.Account);
				Conn.CreateDomainOnSecondaryDNS("druhy.cz", s.Account);

				foreach (string strDomain in new[] { "priklad.cz", "druhy.cz" })
				{
					Assert.Equal(strDomain, Conn.GetDomainDB(strDomain, s.Account).Code);
					Assert.True(Conn.CheckDomainOnPrimaryDNS(strDomain, s.Account));
					Assert.True(Conn.CheckDomainOnSecondaryDNS(strDomain, s.Account));
				}
				Assert.False(Conn.CheckDomainInDB("treti.cz", s.Account));
				Assert.False(Conn.CheckDomainOnPrimaryDNS("treti.cz", s.Account));
				// Creating an existing domain throws a plain Exception whose message contains "už
				// existuje".
				Exception ex = Assert.Throws<Exception>(() => Conn.CreateDomain("priklad.cz", S.User, S.Password));
				Assert.Contains("už existuje", ex.Message);
			}
		}

		[Fact]
		public void ReplyAnalysis()
		{
			using (S s = new S())
			{
				Conn.CreateWebInDB("web4.cz", s.Account);
				// A duplicate web throws ExceptionMessage instead, with the same wording.
				ExceptionMessage ex = Assert.Throws<ExceptionMessage>(() => Conn.CreateWebInDB("web4.cz", s.Account));
				Assert.Contains("už existuje", ex.Message);

				Conn.SetRightsForWeb(S.User, S.Password, "web4.cz", S.FullName);
				Conn.SendFileToServer(s.Account, "web4.cz", new byte[] { 1, 2 }, "a.bin");
				string strMessage;
				// AnalyzeResult turns the reply into a code: 0 when the first delete succeeds,
				// then 6 with the message "Soubor nenalezen" when the same file is deleted again.
				Assert.Equal(0, Conn.AnalyzeResult(Conn.DeleteFile(s.Account, "web4.cz", "a.bin"), out strMessage));
				Assert.Equal(6, Conn.AnalyzeResult(Conn.DeleteFile(s.Account, "web4.cz", "a.bin"), out strMessage));
				Assert.Equal("Soubor nenalezen", strMessage);
			}
		}

		[Fact]
		public void RefusedLogin()
		{
			using (S s = new S())
			{
				SecurityHolder bad = new SecurityHolder(S.User, "spatne");
				// With a wrong password, downloads and login creation throw ExceptionMessage,
				// while GetAllLogins returns an empty list instead of throwing.
				Assert.Throws<ExceptionMessage>(() => Conn.DownloadXml(bad, "web1.cz", "a.xml"));
				Assert.Throws<ExceptionMessage>(() => Conn.CreateLogin(Jana(), S.User, "spatne"));
				Assert.Empty(Conn.GetAllLogins(S.User, "spatne"));
			}
		}

		[Fact]
		public void LoaderUseProxyGoesThroughTheConnectorUtility()
		{
			using (S s = new S())
			using (TestSite site = new TestSite())
			{
				site.Pages["/p.html"] = "<html>přes proxy</html>";
				UrlContent content = Loader.SyncDownload(site.Root + "p.html", null, null, false, false, 30, true);
				// The page must arrive byte for byte, and the test site must record exactly one
				// request, for /p.html.
				Assert.True(content.IsOK);
				Assert.Equal("<html>přes proxy</html>", Encoding.UTF8.GetString(content.GetByteData()));
				Assert.Equal(new[] { "/p.html" }, site.Requested);
			}
		}
	}
}
