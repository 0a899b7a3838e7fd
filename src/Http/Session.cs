/*
 * Wraps HttpWebRequest so that several GET and POST calls share state: a cookie collection, a
 * Referer taken from the last response, user headers and a running byte counter. Every request
 * goes through SetHeaders, then GetResponse or PostStreamGetResponse. Each response then passes
 * through ZpracujCookie, which stores Set-Cookie, updates the Referer and, when auto-redirect is
 * off, follows a 302 itself. The final URI is then saved in strAbsolureURI. The public wrappers
 * return the raw response, its stream, a string, bytes or an ME.Html.Doc. The Read methods count
 * loaded data, optionally copy it to WriteResponseStringPath and close the stream.
 */
using System;
using System.Net;
using System.Collections;
using System.Diagnostics;
using System.IO;
using ME.Ut;
using System.Web;
using ME.Html;

namespace ME.Http {

	public class Session : IDisposable {
		private string strAbsolureURI = null;
		private CookieCollection cookies = new CookieCollection();

		private string strWriteResponseStringPath = null; // pokud neni NULL, uklada se vse ze streamu na tento path
		public string WriteResponseStringPath { get { return strWriteResponseStringPath; } set { strWriteResponseStringPath = value; } }


		public CookieCollection Cookies { get { return cookies; } }
		public string AbsolureURI { get { return strAbsolureURI; } }

		private bool bAllowAutoRedirect = true;
		public bool AllowAutoRedirect { get { return bAllowAutoRedirect; } set { bAllowAutoRedirect = value; } }

		private long nBytesLoaded = 0;
		public long BytesLoaded { get { return this.nBytesLoaded; } set { this.nBytesLoaded = value; } }

		/// <summary>
		/// Hlavicky pridane uzivatelem do kazdeho pozadavku
		/// </summary>
		private SortedList arrUserHeaders = new SortedList();
		/// <summary>
		/// A null value removes the key instead of storing null. Stored headers are applied to
		/// every later request, in sorted key order.
		/// </summary>
		public void SetHeader(string strKey, string strValue) { if (strValue != null) arrUserHeaders[strKey] = strValue; else arrUserHeaders.Remove(strKey); }

		/// <summary>
		/// Null before the first response, so the first request carries no Referer.
		/// </summary>
		private string strReferer = null;

		public Session(bool bAllowAutoRedirect) {
			this.bAllowAutoRedirect = bAllowAutoRedirect;
		}

		public Session() {
		}

		/// <summary>
		/// Only drops references; it does not close any open response stream.
		/// </summary>
		public void Dispose() {
			strAbsolureURI = null;
			cookies = null;
			strWriteResponseStringPath = null;
		}

		/// <summary>
		/// Replaces the collection, so later requests start with no stored cookies.
		/// </summary>
		public void ClearCookies() { cookies = new CookieCollection(); }

		/// <summary>
		/// Downloads and discards the body in 64 KiB reads, adding each read count to nBytesLoaded,
		/// then closes the stream.
		/// </summary>
		public void Get(string strURL) {
			Stream stream = GetResponseStream(strURL);
			byte[] arr = new byte[65536];
			int nRead = 0;
			while ((nRead = stream.Read(arr, 0, arr.Length)) > 0)
				this.nBytesLoaded += nRead;
			stream.Close();
		}

		public Stream GetResponseStream(string strURL) {
			HttpWebResponse response = GetResponse(strURL);
			return response.GetResponseStream();
		}

		public Stream PostUrlEncodedGetResponseStream(string strURL, string strPostData) {
			HttpWebResponse response = PostUrlEncodedGetResponse(strURL, strPostData);
			return response.GetResponseStream();
		}

		public Stream PostUrlEncodedGetResponseStream(string strURL, byte[] arrData, SortedList arrHeaders) {
			HttpWebResponse response = PostUrlEncodedGetResponse(strURL, arrData, arrHeaders);
			return response.GetResponseStream();
		}

		public string GetResponseString(string strURL) {
			Stream stream = GetResponseStream(strURL);
			return ReadResponseString(stream);
		}

		public byte[] GetResponseData(string strURL) {
			Stream stream = GetResponseStream(strURL);
			return ReadResponseData(stream);
		}

		public string PostUrlEncodedGetResponseString(string strURL, string strPostData) {
			Stream stream = PostUrlEncodedGetResponseStream(strURL, strPostData);
			return ReadResponseString(stream);
		}

		public ME.Html.Doc GetResponseDoc(string strURL) {
			Stream stream = GetResponseStream(strURL);
			return GetDoc(stream, strURL);
		}

		public ME.Html.Doc PostUrlEncodedGetResponseDoc(string strURL, string strPostData) {
			Stream stream = PostUrlEncodedGetResponseStream(strURL, strPostData);
			return GetDoc(stream, strURL);
		}

		/// <summary>
		/// The whole stream is read, and closed, before parsing. doc.URL gets the URL passed in,
		/// which can differ from AbsolureURI after a redirect.
		/// </summary>
		public ME.Html.Doc GetDoc(Stream stream, string strURL) {
			byte[] abData = ReadResponseData(stream);
			ME.Html.Doc doc = new ME.Html.Doc();
			doc.LoadFromMemory(abData);
			doc.URL = strURL;
			return doc;
		}

		public ME.Html.Doc PostGetResponseDoc(PostData postData) {
			HttpWebResponse response  = PostGetResponse(postData);
			Stream stream = response.GetResponseStream();
			ME.Html.Doc doc = GetDoc(stream, postData.ActionURL);
			return doc;
		}

		/// <summary>
		/// Called before the body is written or the response is requested, because these properties
		/// must be set on the request first.
		/// </summary>
		private void SetHeaders(HttpWebRequest request, string strMethod) {
			request.Method = strMethod;
			request.UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 5.2; cs; rv:1.9.1.3) Gecko/20090824 Firefox/3.5.3 (.NET CLR 3.5.30729)";
			request.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
			request.KeepAlive = true;
			request.Referer = strReferer;
			request.AllowAutoRedirect = bAllowAutoRedirect;
			
			// cookie
			string strCookies = cookies.GetCookieString(request.RequestUri.AbsoluteUri);
			// A null cookie string leaves the Cookie header unset.
			if (strCookies != null)
				request.Headers["Cookie"] = strCookies;

			// pridani hlavicek uzivatele
			string strKey, strValue;
			// User headers are set last, so a key already set here, such as Cookie, is replaced by
			// the user's value.
			foreach(DictionaryEntry de in arrUserHeaders) {
				strKey = de.Key as string;
				strValue = de.Value as string;
				request.Headers[strKey] = strValue;
			}
		}

		/// <summary>
		/// http GET
		/// </summary>
		/// <param name="strURL"></param>
		/// <returns></returns>
		private HttpWebResponse GetResponse(string strURL) {
			HttpWebRequest request = (HttpWebRequest) WebRequest.Create(strURL);

			SetHeaders(request, "GET");

			PrintHeaders(request);
			
			HttpWebResponse response = (HttpWebResponse) request.GetResponse();
			// Cookie handling and any manual redirect happen before the URI is recorded, so
			// strAbsolureURI names the final response.
			response = ZpracujCookie(response);
			strAbsolureURI = response.ResponseUri.AbsoluteUri;
			return response;
		}

		private void PrintHeaders(HttpWebRequest request) {
		}

		/// <summary>
		/// http POST
		/// http GET
		/// </summary>
		/// <returns></returns>
		private HttpWebResponse PostGetResponse(PostData postData) {
			// For GET forms the encoded fields are appended after "?" to the action URL, and the
			// request goes through the plain GET path.
			if (postData.Method == Method.GET) {
				string strURL = postData.ActionURL + "?" + postData.GetPostStringURLEncoded();
				return GetResponse(strURL);
			}
			else {
				string strURL = postData.ActionURL;
				HttpWebRequest request = (HttpWebRequest) WebRequest.Create(strURL);

				SetHeaders(request, "POST");

				PrintHeaders(request);
				
				// The multipart content type carries postData.Boundary, which must match the
				// boundary used inside the bytes from GetPostData.
				if (postData.Enctype == Enctype.application_x_www_form_urlencoded)
					request.ContentType = "application/x-www-form-urlencoded";
				else
					request.ContentType = "multipart/form-data; boundary=" + postData.Boundary;
				byte[] arrData = postData.GetPostData();
				request.ContentLength = arrData.Length;
			
				return PostStreamGetResponse(request, arrData);
			}
		}

		/// <summary>
		/// The body is written and the request stream is closed in finally, even if Write throws.
		/// Only after that is the response requested.
		/// </summary>
		private HttpWebResponse PostStreamGetResponse(HttpWebRequest request, byte[] arrData) {
			Stream stream = null;
			try {
				stream = request.GetRequestStream();
				stream.Write(arrData, 0, arrData.Length);
			}
			finally {
				if (stream != null) stream.Close();
			}

			HttpWebResponse response = (HttpWebResponse) request.GetResponse();
			response = ZpracujCookie(response);
			strAbsolureURI = response.ResponseUri.AbsoluteUri;
			return response;
		}

		private void DebugWriteRequest(HttpWebRequest request) {
			Debug.WriteLine("***** Request start ********");
			Debug.WriteLine("Accept: " + request.Accept);
			Debug.WriteLine("Address: " + request.Address);
			Debug.WriteLine("ContentLength: " + request.ContentLength);
			Debug.WriteLine("ContentType: " + request.ContentType);
			Debug.WriteLine("KeepAlive: " + request.KeepAlive);
			Debug.WriteLine("Method: " + request.Method);
			Debug.WriteLine("Referer: " + request.Referer);
			Debug.WriteLine("RequestUri: " + request.RequestUri);
			ArrayList arrHeaders = new ArrayList(request.Headers);
			string strValue;
			foreach(string strName in arrHeaders) { // name je i s mezerami
				strValue = request.Headers[strName];
				Debug.WriteLine(strName + ": " + strValue);
			}
			Debug.WriteLine("***** Request start ********");
		}

		/// <summary>
		/// A null body becomes an empty one with ContentLength 0. Caller headers are applied after
		/// SetHeaders, so they replace session cookies or user headers of the same name.
		/// Content-Type is routed to the ContentType property rather than the header collection.
		/// </summary>
		public HttpWebResponse PostUrlEncodedGetResponse(string strURL, byte[] arrData, SortedList arrHeaders) {
			if (arrData == null)
				arrData = new byte[0];

			HttpWebRequest request = (HttpWebRequest) WebRequest.Create(strURL);
			
			SetHeaders(request, "POST");

			request.ContentType = "application/x-www-form-urlencoded";
			request.ContentLength = arrData.Length;

			
			string strKey, strValue;
			foreach(DictionaryEntry de in arrHeaders) {
				strKey = de.Key as string;
				strValue = de.Value as string;
				
				switch (strKey) {
					 case "Cookie":
						request.Headers["Cookie"] = strValue;
						break;
					case "Content-Type":
						request.ContentType = strValue;
						break;
					default:
						request.Headers[strKey] = strValue;
						break;
				}
			}            
			
			PrintHeaders(request);
			
			return PostStreamGetResponse(request, arrData);
		}

		public HttpWebResponse PostUrlEncodedGetResponse(string strURL, string strPostData) {
			// ASCII encoding turns any non-ASCII character into '?'.
			byte[] arrData = System.Text.Encoding.ASCII.GetBytes(strPostData);

			HttpWebRequest request = (HttpWebRequest) WebRequest.Create(strURL);

			SetHeaders(request, "POST");

			request.ContentType = "application/x-www-form-urlencoded";
			request.ContentLength = arrData.Length;

			PrintHeaders(request);
			
			return PostStreamGetResponse(request, arrData);
		}

		/// <summary>
		/// Reached only from ZpracujCookie when auto-redirect is off and the status is 302. Without
		/// a Location header, the 302 response itself is returned.
		/// </summary>
		private HttpWebResponse ZpracujRedirect(HttpWebResponse response) {
			Debug.Assert(!bAllowAutoRedirect && response.StatusCode == HttpStatusCode.Found);
			
			string strLocation = response.GetResponseHeader("Location");
			if (strLocation == null)
				return response;

			// A relative Location is resolved against the responding URI (its port and directory).
			strLocation = new Uri(response.ResponseUri, strLocation).AbsoluteUri;
			response.Close();
			// The redirect target is always fetched with GET, also after a POST. Because
			// GetResponse runs ZpracujCookie again, a chain of 302 responses is followed
			// recursively.
			return GetResponse(strLocation);
		}

		/// <summary>
		/// Nacte Stream jako retezec
		/// </summary>
		/// <param name="stream"></param>
		/// <returns></returns>
		public string ReadResponseString(Stream stream) {
			StreamReader sr = null;
			string strBuffer = null;
			try {
				sr = new StreamReader(stream);
				strBuffer = sr.ReadToEnd();
				// Adds the number of decoded characters, which can differ from the byte count for
				// multi-byte text.
				this.nBytesLoaded += strBuffer.Length;
				if (WriteResponseStringPath != null)
					ME.Ut.File.WriteToFile(WriteResponseStringPath, strBuffer);
			}
			finally {
				// Closing the reader also closes the underlying response stream.
				if (sr != null) sr.Close();
			}
			return strBuffer;
		}

		/// <summary>
		/// Nacte Stream jako retezec pro statickou metodu
		/// </summary>
		/// <param name="stream"></param>
		/// <returns></returns>
		public static string ReadResponseStringEx(Stream stream) {
			StreamReader sr = null;
			string strBuffer = null;
			try {
				sr = new StreamReader(stream);
				strBuffer = sr.ReadToEnd();
			}
			finally {
				if (sr != null) sr.Close();
			}
			return strBuffer;
		}

		/// <summary>
		/// Collects each read into its own exactly sized array, then sums the lengths and copies
		/// the arrays into one buffer. For example, reads of 65535, 65535 and 100 bytes give a
		/// 131170-byte result. The final read of 0 adds nothing to nBytesLoaded.
		/// </summary>
		private byte[] ReadResponseData(Stream stream) {
			byte[] buffer = null;
			try { // chunked
				// chunked : nelze cist po 65535 bytes
				ArrayList listData = new ArrayList();
				byte[] abTmp = new byte[65535];
				int nReaded;
				byte[] abCur;
				while (true) {
					nReaded = stream.Read(abTmp, 0, abTmp.Length);
					this.nBytesLoaded += nReaded;
					if (nReaded <= 0) {
						break;
					}
					abCur = new byte[nReaded];
					Array.Copy(abTmp, 0, abCur, 0, nReaded);
					listData.Add(abCur);
				}

				int nTotalLen = 0;
				byte[] arrItem;
				foreach(Object o in listData) {
					arrItem = (byte[]) o;
					nTotalLen += arrItem.Length;
				}

				buffer = new byte[nTotalLen];

				int nPos = 0;
				foreach(Object o in listData) {
					arrItem = (byte[]) o;
					Array.Copy(arrItem, 0, buffer, nPos, arrItem.Length);
					nPos += arrItem.Length;
				}

				if (WriteResponseStringPath != null)
					ME.Ut.File.WriteToFile(WriteResponseStringPath, buffer);
			}
			finally {
				// The stream is closed on both success and failure, so callers must not read it
				// again.
				if (stream != null)
				stream.Close();
			}
			return buffer;
		}

		/// <summary>
		/// Nacte Cookie z odpovedi a ulozi je do session
		/// </summary>
		/// <param name="response"></param>
		/// <returns></returns>
		private HttpWebResponse ZpracujCookie(HttpWebResponse response) {
			// The raw Set-Cookie header string is added with the response URI as its origin. The
			// Referer for the next request becomes this response's URI.
			string strTmpCookies = response.Headers["Set-Cookie"];
			if (strTmpCookies != null)
				cookies.Add(strTmpCookies, response.ResponseUri.AbsoluteUri);
			strReferer = response.ResponseUri.AbsoluteUri;
			if (!bAllowAutoRedirect && response.StatusCode == HttpStatusCode.Found) // vypnuti aut. redirect
				return ZpracujRedirect(response);
			else
				return response;
		}
	}



}
