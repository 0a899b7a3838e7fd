/*
 * Tests Session against one handler. /login sets two cookies; /dir/login and /go redirect;
 * /headers echoes the content type, Cookie header and body; every other path echoes its path,
 * Cookie and Referer inside a p element. Calls through one Session share its cookies and referer,
 * so the order of calls in each test matters.
 */
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using ME.Http;
using Xunit;

namespace ME.Tests.Http
{
	public class SessionTests
	{
		private static void Serve(HttpListenerContext ctx)
		{
			HttpListenerRequest req = ctx.Request;
			// The body is read before routing so that any path can echo it; a GET gives an empty
			// string.
			string strBody = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
			switch (req.Url.AbsolutePath)
			{
				case "/login":
					ctx.Response.AppendHeader("Set-Cookie", "sid=42; path=/");
					ctx.Response.AppendHeader("Set-Cookie", "lang=cs; expires=Wed, 01 Jan 2031 00:00:00 GMT; path=/");
					TestSite.Reply(ctx, 200, "text/plain", "ok:" + strBody);
					break;
				case "/dir/login":
					// A login that sets its cookie on a redirect to a relative address.
					ctx.Response.AddHeader("Set-Cookie", "sid=7; path=/");
					// "next" is relative, so it resolves against /dir/ to /dir/next on the same
					// port.
					ctx.Response.AddHeader("Location", "next");
					TestSite.Reply(ctx, 302, "text/plain", "");
					break;
				case "/go":
					ctx.Response.AddHeader("Location", "/echo");
					TestSite.Reply(ctx, 302, "text/plain", "");
					break;
				case "/headers":
					TestSite.Reply(ctx, 200, "text/plain", req.ContentType + "|" + req.Headers["Cookie"] + "|" + strBody);
					break;
				default:
					TestSite.Reply(ctx, 200, "text/html", "<p>" + req.Url.AbsolutePath + "|" + req.Headers["Cookie"] + "|" + req.Headers["Referer"] + "</p>");
					break;
			}
		}

		[Fact]
		public void SessionKeepsCookiesRefererAndFollowsRedirects()
		{
			using (TestSite site = new TestSite(Serve))
			{
				Session session = new Session();
				// The first request has no cookie and no referer yet, so both echoed fields are
				// empty.
				Assert.Equal("<p>/form||</p>", session.GetResponseString(site.Root + "form"));
				Assert.Equal("ok:user=jan&pwd=x", session.PostUrlEncodedGetResponseString(site.Root + "login", "user=jan&pwd=x"));

				ME.Html.Doc doc = session.GetResponseDoc(site.Root + "go");
				// After the redirect from /go to /echo, both cookies from /login are sent in the
				// session's own "name=value;" form, and the referer is the login address, the last
				// page requested before /go.
				Assert.Equal("/echo|sid=42;lang=cs;|" + site.Root + "login", doc.GetAllElementsOfType("p")[0].InnerText);
				Assert.Equal(site.Root + "echo", session.AbsolureURI);
			}
		}

		[Fact]
		public void RedirectByHandKeepsPortAndDirectory()
		{
			using (TestSite site = new TestSite(Serve))
			{
				// Even with false, the test expects the relative redirect to be followed, keeping
				// the port of site.Root and the /dir/ directory, with the cookie set on the 302
				// sent along.
				Session session = new Session(false);
				string strReply = session.PostUrlEncodedGetResponseString(site.Root + "dir/login", "user=jan");
				Assert.Equal("<p>/dir/next|sid=7;|" + site.Root + "dir/login</p>", strReply);
				Assert.Equal(site.Root + "dir/next", session.AbsolureURI);
			}
		}

		[Fact]
		public void ExtraHeadersAreSentAsGiven()
		{
			using (TestSite site = new TestSite(Serve))
			{
				SortedList arrHeaders = new SortedList();
				arrHeaders["Content-Type"] = "text/xml; charset=utf-8";
				arrHeaders["Cookie"] = "a=1; b=2";
				Session session = new Session();
				HttpWebResponse response = session.PostUrlEncodedGetResponse(site.Root + "headers", Encoding.UTF8.GetBytes("<x/>"), arrHeaders);
				// Headers passed in are sent as given: this Content-Type replaces the url-encoded
				// default, and the Cookie string arrives byte for byte.
				Assert.Equal("text/xml; charset=utf-8|a=1; b=2|<x/>", Session.ReadResponseStringEx(response.GetResponseStream()));
			}
		}
	}
}
