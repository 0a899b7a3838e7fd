/*
 * Fetches URLs synchronously over HttpWebRequest and turns the responses into bytes, an
 * XmlDocument or an Html.Doc; Upload sends byte data the other way. Every fetch goes through
 * SyncDownload, which normalizes the URL, applies proxy and credential settings, stores the body
 * in a UrlContent and records failures in its Exception instead of throwing. The Load* wrappers
 * then decide whether to rethrow, return null or decode the body. Overloads without a timeout use
 * nDefaultTimeoutSeconds, and the private constructor leaves only static use.
 */
using System;
using System.Net;
using System.IO;
using System.Xml;
using System.Text;

namespace ME.Http
{
	public class Loader
	{
		/// <summary>
		/// This is in seconds; SyncDownload multiplies it by 1000, so the default is a 120000 ms
		/// request timeout.
		/// </summary>
		static int nDefaultTimeoutSeconds = 120;

		// -----------------------------
		public static byte[] LoadByteData(string strURL)
		{
			return LoadByteData(strURL, nDefaultTimeoutSeconds);
		}

		public static byte[] LoadByteData(string strURL, int nTimeoutSeconds)
		{
			UrlContent content = SyncDownload(strURL, nTimeoutSeconds);
			if (content == null)
				return null;

			// The bytes must be read before Close, because Close releases the temporary file that
			// non-archived content is kept in.
			byte[] arrByteData = content.GetByteData();

			content.Close();

			return arrByteData;
		}

		// -----------------------------
		public static XmlDocument LoadXML(string strURL)
		{
			return LoadXML(strURL, nDefaultTimeoutSeconds);
		}

		public static XmlDocument LoadXML(string strURL, int nTimeoutSeconds)
		{
			UrlContent content = SyncDownload(strURL, nTimeoutSeconds);
			// A failure recorded by SyncDownload surfaces here as the original exception.
			if (content.Exception != null)
				throw content.Exception;
			string encodingWeb = content.ContentEncoding;
			// With no charset known, the text is decoded as UTF-8. An unrecognised charset name
			// makes GetEncoding throw, which also falls back to UTF-8.
			if (Ut.Text.IsEmpty(encodingWeb))
			{
				encodingWeb = Encoding.UTF8.WebName;
			}

			Encoding enc;
			try
			{
				enc = Encoding.GetEncoding(encodingWeb);
			}
			catch (Exception e)
			{
				enc = Encoding.UTF8;
			}

			byte[] arrByteData = content.GetByteData();
			string strData = new string(enc.GetChars(arrByteData));
			#region Pročistění xml

			if (Ut.Text.IsEmpty(strData))
				 return null;

			// These replacements quote two specific unquoted font color attributes and close bare
			// br tags, which LoadXml would otherwise reject.
			strData = strData.Replace("<font color=green>", "<font color=\"green\">");
			strData = strData.Replace("<font color=red>", "<font color=\"red\">");
			strData = strData.Replace("<br>", "<br />");

			XmlDocument xdoc = new XmlDocument();
			try
			{
				xdoc.LoadXml(strData);
			}
			catch (Exception ex)
			{
				// On a parse failure, an ampersand followed by a space is escaped and parsing is
				// tried once more; for example, "Tom & Jerry" becomes "Tom &amp; Jerry". A second
				// failure propagates to the caller.
				strData = strData.Replace("& ", "&amp; ");
				xdoc.LoadXml(strData);
			}
			#endregion

			return xdoc;
		}

		// Pomocníci pro načtení dokumentu -------------------
		public static Html.Doc LoadHTMLDoc(string strURL)
		{
			return LoadHTMLDoc(strURL, false);
		}

		public static Html.Doc LoadXMLDoc(string strURL)
		{
			return LoadXMLDoc(strURL, false);
		}

		public static Html.Doc LoadXMLDoc(string strURL, bool bThrowException)
		{
			return LoadXMLDoc(strURL, bThrowException, nDefaultTimeoutSeconds);
		}
		
		public static Html.Doc LoadXMLDoc(string strURL, bool bThrowException, int nTimeoutSeconds)
		{
			UrlContent content = SyncDownload(strURL, nTimeoutSeconds);
			// With bThrowException the stored exception is rethrown; otherwise any failure yields
			// null.
			if (content == null  || content.Exception != null)
			{
				if (bThrowException)
				{
					if (content == null)
						throw new Exception("LoadXMLDoc(): Content == null");
					throw content.Exception;
				}
				return null;
			}
			return GetXMLDocument(content);
		}

		public static Html.Doc LoadHTMLDoc(string strURL, bool bThrowException)
		{
			return LoadHTMLDoc(strURL, bThrowException, nDefaultTimeoutSeconds);
		}

		public static Html.Doc LoadHTMLDoc(string strURL, bool bThrowException, int nTimeoutSeconds)
		{
			UrlContent content = SyncDownload(strURL, nTimeoutSeconds);
			if (content == null || content.Exception != null)
			{
				if (bThrowException)
				{
					if (content == null)
						throw new Exception("LoadHTMLDoc(): Content == null");
					throw content.Exception;
				}
				return null;
			}
			return GetHTMLDocument(content);
		}

		public static Html.Doc GetXMLDocument(UrlContent content)
		{
			int usedCodePage;
			// GetXMLInString returns null when the content is not OK or has the wrong type, and
			// that null is passed on to LoadFromString.
			string text = GetXMLInString(content, out usedCodePage);
			Html.Doc htmlDoc = new ME.Html.Doc();
			htmlDoc.LoadFromString(text);
			// The final address reported by the response is preferred. The requested URL is used
			// only when ResponseUri is null or its AbsoluteUri is empty.
			if (content.ResponseUri != null && Ut.Text.IsNotEmpty(content.ResponseUri.AbsoluteUri))
				htmlDoc.URL = content.ResponseUri.AbsoluteUri;
			else
				htmlDoc.URL = content.URL;
			htmlDoc.UsedCodePage = usedCodePage;
			return htmlDoc;
		}

		public static Html.Doc GetHTMLDocument(UrlContent content)
		{
			int usedCodePage;
			string text = GetHTMLInString(content, out usedCodePage);
			Html.Doc htmlDoc = new ME.Html.Doc();
			htmlDoc.LoadFromString(text);

			if (content.ResponseUri != null && Ut.Text.IsNotEmpty(content.ResponseUri.AbsoluteUri))
				htmlDoc.URL = content.ResponseUri.AbsoluteUri;
			else
				htmlDoc.URL = content.URL;

			htmlDoc.UsedCodePage = usedCodePage;
			return htmlDoc;
		}

		public static string GetXMLInString(UrlContent content, out int nUsedCodePage)
		{
			// The out value is set first, so every early return leaves it at 0.
			nUsedCodePage = 0;
			if (content == null)
				return null;
			if(!content.IsOK)
				return null;
			// ContentType is compared whole and case-insensitively, so a value still carrying
			// parameters, such as "text/xml; a=b", is rejected. Init removes a lone charset
			// parameter beforehand.
			if (content.ContentType == null || (content.ContentType.ToLower() != "text/xml" && content.ContentType.ToLower() != "text/html"))
				return null;
				
			byte[] arrData = content.GetByteData();
			return Html.HtmlDecoder.GetHTMLInString(arrData, content.ContentEncoding, out nUsedCodePage);
		}

		public static string GetHTMLInString(UrlContent content, out int nUsedCodePage)
		{
			nUsedCodePage = 0;
			if (content == null)
				return null;
			if(!content.IsOK)
				return null;
			// Unlike GetXMLInString, this check is exact and case-sensitive, so "TEXT/HTML" is
			// rejected.
			if (content.ContentType != "text/html")
				return null;
				
			byte[] arrData = content.GetByteData();
			return Html.HtmlDecoder.GetHTMLInString(arrData, content.ContentEncoding, out nUsedCodePage);
		}

		// Vrací null, pokud něco není v pořádku
		public static string LoadHTMLData(string strURL, out int nUsedCodePage)
		{
			string strAbsoluteURI;
			return LoadHTMLData(strURL, out strAbsoluteURI, out nUsedCodePage);
		}

		public static string LoadHTMLData(string strURL, out string strAbsoluteURI, out int nUsedCodePage)
		{
			return LoadHTMLData(strURL, out strAbsoluteURI, out nUsedCodePage, nDefaultTimeoutSeconds);
		}
	
		public static string LoadHTMLData(string strURL, out string strAbsoluteURI, out int nUsedCodePage, int nTimeoutSeconds)
		{
			// Dostáhne včetně stránky s password failed atd. 
			UrlContent content = SyncDownload(strURL, nTimeoutSeconds);
			
			// Content is not null-checked here. SyncDownload creates the UrlContent before its try
			// block and returns that same object after every caught failure.
			if (content.Exception != null)
			{
				strAbsoluteURI = null;
				nUsedCodePage = 0;
				return null;
			}

			// A null Exception means GetResponse succeeded and Init copied ResponseUri from the
			// response.
			strAbsoluteURI = content.ResponseUri.AbsoluteUri;
			return GetHTMLInString(content, out nUsedCodePage);
		}

		// Kompletní synchronní download Url adresy
		public static UrlContent SyncDownload(string strURL, int nTimeoutSeconds)
		{
			// This overload accepts every content type, keeps the body in a temporary file rather
			// than the archive, reads the body, and does not route through the connector URL.
			return SyncDownload(strURL, null, null, false, false, nTimeoutSeconds, false);
		}

		// Kompletní synchronní download Url adresy
		public static UrlContent SyncDownload(string strURL, 
			object objWorkingObject, string[] arrContentTypes, bool bArchive, 
			bool bHeaderOnly, int nTimeoutSeconds, bool bUseProxy)
		{
			HttpWebRequest request = null;
			Stream responseStream = null;
			HttpWebResponse response = null;
			
			UrlContent content = new UrlContent();

			try
			{
				strURL = NormalizeURL(strURL);

				// With bUseProxy, the target URL becomes the encoded url parameter of the
				// connector's utility page, so the request goes to the connector instead of the
				// target host.
				if (bUseProxy)
				{			
					UrlBuilder ub = new UrlBuilder(ME.Settings.Manager.ConnectorURL + "utility/utility.asp");
					ub.AddParam("F","proxy");
					ub.AddParam("url",strURL);
					strURL = ub.URL;
				}
				// content.URL holds the URL actually requested, which is the connector URL when
				// bUseProxy is set.
				content.URL = strURL;
				content.WorkingObject = objWorkingObject;
				// ServicePointManager.CertificatePolicy is process-wide, so this assignment
				// affects every later HTTPS request in the process, not just this one.
				System.Net.ServicePointManager.CertificatePolicy = new MyAcceptCertificatePolicy();
				request = WebRequest.Create(strURL) as HttpWebRequest;
				// HttpWebRequest.Timeout is in milliseconds.
				request.Timeout = nTimeoutSeconds * 1000;

				string strDomain =	ME.Ut.File.GetDomain(strURL);
				if (strDomain == "m.intranet.example")
				{
					NetworkCredential myNetworkCredential = new NetworkCredential("USERNAME","PASSWORD");
					request.Credentials = myNetworkCredential;
				}


				// This proxy comes from settings and is independent of bUseProxy, so both can
				// apply at once.
				if (ME.Settings.Manager.ProxyUse)
				{
					string strProxyURI = ME.Settings.Manager.ProxyURI;
					int nPort = ME.Settings.Manager.ProxyPort;
					string strUserName = ME.Settings.Manager.ProxyUserName;
					string strPassword = ME.Settings.Manager.ProxyPassword;
					request.Proxy = new WebProxy(strProxyURI, nPort);
					request.Proxy.Credentials = new NetworkCredential(strUserName, strPassword);
				}

				request.Headers.Add("Accept-Charset", "windows-1250,utf-8;q=0.7,*;q=0.7");
				ME.Settings.Manager.WriteToLog("ME.Http.Loader.SyncDownload - GetResponse() START: "+strURL);
				response = request.GetResponse() as HttpWebResponse;
				ME.Settings.Manager.WriteToLog("ME.Http.Loader.SyncDownload - GetResponse() SUCCESS: "+strURL);
				// Metadata is filled from the response before the body is read, so header-only and
				// filtered-out requests still return the status, type and headers.
				content.Init(strURL, null, response, bArchive, objWorkingObject);

				if (bHeaderOnly)
					return content;

				// When the media type is not in arrContentTypes, the body is never read, and
				// GetByteData later returns null for this content.
				if (!IsSelectedContentType(content.PureContentType, arrContentTypes))
					return content;

				responseStream = response.GetResponseStream();
				content.ReadStream(responseStream);
				
			}
			catch (WebException e)
			{
				ME.Settings.Manager.WriteToLog("ME.Http.Loader.SyncDownload - GetResponse() URL: "+content.URL+"  EXCEPTION: "+e.Message);
				// A WebException that carries a response, such as a 404 page, still provides a
				// status and headers, and Init copies them. That response is closed here because
				// the finally block only sees the variable set on the success path. The body of
				// the error response is not stored.
				if (e.Response != null)
				{
					content.Init(strURL, null, e.Response as HttpWebResponse,  bArchive, objWorkingObject);
					e.Response.Close();
				}
				else
					content.StatusCode = HttpStatusCode.Unused;

				// Recording the exception makes IsOK false even when Init set a status code.
				content.Exception = e;
			}
			catch (Exception e)
			{
				content.Exception = e;
			}
			finally
			{
				// Closing here does not affect the returned content, because ReadStream has
				// already copied the body into a file.
				if (responseStream != null)
				{
					responseStream.Close();
					responseStream = null;
				}

				if (response != null)
				{
					response.Close();
					response = null;
				}
			}

			return content;
		}

		/// <summary>
		/// Vrací odpověď serveru jako text, pokud je v UTF-8 XML, jinak null
		/// </summary>
		public static string Upload(string strURL, byte[] arrData, Method method, bool bReadResponseStream)
		{	
			Stream sRequest = null;
			HttpWebResponse response = null;
			HttpWebRequest request = null;
			string strRet = null;
			try
			{
				strURL = NormalizeURL(strURL);
				System.Net.ServicePointManager.CertificatePolicy = new MyAcceptCertificatePolicy();
				request = WebRequest.Create(strURL) as HttpWebRequest;

				// The HTTP method is the name of the Method value.
				request.Method = method.ToString();
				// ContentLength is set before GetRequestStream is called and tells the server
				// exactly how many bytes follow.
				request.ContentLength = arrData.Length;

				sRequest = request.GetRequestStream();
				int nByteIter = 0;
				while (nByteIter < arrData.Length)
				{
					int nMaxBuffer = 65536;
					// Data is written in chunks of at most 65536 bytes; a 150000-byte payload is
					// written as 65536, 65536 and 18928 bytes.
					int nBytesToCopy = Math.Min(nMaxBuffer, arrData.Length - nByteIter);
					sRequest.Write(arrData, nByteIter, nBytesToCopy);

					nByteIter += nBytesToCopy;
				}

				// Without bReadResponseStream, GetResponse is not called and the method returns
				// null.
				if (bReadResponseStream)
				{
					ME.Settings.Manager.WriteToLog("ME.Http.Loader.Upload - GetResponse() START: "+strURL);
					response = request.GetResponse() as HttpWebResponse;
					ME.Settings.Manager.WriteToLog("ME.Http.Loader.Upload - GetResponse() SUCCESS: "+strURL);
					Stream sResponse = response.GetResponseStream();
					byte[] arrResponseData = ME.Ut.File.ReadToBinary(sResponse);
					// Only the exact header "text/xml; charset=utf-8" yields text; any other type,
					// parameter order or casing returns null.
					switch(response.ContentType)
					{
						case "text/xml; charset=utf-8":
							strRet = System.Text.Encoding.UTF8.GetString(arrResponseData);
							break;
					}
				}
			}
			catch (Exception e)
			{
				ME.Settings.Manager.WriteToLog("ME.Http.Loader.Upload - GetResponse() EXCEPTION: "+e.Message);
				// The exception is logged and rethrown unchanged, and the finally block still
				// closes the streams.
				throw;
			}
			finally
			{
				if (sRequest != null)
				{
					sRequest.Close();
					sRequest = null;
				}
				if (response != null)
				{
					response.Close();
					response = null;
				}
				if (request != null)
				{
					request = null;
				}
			}

			return strRet;
		}
		
		// Nahradí v URL mezery, znak # a zpětná lomítka
		public static string NormalizeURL(string strURL)
		{
			// For example, "a b#c\d" becomes "a%20b%23c/d". Because # is encoded, a fragment is
			// sent to the server as part of the path or query. A null URL throws
			// NullReferenceException.
			strURL = strURL.Replace(" ", "%20");
			strURL = strURL.Replace("#", "%23");

			strURL = strURL.Replace("\\", "/");
			return strURL;
		}

		private Loader()
		{
		}

		public static bool IsSelectedContentType(string strPureContentType, string[] arrContentTypes)
		{
			// A null list means no filter, while an empty array rejects every type. Matching is
			// exact and case-sensitive.
			if (arrContentTypes == null)
				return true;

			foreach(string strContentType in arrContentTypes)
			{
				if (strContentType == strPureContentType)
					return true;
			}

			return false;
		}


	}
}
