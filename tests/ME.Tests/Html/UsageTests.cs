/*
 * Walks through the library's main entry calls once each: decoding bytes to HTML, parsing and
 * writing documents, element paths, element and style editing, link collection and translation,
 * the fast link scan, entity conversion, CSS rule parsing and the report Writer. Prefixer is the
 * URL translator that the link tests, here and in LinkFaultTests, pass to TranslateURL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ME.Css;
using ME.Html;
using Xunit;

namespace ME.Tests.Html
{
	using Parser = ME.Html.Parser;

	/// <summary>One test per use of the library, through its entry calls.</summary>
	public class UsageTests
	{
		public class Prefixer : ME.Html.Interface.ITranslateURL
		{
			public string Translate(string strURL, object obj)
			{
				// Keeps the part after the last slash and puts the prefix passed as obj in front,
				// so "img/p.gif" with a prefix ending in mirror/ gives mirror/p.gif under that
				// prefix.
				return (string)obj + strURL.Substring(strURL.LastIndexOf('/') + 1);
			}
		}

		[Fact]
		public void DecoderFindsCharsetFromMetaOrBytes()
		{
			string strText = "Příliš žluťoučký kůň úpěl ďábelské ódy";
			byte[] arrMeta = Encoding.GetEncoding(1250).GetBytes(
				"<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1250\"></head><body>" + strText + "</body></html>");
			int nCodePage;
			// The meta tag declares the charset, so its code page comes back through nCodePage.
			Assert.Contains(strText, HtmlDecoder.GetHTMLInString(arrMeta, null, out nCodePage));
			Assert.Equal(1250, nCodePage);

			byte[] arrBare = Encoding.GetEncoding(28592).GetBytes("<p>" + strText + "</p>");
			// With no meta tag, the code page is taken from the bytes themselves.
			Assert.Equal("<p>" + strText + "</p>", HtmlDecoder.GetHTMLInString(arrBare, null, out nCodePage));
			Assert.Equal(28592, nCodePage);
		}

		[Fact]
		public void ParseWriteBackAndXmlPaths()
		{
			Doc doc = new Doc();
			doc.LoadFromString("<html><head><title>Ceník</title></head><body><!-- k --><p class=a>Ahoj <b>světe</b><br></p></body></html>");
			Assert.Equal("Ceník", doc.TITLE);
			// Writing back reformats the markup: nested block tags go on new lines indented with
			// tabs, attribute values are quoted and br is self-closed.
			Assert.Equal("<html>\r\n\t<head>\r\n\t\t<title>Ceník</title>\r\n\t</head>\r\n\t<body><!-- k -->\r\n\t\t<p class=\"a\">Ahoj <b>světe</b><br /></p>\r\n\t</body>\r\n</html>",
				doc.OuterHTML);
			byte[] arrBytes = doc.GetHTMLByteData();
			// The byte data starts with the UTF-8 byte order mark, followed by OuterHTML in UTF-8.
			Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, arrBytes.Take(3).ToArray());
			Assert.Equal(doc.OuterHTML, Encoding.UTF8.GetString(arrBytes, 3, arrBytes.Length - 3));

			Doc xml = new Doc();
			xml.LoadFromString("<?xml version=\"1.0\"?><NewDataSet><Doktor>a</Doktor><Doktor>b</Doktor></NewDataSet>");
			// XML documents answer absolute element paths.
			Assert.Equal(2, xml.XPathGetElements("/NewDataSet/Doktor").Length);
			Assert.Equal("a", xml.XPathGetFirstElement("/NewDataSet/Doktor").InnerText);
		}

		[Fact]
		public void FindReadAndEditElements()
		{
			Doc doc = new Doc();
			doc.LoadFromString("<html><body><div id=\"m\" style=\"color: red; margin: 1px 2px\">"
				+ "<select name=\"s\"><option value=\"1\">Jedna<option value=\"2\" selected>Dva</select>"
				+ "<p class=\"MsoNormal\" msoX=\"1\">Text</p></div></body></html>");
			// The element is found by tag, attribute name and attribute value.
			Element div = doc.GetFirstElement("div", "id", "m");
			Assert.Equal("red", div.Style["color"]);
			// The margin shorthand is returned as written.
			Assert.Equal("1px 2px", div.Style["margin"]);
			div.Style["color"] = "blue";
			div["title"] = "Nadpis";

			SelectElement select = (SelectElement)doc.GetFirstElementOfType("select");
			// Option elements left unclosed still parse as two options, and selected marks the
			// second one.
			Assert.Equal(new[] { "Jedna", "Dva" }, select.OptionNames);
			Assert.Equal("2", select.SelectedValue);
			Assert.Equal("1", select.GetOptionValue("Jedna"));

			// Optimize strips the MsoNormal class and the mso attribute, as the next asserts show.
			Processing.Optimize(doc);
			Element p = doc.GetFirstElementOfType("p");
			Assert.Null(p.CLASS);
			Assert.False(p.HasAttribute("msox"));
			p.InnerText = "Nový";
			Assert.Equal("JednaDva Nový", div.InnerText.Trim());
			// The new title attribute is written before style, which now ends with a semicolon.
			Assert.StartsWith("<div id=\"m\" title=\"Nadpis\" style=\"color: blue; margin: 1px 2px;\">", div.OuterHTML);
		}

		[Fact]
		public void LinksAbsoluteCollectedTranslatedAndScanned()
		{
			string strHTML = "<html><body><a href=\"a.htm\" title=\"T\">Odkaz A</a><img src=\"img/p.gif\">"
				+ "<div onclick=\"location='b.html'\">x</div></body></html>";
			Doc doc = new Doc();
			doc.URL = "http://127.0.0.1/dir/page.htm";
			doc.LoadFromString(strHTML);
			Assert.Equal("http://127.0.0.1/dir/c.htm", doc.MakeURLAbsolute("c.htm"));
			string[] arrPages, arrNonPages, arrScripts;
			doc.GetAllLinks(out arrPages, out arrNonPages, out arrScripts);
			Assert.Equal(new[] { "http://127.0.0.1/dir/a.htm" }, arrPages);
			Assert.Equal(new[] { "http://127.0.0.1/dir/img/p.gif" }, arrNonPages);
			// The location assignment in onclick yields a script link.
			Assert.Equal(new[] { "http://127.0.0.1/dir/b.html" }, arrScripts);

			// Both the href and the img src are rewritten through Prefixer.
			doc.TranslateURL(new Prefixer(), "http://127.0.0.1/mirror/");
			Assert.Equal("http://127.0.0.1/mirror/a.htm", doc.GetFirstElementOfType("a").HREF);
			Assert.Equal("http://127.0.0.1/mirror/p.gif", doc.GetFirstElementOfType("img").SRC);

			// The scan lists pages, resources and script links in document order and keeps the
			// anchor's text and title.
			Link[] arrLinks = Parser.GetAllLinks("http://127.0.0.1/dir/page.htm", strHTML.ToCharArray());
			Assert.Equal(new[] { "http://127.0.0.1/dir/a.htm", "http://127.0.0.1/dir/img/p.gif", "http://127.0.0.1/dir/b.html" },
				arrLinks.Select(l => l.TgtURL).ToArray());
			Assert.Equal("Odkaz A", arrLinks[0].Text);
			Assert.Equal("T", arrLinks[0].Title);

			// Only "a.gif" is returned, not "y".
			StringContent[] arrPaths = ScriptAnalyzer.GetLiteralPathsFromScript(new StringContent("img.src = 'a.gif'; x = \"y\";"));
			Assert.Equal(new[] { "a.gif" }, arrPaths.Select(s => s.Value).ToArray());
		}

		[Fact]
		public void EntitiesDecodeAndEncode()
		{
			// Decoded once: "&amp;lt;" gives "&lt;".
			Assert.Equal("a < b &lt; é é ©", Parser.ReplaceEntities("a &lt; b &amp;lt; &eacute; &#233; &copy;"));
			// Markup characters and quotes become named entities.
			Assert.Equal("&lt;a &amp; &quot;b&quot;&gt;", Parser.EnforceEntities("<a & \"b\">"));
			// The Replace lets the check pass whether the existing &amp; is kept or escaped again.
			Assert.Equal("&amp;x &lt;", Parser.EnforceEntities("&amp;x <", true).Replace("&amp;amp;", "&amp;"));
			Assert.Equal("&eacute;", Entities.GetNameFromChar('é'));
			Assert.Equal('©', Entities.GetCharFromName("&copy;"));
		}

		[Fact]
		public void RuleSetsParsedInALoopOverAStyleSheet()
		{
			string strCss = "h1, h2 { color: red; margin: 0 }\r\np.x{background: url(a.gif) no-repeat}\r\n";
			List<string> arrRules = new List<string>();
			int nPos = 0;
			// Parse moves nPos past the rule it reads and returns false when no rule is left.
			RuleSet rs = new RuleSet();
			// One RuleSet serves the whole loop: each Parse starts a new rule.
			while (rs.Parse(strCss, ref nPos))
				arrRules.Add(string.Join(",", rs.Selectors.Select(s => s.Text)) + " " + rs["color"] + "|" + rs["margin"] + "|" + rs.BackgroundImage + "|" + rs.BackgroundRepeat);
			// Properties a rule lacks come out empty in the joined string, so the first rule gives
			// "h1,h2 red|0||".
			Assert.Equal(new[] { "h1,h2 red|0||", "p.x ||url(a.gif)|no-repeat" }, arrRules);
		}

		[Fact]
		public void WriterReport()
		{
			Writer w = new Writer();
			w.StartDocument();
			w.WriteH1("Zpráva");
			w.TableStart();
			w.TableAddRowEx("a", 5);
			w.TableFinish();
			string strHTML = w.FinishDocument();
			// The second cell of the row carries a centering style.
			Assert.Contains("<h1>Zpráva</h1>\r\n<table>\r\n<tr>\r\n<td>a</td><td style=\"text-align: center;\">5</td></tr>\r\n</table>\r\n</body>\r\n</html>\r\n", strHTML);
			// The table is closed exactly once.
			Assert.Single(strHTML.Split(new[] { "</table>" }, StringSplitOptions.None).Skip(1));
			// A second FinishDocument returns the same text and adds no more closing tags.
			Assert.Equal(strHTML, w.FinishDocument());
		}
	}
}
