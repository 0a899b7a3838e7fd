/*
 * Checks Webxx's two crawls, one over a live test site and one over a web stored on the connector
 * server, and the conversion of a server file list into tickets keyed by path. Each crawl hands
 * every tested page to a callback; the tests collect those pages and compare them after sorting.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using ME.Internet;
using ME.Ut;
using Xunit;
using Conn = ME.MarketServer.Connector;
using S = ME.Tests.Connector.ConnectorServer;

namespace ME.Tests.Connector
{
	public class WebxxTests
	{
		[Fact]
		public void LoadFromInternetAndTestVisitsEachInternalPageOnce()
		{
			using (TestSite site = new TestSite())
			{
				// The home page links to two site pages, a missing page, an outside host, a mail
				// address and an image; a.html and b.html link back, so revisits must be skipped.
				site.Pages["/"] = "<html><body><a href=\"a.html\">a</a> <a href=\"/b.html#x\">b</a> <a href=\"chybi.html\">x</a>"
					+ " <a href=\"http://jinde.example/\">ven</a> <a href=\"mailto:a@b.cz\">@</a> <img src=\"logo.png\"></body></html>";
				site.Pages["/a.html"] = "<html><body><a href=\"/\">home</a> <a href=\"b.html\">b</a></body></html>";
				site.Pages["/b.html"] = site.Pages["/a.html"];
				List<string> alTested = new List<string>();

				Webxx webxx = new Webxx();
				// The callback records each URL handed over for testing.
				webxx.LoadFromInternetAndTest(site.Root, false, 1, delegate(string strURL, string strHTML) { alTested.Add(strURL); });

				alTested.Sort();
				Assert.Equal(new[] { site.Root, site.Root + "a.html", site.Root + "b.html" }, alTested);
				List<string> alRequested = new List<string>(site.Requested);
				alRequested.Sort();
				// The missing page is requested but not tested, the fragment in /b.html#x causes
				// no second fetch, and neither the outside host, the mail address nor the image is
				// requested.
				Assert.Equal(new[] { "/", "/a.html", "/b.html", "/chybi.html" }, alRequested);
				Assert.Equal(2, webxx.PagesCount);
				// The image is counted without being downloaded.
				Assert.Equal(1, webxx.ImagesCount);
			}
		}

		[Fact]
		public void LoadFromServerAndTestGetsRightsAndTestsEachPageOfTheWeb()
		{
			using (S s = new S())
			{
				// the web's code is the host of its site, here the stand-in itself
				string strWeb = "127.0.0.1:" + s.Port;
				ME.MarketServer.Data.ServerLogin jana = new ME.MarketServer.Data.ServerLogin();
				jana.strUserName = "jana";
				jana.strPassword = "tajne";
				jana.strFullName = "Jana Nováková";
				Conn.CreateLogin(jana, S.User, S.Password);
				Conn.CreateWebInDB(strWeb, s.Account);
				// The new login gets rights to the web before it uploads, because the uploads
				// below use its own credentials.
				Conn.SetRightsForWeb(S.User, S.Password, strWeb, "Jana Nováková");
				ME.Misc.SecurityHolder secJana = new ME.Misc.SecurityHolder("jana", "tajne");
				Conn.SendFileToServer(secJana, strWeb, Encoding.UTF8.GetBytes(
					"<html><body><a href=\"http://www.toplist.cz/stat/123\">t</a></body></html>"), "index.html");
				Conn.SendFileToServer(secJana, strWeb, Encoding.UTF8.GetBytes("<html>podstránka</html>"), "sub\\page.html");
				Conn.SendFileToServer(secJana, strWeb, Encoding.UTF8.GetBytes("body{}"), "styl.css");
				Conn.SendFileToServer(secJana, strWeb, Encoding.UTF8.GetBytes("<html>ceník</html>"), "Cenik.html");
				SortedList arrTested = new SortedList();

				Webxx webxx = new Webxx();
				// Only HTML files are tested, so styl.css is left out.
				Assert.True(webxx.LoadFromServerAndTest(strWeb, false, delegate(string strURL, string strHTML) { arrTested[strURL] = strHTML; }));

				string strRoot = "http://" + strWeb + "/";
				// URL keys are lower case and backslashes become slashes, so Cenik.html is tested
				// as cenik.html and sub\page.html as sub/page.html.
				Assert.Equal(new[] { strRoot + "cenik.html", strRoot + "index.html", strRoot + "sub/page.html" }, new ArrayList(arrTested.Keys).ToArray());
				Assert.Equal("<html>podstránka</html>", arrTested[strRoot + "sub/page.html"]);
				// The number at the end of the statistics link in index.html is stored per page in
				// arrToplistID.
				Assert.Equal(123, webxx.arrToplistID[strRoot + "index.html"]);
			}
		}

		[Fact]
		public void GetFileTicketListKeysByPurifiedLowerCasePath()
		{
			XmlDocument xmlList = new XmlDocument();
			xmlList.LoadXml("<data><result>0</result><serverfiles>"
				+ "<file path=\"Sub\\Page.HTML\" size=\"12\" modified=\"12/14/2026 01:40:37 PM\" created=\"01/02/2025 08:00:00 AM\" attrib=\"33\" />"
				+ "<file path=\"index.html\" size=\"5\" modified=\"12/14/2026 01:40:37 PM\" created=\"12/14/2026 01:40:37 PM\" attrib=\"32\" />"
				+ "</serverfiles></data>");

			// Keys are purified paths, lower case with forward slashes, and the SortedList keeps
			// them in order.
			SortedList list = Webxx.GetFileTicketList(xmlList);

			Assert.Equal(new object[] { "index.html", "sub/page.html" }, new ArrayList(list.Keys).ToArray());
			FileTicket file = (FileTicket)list["sub/page.html"];
			Assert.Equal(12, file.Size);
			// Dates in the list are read month first, as the created attribute shows.
			Assert.Equal(new System.DateTime(2025, 1, 2, 8, 0, 0), file.Created);
			// attrib 33 is the sum of Archive (32) and ReadOnly (1).
			Assert.Equal(FileAttributes.Archive | FileAttributes.ReadOnly, file.Attributes);
		}
	}
}
