/*
 * Tests PostData, which loads one form from a page by its number and builds the request that
 * Session sends. StartSite serves the three-form page and records every other request as one line
 * of method, path with query, content type and body, so each test compares the exact form sent on
 * the wire. The tests cover a url-encoded POST, a multipart POST with a file, and a GET that puts
 * its fields in the query.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using ME.Http;
using Xunit;

namespace ME.Tests.Http
{
	public class PostDataTests
	{
		private const string strForms = "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"></head><body>"
			+ "<form action=\"send\" method=\"post\"><input type=\"text\" name=\"name\" value=\"\">"
			+ "<input type=\"checkbox\" name=\"news\" value=\"y\" checked><input type=\"checkbox\" name=\"terms\" value=\"ano\">"
			+ "<select name=\"c\"><option value=\"1\">1</option><option value=\"2\" selected>2</option></select><textarea name=\"t\">ahoj</textarea>"
			+ "<input type=\"submit\" name=\"ok\" value=\"Odeslat\"><input type=\"submit\" name=\"cancel\" value=\"Zrušit\"></form>"
			+ "<form action=\"upload\" method=\"post\" enctype=\"multipart/form-data\"><input type=\"text\" name=\"title\" value=\"\">"
			+ "<input type=\"file\" name=\"f\" value=\"a.txt\"><input type=\"submit\" name=\"ok\" value=\"Nahrat\"></form>"
			+ "<form action=\"find\" method=\"get\"><input type=\"text\" name=\"q\" value=\"\"><input type=\"submit\" name=\"go\" value=\"Hledat\"></form>"
			+ "</body></html>";

		/// <summary>
		/// Each multipart part starts with this string; the Content-Type header carries it without
		/// its first two dashes, and the body ends with it followed by "--".
		/// </summary>
		private const string strBnd = "--Boundary--25582325493365187563";

		/// <summary>Serves the forms page; records any other request as "METHOD path|Content-Type|body".</summary>
		private static TestSite StartSite(List<string> arrPosted)
		{
			return new TestSite(delegate(HttpListenerContext ctx)
			{
				HttpListenerRequest req = ctx.Request;
				if (req.Url.AbsolutePath == "/forms.html")
				{
					TestSite.Reply(ctx, 200, "text/html; charset=utf-8", strForms);
					return;
				}
				string strBody = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
				// Requests are served on pool threads, so the list is locked; the tests read it
				// only after PostGetResponseDoc has returned.
				lock (arrPosted) arrPosted.Add(req.HttpMethod + " " + req.Url.PathAndQuery + "|" + req.ContentType + "|" + strBody);
				TestSite.Reply(ctx, 200, "text/html; charset=utf-8", "<p>hotovo</p>");
			});
		}

		private static PostData LoadForm(Session session, TestSite site, int nFormNo)
		{
			PostData p = new PostData(session);
			// Form numbers count from 1: 1 is the url-encoded form, 2 the multipart one and 3 the
			// GET search.
			p.LoadURL(site.Root + "forms.html", nFormNo);
			return p;
		}

		[Fact]
		public void FormsAreFilledAndSubmitted()
		{
			List<string> arrPosted = new List<string>();
			using (TestSite site = StartSite(arrPosted))
			{
				Session session = new Session();
				PostData p = LoadForm(session, site, 1);
				p["name"] = "Jan Novák";
				p.PressButton("Odeslat");
				ME.Html.Doc doc = session.PostGetResponseDoc(p);
				Assert.Equal("hotovo", doc.GetAllElementsOfType("p")[0].InnerText);
				// Fields are posted sorted by name: c=2 from the selected option, news=y from the
				// checked box, ok from the pressed button and t from the textarea; the unchecked
				// terms box and the unpressed cancel button are left out.
				Assert.Equal("POST /send|application/x-www-form-urlencoded|c=2&name=Jan+Nov%c3%a1k&news=y&ok=Odeslat&t=ahoj", arrPosted[0]);

				p = LoadForm(session, site, 2);
				p["title"] = "Kůň";
				p.SetFileValue("f", "a.txt", "a.txt", Encoding.ASCII.GetBytes("hello"));
				session.PostGetResponseDoc(p);
				// Unlike the url-encoded body, multipart parts keep the form's field order. The
				// file part carries its filename and text/plain, and the UTF-8 text is sent
				// unescaped.
				Assert.Equal("POST /upload|multipart/form-data; boundary=Boundary--25582325493365187563|"
					+ strBnd + "\r\nContent-Disposition: form-data; name=\"title\"\r\n\r\nKůň\r\n"
					+ strBnd + "\r\nContent-Disposition: form-data; name=\"f\"; filename=\"a.txt\"\r\nContent-Type: text/plain\r\n\r\nhello\r\n"
					+ strBnd + "\r\nContent-Disposition: form-data; name=\"ok\"\r\n\r\nNahrat\r\n" + strBnd + "--\r\n", arrPosted[1]);

				p = LoadForm(session, site, 3);
				p["q"] = "kůň";
				session.PostGetResponseDoc(p);
				// A GET sends no body and no content type, so both recorded fields are empty. The
				// query is sorted and uses uppercase escapes (%C5%AF), unlike the lowercase ones
				// in the POST body.
				Assert.Equal("GET /find?go=Hledat&q=k%C5%AF%C5%88||", arrPosted[2]);
			}
		}

		[Fact]
		public void FileInputLeftUnsetPostsNoFile()
		{
			List<string> arrPosted = new List<string>();
			using (TestSite site = StartSite(arrPosted))
			{
				Session session = new Session();
				// A file input left untouched still sends a part, with an empty filename,
				// application/octet-stream and an empty body; ok is posted even though no button
				// was pressed.
				session.PostGetResponseDoc(LoadForm(session, site, 2));
				Assert.Equal("POST /upload|multipart/form-data; boundary=Boundary--25582325493365187563|"
					+ strBnd + "\r\nContent-Disposition: form-data; name=\"title\"\r\n\r\n\r\n"
					+ strBnd + "\r\nContent-Disposition: form-data; name=\"f\"; filename=\"\"\r\nContent-Type: application/octet-stream\r\n\r\n\r\n"
					+ strBnd + "\r\nContent-Disposition: form-data; name=\"ok\"\r\n\r\nNahrat\r\n" + strBnd + "--\r\n", arrPosted[0]);
			}
		}

		[Fact]
		public void CheckedBoxAndFirstButtonArePosted()
		{
			List<string> arrPosted = new List<string>();
			using (TestSite site = StartSite(arrPosted))
			{
				Session session = new Session();
				PostData p = LoadForm(session, site, 1);
				p["terms"] = "ano";
				// With no name given, the first submit button, Odeslat, is pressed. Setting terms
				// to its own value checks the box, so terms=ano now appears, last in name order.
				p.PressButton();
				session.PostGetResponseDoc(p);
				Assert.Equal("POST /send|application/x-www-form-urlencoded|c=2&name=&news=y&ok=Odeslat&t=ahoj&terms=ano", arrPosted[0]);
			}
		}
	}
}
