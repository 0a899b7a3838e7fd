/*
 * Runs an HttpListener on a free local port. A background loop takes each request and serves it on
 * a thread-pool thread. Serve records the path, then either calls the handler or looks the path up
 * in Pages and ContentTypes, and the response is always closed afterwards. Dispose closes the
 * listener, which ends the loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;

namespace ME.Tests
{
	/// <summary>
	/// A small web site for tests on 127.0.0.1: serves the pages put into Pages (path with query
	/// -> content), or hands each request to the given handler; records every requested path.
	/// </summary>
	public class TestSite : IDisposable
	{
		public delegate void Handler(HttpListenerContext ctx);

		private HttpListener listener = new HttpListener();
		private Handler handler;
		/// <summary>
		/// Set once in the constructor from Stand.FreePort; Root is built from it.
		/// </summary>
		public int Port;
		public Dictionary<string, string> Pages = new Dictionary<string, string>();
		public Dictionary<string, string> ContentTypes = new Dictionary<string, string>();
		public List<string> Requested = new List<string>();

		public TestSite() : this(null)
		{
		}

		public TestSite(Handler handler)
		{
			this.handler = handler;
			Port = Stand.FreePort();
			// The prefix must be added before Start, and Root ends with '/' as HttpListener
			// prefixes require.
			listener.Prefixes.Add(Root);
			listener.Start();
			Thread thread = new Thread(Loop);
			// A background thread does not keep the test process alive if Dispose is never called.
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>"http://127.0.0.1:port/"</summary>
		public string Root
		{
			get { return "http://127.0.0.1:" + Port + "/"; }
		}

		private void Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				// GetContext throws once the listener is closed, and that ends the loop.
				try { ctx = listener.GetContext(); }
				catch (Exception) { return; }
				// Each request gets its own pool thread, so a slow handler does not hold up the
				// others; this is why Requested and the lists kept by tests are locked.
				ThreadPool.QueueUserWorkItem(delegate { Serve(ctx); });
			}
		}

		private void Serve(HttpListenerContext ctx)
		{
			try
			{
				// Keys of Pages include the query, so "/p?x=1" and "/p" are different pages.
				string strPath = ctx.Request.Url.PathAndQuery;
				lock (Requested) Requested.Add(strPath);
				if (handler != null)
					handler(ctx);
				else if (Pages.ContainsKey(strPath))
				{
					string strType;
					// A page with no entry in ContentTypes is served as UTF-8 HTML.
					if (!ContentTypes.TryGetValue(strPath, out strType)) strType = "text/html; charset=utf-8";
					Reply(ctx, 200, strType, Pages[strPath]);
				}
				else
					Reply(ctx, 404, "text/plain", "not found");
			}
			catch (Exception)
			{
			}
			finally
			{
				// Closing in finally sends the reply even when the handler threw, so the client is
				// not left waiting; an error while closing is ignored.
				try { ctx.Response.Close(); } catch (Exception) { }
			}
		}

		public static void Reply(HttpListenerContext ctx, int nStatus, string strContentType, string strBody)
		{
			Reply(ctx, nStatus, strContentType, Encoding.UTF8.GetBytes(strBody));
		}

		public static void Reply(HttpListenerContext ctx, int nStatus, string strContentType, byte[] arrBody)
		{
			ctx.Response.StatusCode = nStatus;
			ctx.Response.ContentType = strContentType;
			// The length is set before writing, so the reply goes out with a Content-Length header
			// and is not chunked.
			ctx.Response.ContentLength64 = arrBody.Length;
			ctx.Response.OutputStream.Write(arrBody, 0, arrBody.Length);
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
