using System;
using System.Xml;
using ME.Ut;
using Xunit;

namespace ME.Tests.Ut
{
	public class SitemapTests
	{
		[Fact]
		public void SitemapListsPages()
		{
			Sitemap map = new Sitemap();
			map.AddFile("http://127.0.0.1/a.htm", new DateTime(2005, 2, 3), 70);
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(map.GenerateXML());
			Assert.Equal("http://127.0.0.1/a.htm2005-02-03daily0.7", doc.DocumentElement.InnerText);
		}

		[Fact]
		public void SitemapEscapesQueryInLoc()
		{
			Sitemap map = new Sitemap();
			map.AddFile("http://127.0.0.1/a.php?b=1&c=2", new DateTime(2005, 2, 3), 50);
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(map.GenerateXML());
			Assert.Equal("http://127.0.0.1/a.php?b=1&c=2", doc.GetElementsByTagName("loc")[0].InnerText);
		}
	}
}
