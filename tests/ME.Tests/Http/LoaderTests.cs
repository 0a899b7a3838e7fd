/*
 * Tests the Http loader against a local TestSite. Serve routes each request path to a fixed reply.
 * Each test opens a site on a free port, calls Loader with addresses under site.Root, and checks
 * the decoded text, code page and status. The certificate-policy and URL-builder tests need no
 * server.
 */
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using ME.Http;
using Xunit;

namespace ME.Tests.Http
{
	public class LoaderTests
	{
		// A page in windows-1250 that names no charset: it is found from the Czech letters.
		private static readonly byte[] arrPage1250 = Encoding.GetEncoding(1250).GetBytes(
			"<html><body><p>Žluťoučký kůň</p></body></html>");

		private static void Serve(HttpListenerContext ctx)
		{
			// Routing uses only AbsolutePath, so a query string does not change the reply; every
			// other path gets the 404 that the tests use as the missing page.
			switch (ctx.Request.Url.AbsolutePath)
			{
				case "/data.xml":
					TestSite.Reply(ctx, 200, "text/xml; charset=utf-8", "<r><i>Kůň</i></r>");
					break;
				case "/page.html":
					TestSite.Reply(ctx, 200, "text/html; charset=utf-8", "<html><body><p>Kůň</p></body></html>");
					break;
				case "/identity.html":
					// "identity" is an encoding, not a charset, and text/html here names no
					// charset, so the test expects code page 1250 to be found from the bytes
					// alone.
					ctx.Response.AddHeader("Content-Encoding", "identity");
					TestSite.Reply(ctx, 200, "text/html", arrPage1250);
					break;
				case "/upload":
					// The uploaded body is decoded as UTF-8 and echoed inside got, so the reply
					// shows whether the bytes that were sent arrived unchanged.
					string strBody = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
					TestSite.Reply(ctx, 200, "text/xml; charset=utf-8", "<got>" + strBody + "</got>");
					break;
				default:
					TestSite.Reply(ctx, 404, "text/plain", "not found");
					break;
			}
		}

		[Fact]
		public void LoaderDownloadsAndUploads()
		{
			using (TestSite site = new TestSite(Serve))
			{
				// The raw bytes come back exactly as served; they are decoded here as UTF-8
				// because Reply wrote them in UTF-8.
				Assert.Equal("<r><i>Kůň</i></r>", Encoding.UTF8.GetString(Loader.LoadByteData(site.Root + "data.xml")));
				XmlDocument xdoc = Loader.LoadXML(site.Root + "data.xml");
				Assert.Equal("Kůň", xdoc.SelectSingleNode("/r/i").InnerText);

				ME.Html.Doc doc = Loader.LoadHTMLDoc(site.Root + "page.html");
				Assert.Equal("Kůň", doc.GetAllElementsOfType("p")[0].InnerText);
				Assert.Equal(site.Root + "page.html", doc.URL);

				string strAbsoluteURI;
				int nCodePage;
				string strHTML = Loader.LoadHTMLData(site.Root + "page.html", out strAbsoluteURI, out nCodePage);
				Assert.Contains("<p>Kůň</p>", strHTML);
				// 65001 is the UTF-8 code page, taken from the charset in the Content-Type header.
				Assert.Equal(65001, nCodePage);

				// A 404 is not thrown; it is reported in the UrlContent through its status and an
				// exception, and LoadHTMLDoc gives null for the same address.
				UrlContent content = Loader.SyncDownload(site.Root + "missing", 10);
				Assert.Equal(HttpStatusCode.NotFound, content.StatusCode);
				Assert.NotNull(content.Exception);
				Assert.Null(Loader.LoadHTMLDoc(site.Root + "missing"));

				// The reply is read through Ut.File.ReadToBinary, whose read sat inside Debug.Assert
				// (zeros in a Release build).
				string strReply = Loader.Upload(site.Root + "upload", Encoding.UTF8.GetBytes("čau"), Method.POST, true);
				Assert.Equal("<got>čau</got>", strReply);
			}
		}

		[Fact]
		public void ContentEncodingHeaderIsNotTakenForCharset()
		{
			using (TestSite site = new TestSite(Serve))
			{
				ME.Html.Doc doc = Loader.LoadHTMLDoc(site.Root + "identity.html");
				Assert.Equal("Žluťoučký kůň", doc.GetAllElementsOfType("p")[0].InnerText);
				Assert.Equal(1250, doc.UsedCodePage);
			}
		}

		[Fact]
		public void CertificatePolicyAcceptsOnlyACertificateWithoutProblem()
		{
			MyAcceptCertificatePolicy policy = new MyAcceptCertificatePolicy();
			Assert.True(policy.CheckValidationResult(null, null, null, 0));
			Assert.False(policy.CheckValidationResult(null, null, null, unchecked((int)0x800B010F))); // other host name
			Assert.False(policy.CheckValidationResult(null, null, null, unchecked((int)0x800B0109))); // untrusted root
			Assert.False(policy.CheckValidationResult(null, null, null, unchecked((int)0x800B0101))); // expired
		}

		[Fact]
		public void UrlBuilderEncodesAndSortsParams()
		{
			UrlBuilder ub = new UrlBuilder("http://www.example.cz/hledat");
			ub["q"] = "a b&c";
			ub["a"] = "ž";
			// Params come out sorted by name (a before q), with a space as + and & as %26; ž is
			// UTF-8 %c5%be here, but after CodePage is set to 1250 it becomes the single byte %9e.
			Assert.Equal("http://www.example.cz/hledat?a=%c5%be&q=a+b%26c", ub.URL);
			ub.CodePage = 1250;
			Assert.Equal("a=%9e&q=a+b%26c", ub.URLParams);
			// The query is sorted (b=2&a=1 becomes a=1&b=2) and the #top fragment stays after it.
			Assert.Equal("http://www.example.cz/s?a=1&b=2#top", UrlBuilder.NormalizeURLParams("http://www.example.cz/s?b=2&a=1#top"));
		}
	}
}
