/*
 * Checks the fast link scan in Parser.GetAllLinks and Doc's page links. Scan runs the scanner with
 * a page URL and returns its ParserData, and Targets reduces a link array to its target URLs for
 * comparison.
 */
using System;
using System.Linq;
using ME.Html;
using Xunit;

namespace ME.Tests.Html
{
	using Parser = ME.Html.Parser;

	/// <summary>Faults in the fast link scan and in Doc's links.</summary>
	public class LinkFaultTests
	{
		static ParserData Scan(string strURL, string strHTML)
		{
			ParserData parserData;
			// The out ParserData collects the pages, non-pages, title and base URL found in a
			// single pass.
			Parser.GetAllLinks(strURL, strHTML.ToCharArray(), out parserData);
			return parserData;
		}

		static string[] Targets(Link[] arrLinks)
		{
			return arrLinks.Select(l => l.TgtURL).ToArray();
		}

		[Fact]
		public void ScanResolvesBaseAndEntities()
		{
			ParserData data = Scan("http://127.0.0.1/a/b.htm",
				"<base href=\"http://127.0.0.1/dir/sub/\"><a href=\"p.php?a=1&amp;b=2\">p</a>");
			// The base href replaces the page's folder, and &amp; in the href is decoded.
			Assert.Equal(new[] { "http://127.0.0.1/dir/sub/p.php?a=1&b=2" }, Targets(data.ArrPages));
		}

		[Fact]
		public void ScanWithoutPageURL()
		{
			Assert.Null(new ParserData().BaseURL);
			// A fresh ParserData has no base URL, and scanning with a null page URL still returns
			// absolute links.
			Assert.Equal(new[] { "http://127.0.0.1/x.htm" },
				Targets(Parser.GetAllLinks(null, "<a href=\"http://127.0.0.1/x.htm\">x</a>".ToCharArray())));
		}

		[Fact]
		public void ScanCollectsTitleAndLinkTexts()
		{
			ParserData data = Scan("http://127.0.0.1/", "<title>Titulek  </title><a href=1.html>one<a href=2.html>two</a><a href=3.html>three");
			// Trailing spaces are trimmed from the title.
			Assert.Equal("Titulek", data.PageTitle.Value);
			// An anchor left open ends its text where the next anchor starts or at the end of the
			// input.
			Assert.Equal(new[] { "one", "two", "three" }, data.ArrPages.Select(l => l.Text).ToArray());
		}

		[Fact]
		public void ScanFilesEachResourceOnceAsNonPage()
		{
			ParserData data = Scan("http://127.0.0.1/",
				"<script src=\"s.js\"></script><div style=\"background: url(a.gif); color: red; list-style-image: url('b.gif')\">x</div>");
			Assert.Empty(data.ArrPages);
			// The script source and both url() references in the style attribute are non-pages,
			// listed once each in document order.
			Assert.Equal(new[] { "http://127.0.0.1/s.js", "http://127.0.0.1/a.gif", "http://127.0.0.1/b.gif" }, Targets(data.ArrNonPages));
		}

		[Fact]
		public void DocFindsLowerCaseRefreshURL()
		{
			Doc doc = new Doc();
			doc.URL = "http://127.0.0.1/dir/page.htm";
			doc.LoadFromString("<html><head><meta http-equiv=\"refresh\" content=\"0; url=next.htm\"></head><body></body></html>");
			// The refresh target is found when url= is written in lower case.
			Assert.Equal(new[] { "http://127.0.0.1/dir/next.htm" }, Targets(doc.GetAllPageLinks()));
		}

		[Fact]
		public void DocLinksSkipScriptMailAndFragmentAndKeepAbsoluteBackground()
		{
			Doc doc = new Doc();
			doc.URL = "http://127.0.0.1/dir/page.htm";
			doc.LoadFromString("<html><body background=\"http://127.0.0.2/bg.gif\"><a href=\"javascript:go()\">j</a>"
				+ "<a href=\"mailto:a@b.cz\">m</a><a href=\"#top\">t</a><a href=\"x.htm\">x</a></body></html>");
			// javascript:, mailto: and fragment-only hrefs are skipped, while the body background
			// on another host is kept as an absolute link.
			Assert.Equal(new[] { "http://127.0.0.2/bg.gif", "http://127.0.0.1/dir/x.htm" }, Targets(doc.GetAllPageLinks()));

			doc.TranslateURL(new UsageTests.Prefixer(), "http://127.0.0.1/m/");
			// TranslateURL rewrites only x.htm and leaves the skipped kinds as written.
			Assert.Equal(new[] { "javascript:go()", "mailto:a@b.cz", "#top", "http://127.0.0.1/m/x.htm" },
				doc.GetAllElementsOfType("a").Select(e => e.HREF).ToArray());
		}
	}
}
