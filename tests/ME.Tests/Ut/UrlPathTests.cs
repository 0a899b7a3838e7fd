using UtFile = ME.Ut.File;
using ME.Ut;
using Xunit;

namespace ME.Tests.Ut
{
	public class UrlPathTests
	{
		[Fact]
		public void UrlAndPathStrings()
		{
			string strURL = "http://www.example.cz/dir/page.php?b=2&a=1%262";
			Assert.Equal("www.example.cz", UtFile.GetDomain(strURL));
			// An escaped '&' stays inside the value.
			Assert.Equal("1&2", UtFile.GetURLParameter(strURL, "a"));
			// and written back escaped when the URL is rebuilt
			Assert.Equal("http://www.example.cz/dir/page.php?a=1%262&b=2", UtFile.NormalizeURLParams(strURL));
			Assert.Equal("http://www.example.cz/dir/page.php?a=1%262", UtFile.RemoveURLParam(strURL, "b"));
			Assert.Equal(".php", UtFile.GetExtension("dir/page.php?x=1.2"));
			Assert.Equal("http://www.example.cz/dir/x/b.htm", UtFile.CompleteURL("x/../x/b.htm", "http://www.example.cz/dir/", ProtocolType.HTTP));
			Assert.Equal("http://www.example.cz/img/a.gif", UtFile.CompleteURL("/img/a.gif", "http://www.example.cz/dir/", ProtocolType.HTTP));
			Assert.Equal("../d/e.htm", UtFile.GetRelativePathFromTo("a/b/c.htm", "a/d/e.htm"));
			// A folder given with its closing slash, as a cookie's path often is.
			Assert.True(UtFile.IsPathInDir("/shop/cart.php", "/shop/"));
			Assert.True(UtFile.IsDomainInURL("example.cz", "http://shop.example.cz/a"));
		}

		[Fact]
		public void PathWithoutDomainResolvesParentFolder()
		{
			Assert.Equal("", UtFile.GetDomain("/dir/a.htm"));
			Assert.Equal("/a/c", UtFile.ResolveRelativePaths("/a/b/../c"));
		}
	}
}
