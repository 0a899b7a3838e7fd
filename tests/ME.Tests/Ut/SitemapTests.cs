/*
 * Builds the sitemap XML for one page. After parsing, the document's text must be the address with
 * its query, then the date, "daily" and the priority 70 written as 0.7; the parse succeeding shows
 * the & in the address was escaped.
 */
using System;
using System.Xml;
using ME.Ut;
using Xunit;

namespace ME.Tests.Ut
{
	public class SitemapTests
	{
		[Fact]
		public void SitemapListsPagesWithQueryEscapedInLoc()
		{
			Sitemap map = new Sitemap();
			map.AddFile("http://127.0.0.1/a.php?b=1&c=2", new DateTime(2005, 2, 3), 70);
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(map.GenerateXML());
			Assert.Equal("http://127.0.0.1/a.php?b=1&c=22005-02-03daily0.7", doc.DocumentElement.InnerText);
		}
	}
}
