/*
 * Runs the web mirroring engine against local test sites and checks what it writes to a fresh
 * temporary folder. It checks which files appear and under which names, how links in saved pages
 * are rewritten, what the summary report counts, and that no Debug.Assert in the engine fails.
 * Each test builds its pages in a TestSite and calls LoadWeb with the site's host and port as the
 * domain. It then reads the results from a subfolder named after that domain. RemakeDir and
 * CreateHtmlOutput are called on the same Engine after LoadWeb, and the report lists the loaded
 * URLs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using ME.WebLoader;
using Xunit;

namespace ME.Tests.WebLoader
{
	public class EngineTests
	{
		/// <summary>
		/// Makes a unique, empty folder under the system temp path; the returned path ends in a
		/// separator.
		/// </summary>
		static string NewDir()
		{
			string strDir = Path.Combine(Path.GetTempPath(), "webload-" + Guid.NewGuid().ToString("N")) + "/";
			Directory.CreateDirectory(strDir);
			return strDir;
		}

		/// <summary>Collects the failed Debug.Assert checks of the engine (its file defines DEBUG).</summary>
		class FailListener : TraceListener
		{
			/// <summary>
			/// Message of each failed assertion, in order; the tests pass only when this list stays
			/// empty.
			/// </summary>
			public List<string> Fails = new List<string>();
			public override void Fail(string strMessage, string strDetail) { Fails.Add(strMessage); }
			public override void Write(string strMessage) { }
			public override void WriteLine(string strMessage) { }
		}

		/// <summary>
		/// Builds the sample site, with index.html at its centre. That page links a stylesheet, a
		/// script, a background image, a PHP page, a subfolder page with a fragment, a page on the
		/// external site and a root-absolute image. An inline script holds one image path only as a
		/// string. Together with everything these reach, that is twelve resources.
		/// </summary>
		static TestSite Site(TestSite external)
		{
			TestSite site = new TestSite();
			site.Pages["/index.html"] = "<html><head><title>Home</title><link rel=\"stylesheet\" href=\"style.css\">"
				+ "<script src=\"app.js\"></script></head><body background=\"img/bg.gif\">"
				+ "<a href=\"page2.html\">2</a> <a href=\"list.php\">list</a> <a href=\"sub/page3.html#frag\">3</a>"
				+ "<a href=\"" + external.Root + "ext.html\">ext</a><img src=\"/img/logo.gif\">"
				+ "<script>var s = 'img/s.gif';</script></body></html>";
			site.Pages["/page2.html"] = "<html><body><a href=\"index.html\">home</a> <a href=\"c%20d.htm\">cd</a></body></html>";
			site.Pages["/c%20d.htm"] = "<html><body>cd</body></html>";
			site.Pages["/sub/page3.html"] = "<html><body><a name=\"frag\"></a><a href=\"../page2.html\">2</a>"
				+ "<img src=\"/img/logo.gif\"></body></html>";
			site.Pages["/list.php"] = "<html><body>list</body></html>";
			site.Pages["/style.css"] = "body { background: url(img/c.gif); }";
			site.ContentTypes["/style.css"] = "text/css";
			site.Pages["/app.js"] = "var x = \"img/j.gif\";";
			site.ContentTypes["/app.js"] = "application/x-javascript";
			// Five small GIF bodies that only need to differ, so each holds its own name.
			foreach (string strImg in new string[] { "bg", "logo", "s", "c", "j" })
			{
				site.Pages["/img/" + strImg + ".gif"] = "GIF89a-" + strImg;
				site.ContentTypes["/img/" + strImg + ".gif"] = "image/gif";
			}
			return site;
		}

		[Fact]
		public void LoadWebMirrorsRemakesAndReports()
		{
			string strDir = NewDir();
			using (TestSite external = new TestSite())
			using (TestSite site = Site(external))
			{
				// The domain is host:port, which is also the name of the folder the site is saved
				// under.
				string strDomain = "127.0.0.1:" + site.Port;
				List<string> arrReported = new List<string>();
				Engine engine = new Engine();
				// The callback records each reported URL and returns true so the load goes on.
				engine.LoadWeb(strDomain, site.Root + "index.html", strDir, 1, true,
					delegate(ME.Http.UrlContent content, int nPercent) { arrReported.Add(content.URL); return true; });

				string strSite = Path.Combine(strDir, strDomain);
				// The names on disk show the renaming: c%20d.htm is saved as "c d.html" and
				// list.php as list.php.html. Images named only inside the CSS url(...) or inside
				// script strings must be fetched too.
				foreach (string strFile in new string[] { "index.html", "page2.html", "c d.html", "list.php.html", "sub/page3.html", "style.css",
					"app.js", "img/bg.gif", "img/logo.gif", "img/s.gif", "img/c.gif", "img/j.gif" })
					Assert.True(File.Exists(Path.Combine(strSite, strFile)), strFile);
				// The link to the external site is never followed, so that site gets no request.
				Assert.Empty(external.Requested);
				// A HashSet, so a URL reported twice counts once; the twelve are six pages, the
				// stylesheet, the script and five images.
				Assert.Equal(12, new HashSet<string>(arrReported).Count);
				Assert.True(File.Exists(Path.Combine(strDir, "NEW-ORIG.XUF")));

				FailListener listener = new FailListener();
				Debug.Listeners.Add(listener);
				try
				{
					// RemakeDir rewrites the saved pages. The finally block removes the listener
					// even if RemakeDir throws, so later tests are not affected by it.
					engine.RemakeDir(strSite, strDomain);
				}
				finally
				{
					Debug.Listeners.Remove(listener);
				}
				Assert.Empty(listener.Fails);
				string strPage3 = File.ReadAllText(Path.Combine(strSite, "sub/page3.html"));
				// The root-absolute /img/logo.gif in page3 is made relative to sub/, hence the
				// leading ../.
				Assert.Contains("href=\"../page2.html\"", strPage3);
				Assert.Contains("src=\"../img/logo.gif\"", strPage3);
				string strIndex = File.ReadAllText(Path.Combine(strSite, "index.html"));
				Assert.Contains("href=\"sub/page3.html#frag\"", strIndex);
				Assert.Contains("href=\"list.php.html\"", strIndex);
				Assert.Contains("href=\"c d.html\"", File.ReadAllText(Path.Combine(strSite, "page2.html")));

				string strReport = engine.CreateHtmlOutput();
				// The four HTML pages are index, page2, c%20d.htm and sub/page3.
				Assert.Contains("HTML stránky - 4", strReport);
				Assert.Contains("PHP stránky - 1", strReport);
				Assert.Contains("GIF obrázky - 5", strReport);
				Assert.Contains("JavaScript soubory - 1", strReport);
				Assert.Contains("OSTATNÍ CELKEM - 2", strReport);
				Assert.Contains(site.Root + "sub/page3.html", strReport);
			}
			Directory.Delete(strDir, true);
		}

		[Fact]
		public void LoadWebNamesFilesByTheirType()
		{
			string strDir = NewDir();
			using (TestSite site = new TestSite())
			{
				site.Pages["/index.html"] = "<html><head><link rel=\"icon\" href=\"favicon.ico\"></head>"
					+ "<body><a href=\"cenik.pdf\">ceník</a></body></html>";
				site.Pages["/favicon.ico"] = "ICO";
				site.ContentTypes["/favicon.ico"] = "image/x-icon";
				site.Pages["/cenik.pdf"] = "%PDF-1.4";
				// The content type carries a name parameter; the file must still be saved as plain
				// cenik.pdf.
				site.ContentTypes["/cenik.pdf"] = "application/pdf; name=\"cenik.pdf\"";
				FailListener listener = new FailListener();
				Debug.Listeners.Add(listener);
				try
				{
					new Engine().LoadWeb("127.0.0.1:" + site.Port, site.Root + "index.html", strDir, 1, true, null);
				}
				finally
				{
					Debug.Listeners.Remove(listener);
				}
				Assert.Empty(listener.Fails);
				string strSite = Path.Combine(strDir, "127.0.0.1:" + site.Port);
				// The .ico and .pdf files keep their own names and extensions rather than getting
				// an .html one.
				Assert.Equal("ICO", File.ReadAllText(Path.Combine(strSite, "favicon.ico")));
				Assert.Equal("%PDF-1.4", File.ReadAllText(Path.Combine(strSite, "cenik.pdf")));
			}
			Directory.Delete(strDir, true);
		}

		[Fact]
		public void UpperCaseFolderMetAgainAsIndexIsSavedAndAnalysed()
		{
			string strDir = NewDir();
			using (TestSite site = new TestSite())
			{
				// The page at /Dir/ links to /Dir/index.html, a second URL for the same folder.
				// The assertions expect that page to be fetched, analysed for its link to the
				// upper-case /Deep.html, and written as Dir/index.html.
				site.Pages["/index.html"] = "<html><body><a href=\"Dir/\">dir</a></body></html>";
				site.Pages["/Dir/"] = "<html><body><a href=\"index.html\">index</a></body></html>";
				site.Pages["/Dir/index.html"] = "<html><body><a href=\"/Deep.html\">deep</a></body></html>";
				site.Pages["/Deep.html"] = "<html><body>deep</body></html>";
				new Engine().LoadWeb("127.0.0.1:" + site.Port, site.Root + "index.html", strDir, 1, true, null);
				Assert.Contains("/Deep.html", site.Requested);
				Assert.Contains("Deep.html", File.ReadAllText(Path.Combine(strDir, "127.0.0.1:" + site.Port, "Dir/index.html")));
			}
			Directory.Delete(strDir, true);
		}
	}
}
