/*
 * Checks parsing, writing and editing of Doc trees: each test loads a small fragment through Load
 * and checks one behaviour of the element, style, link or entity code. Load sets the page URL
 * before parsing, so relative links in loaded and added HTML resolve into the page's dir folder.
 */
using System;
using System.Linq;
using ME.Html;
using Xunit;

namespace ME.Tests.Html
{
	/// <summary>Faults in parsing, writing and editing a document.</summary>
	public class DocFaultTests
	{
		static Doc Load(string strHTML)
		{
			Doc doc = new Doc();
			// URL is set before LoadFromString, so relative links resolve against it from the
			// start.
			doc.URL = "http://127.0.0.1/dir/page.htm";
			doc.LoadFromString(strHTML);
			return doc;
		}

		[Fact]
		public void XmlPathSkipsTextChildren()
		{
			Doc doc = Load("<?xml version=\"1.0\"?><Root>text<Item>1</Item><Item>2</Item></Root>");
			// The text node before the first Item is skipped, so only the two Item elements match.
			Assert.Equal(new[] { "1", "2" }, doc.XPathGetElements("Root/Item").Select(e => e.InnerText).ToArray());
		}

		[Fact]
		public void OneCharacterAttributeIsKept()
		{
			Element p = Load("<p x>t</p>").GetFirstElementOfType("p");
			Assert.True(p.HasAttribute("x"));
			// A valueless attribute is written back with its own name as its value.
			Assert.Equal("<p x=\"x\">t</p>", p.OuterHTML);
		}

		[Fact]
		public void TitleIsCreatedInHead()
		{
			Doc doc = Load("<html><head></head><body></body></html>");
			// Setting TITLE on a head without a title element creates one inside head.
			doc.TITLE = "Nový";
			Assert.Equal("Nový", doc.TITLE);
			Assert.Contains("<title>Nový</title>", doc.ElemHEAD.OuterHTML);
		}

		[Fact]
		public void MovedAtomsGetTheirNewParent()
		{
			Doc doc = Load("<p>a</p><div></div><span></span>");
			doc.FirstElement.Destroy();
			// Destroy removes the first element, and the rest keep their order.
			Assert.Equal(new[] { "div", "span" }, doc.AllElements.Select(e => e.TagName).ToArray());

			Element div = doc.GetFirstElementOfType("div");
			div.InnerHTML = "<b>x</b>";
			Element b = div.GetFirstElementOfType("b");
			Assert.True(b.HasParentOfType("div"));
			b.Destroy();
			// Destroying the only child leaves the div with empty inner HTML.
			Assert.True(div.IsInnerHTMLEmpty);

			Element span = doc.GetFirstElementOfType("span");
			span.AddHTML("<i>y</i>");
			// AddHTML makes the span itself the parent of the new element.
			Assert.Same(span, span.GetFirstElementOfType("i").Parent);
		}

		[Fact]
		public void AddedElementsBelongToThePage()
		{
			Doc doc = Load("<div></div><span></span>");
			doc.GetFirstElementOfType("div").InnerHTML = "<p><a href=\"a.htm\">a</a></p>";
			doc.GetFirstElementOfType("span").AddHTML("<b><img src=\"i.gif\"></b>");
			// Elements added after loading still resolve against the page URL and show up in
			// GetAllLinks.
			Assert.Equal("http://127.0.0.1/dir/a.htm", doc.GetFirstElementOfType("a").HREF_Absolute);
			string[] arrPages, arrNonPages, arrScripts;
			doc.GetAllLinks(out arrPages, out arrNonPages, out arrScripts);
			Assert.Equal(new[] { "http://127.0.0.1/dir/a.htm" }, arrPages);
			Assert.Equal(new[] { "http://127.0.0.1/dir/i.gif" }, arrNonPages);
		}

		[Fact]
		public void CloneChildrenHaveTheClonedParent()
		{
			Element div = Load("<div><p><i>x</i></p></div>").GetFirstElementOfType("div").Clone();
			// Parent links inside the clone lead up to the cloned div.
			Assert.True(div.GetFirstElementOfType("i").HasParentOfType("div"));
		}

		[Fact]
		public void StyleStringSetsTheStyleAttribute()
		{
			Element p = Load("<p style=\"margin: 0\">t</p>").GetFirstElementOfType("p");
			p.StyleString = "color: red";
			// StyleString replaces the whole style, so margin is gone, and the output ends each
			// declaration with a semicolon.
			Assert.Equal("<p style=\"color: red;\">t</p>", p.OuterHTML);
		}

		[Fact]
		public void ContainsAttributeWorksFirst()
		{
			Element p = Load("<p id=\"a\">t</p>").GetFirstElementOfType("p");
			Assert.True(p.ContainsAttribute("id"));
			// Attribute names match regardless of case.
			Assert.True(p.ContainsAttribute("ID"));
		}

		[Fact]
		public void LinksAreWrittenBackAsLoaded()
		{
			Element a = Load("<a href=\"p.php?q=a%26b+c\">x</a>").GetFirstElementOfType("a");
			Assert.Equal("p.php?q=a%26b+c", a.HREF);
			// The escaped query is neither decoded nor encoded again.
			Assert.Equal("<a href=\"p.php?q=a%26b+c\">x</a>", a.OuterHTML);
		}

		[Fact]
		public void TooLongNumericEntityStaysAsText()
		{
			// A numeric entity too large for a character stays as written.
			Assert.Equal("a &#99999999999; b", ME.Html.Parser.ReplaceEntities("a &#99999999999; b"));
		}

		[Fact]
		public void BoxShorthandNeedsAllSides()
		{
			Element p = Load("<p style=\"margin-top: 1px; padding: 1px 2px\">t</p>").GetFirstElementOfType("p");
			// With only margin-top present, the margin shorthand reads null, while a two-value
			// padding comes back as given.
			Assert.Null(p.Style["margin"]);
			Assert.Equal("1px 2px", p.Style["padding"]);
		}

		[Fact]
		public void BaseTargetKeepsEarlierBaseHref()
		{
			Doc doc = Load("<html><head><base href=\"http://127.0.0.1/base/\"><base target=\"_blank\"></head></html>");
			// A later base tag that carries only target does not reset the base href taken from
			// the first one.
			Assert.Equal("http://127.0.0.1/base/x.htm", doc.MakeURLAbsolute("x.htm"));
		}

		[Fact]
		public void AllHRefsGivesTheHRefs()
		{
			Doc doc = Load("<html><body><a href=\"a.htm\">a</a><a href=\"http://127.0.0.2/b.htm\">b</a></body></html>");
			Assert.Equal(new[] { "a.htm", "http://127.0.0.2/b.htm" }, doc.AllHRefs);
			Assert.Equal(new[] { "http://127.0.0.1/dir/a.htm", "http://127.0.0.2/b.htm" }, doc.AllHRefsAbsolute);
			// AllHRefs gives the values as written, AllHRefsAbsolute resolves them, and
			// AllInternalHRefs keeps only those on the page's host.
			Assert.Equal(new[] { "http://127.0.0.1/dir/a.htm" }, doc.AllInternalHRefs);
		}

		[Fact]
		public void StyleImagesCanBeCleared()
		{
			Element p = Load("<p style=\"background-image: url(a.gif); list-style-image: url(b.gif); color: red\">t</p>").GetFirstElementOfType("p");
			p.Style["background-image"] = null;
			// Clearing both image properties, one by indexer and one by property, removes them
			// from the style string and leaves color.
			p.Style.ListStyleImage = null;
			Assert.Equal("color: red;", p.StyleString);
		}
	}
}
