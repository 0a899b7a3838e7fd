/*
 * Holds the result of one HTTP fetch: response metadata copied by Init, the body, and any
 * exception from the download. ReadStream copies the body into either an archive file under the
 * internet cache or a temporary file. GetByteData, SaveTo, GetHtmlDoc and EqualsForArchive all
 * read the body back from that file. Close releases only the temporary file, so archived files
 * stay on disk; Dispose and the finalizer both call it.
 */
using System;
using System.Text;
using System.IO;
using System.Net;

namespace ME.Http
{
	public class UrlContent : DB.Archive, IDisposable 
	{
		// Konstruktor archívu
		public UrlContent()
		{
		}

		~UrlContent()
		{
			// Close sets tempFile to null, so calling it again from Dispose and then from the
			// finalizer does nothing.
			Close();
		}

		#region IDisposable

		public void Dispose()		
		{
			Close();
		}

		public void Close()
		{
			if (tempFile != null)
			{
				tempFile.Close();
				tempFile = null;
			}
		}

		#endregion

		private int nID;
		public int ID
		{
			get {return nID;}
			set {nID = value;}
		}
		// ------------------------

		private DateTime dtDateFirst = DateTime.Today;
		private DateTime dtDateLast  = DateTime.Today;

		// Plní se až když je archív skutečně archivován
		private DateTime dtDateArchived = DateTime.MinValue; // pokud by k tomu nedošlo

		// ID archívu
		private int nArchiveID;
		public int ArchiveID
		{
			get {return nArchiveID;}
			set {nArchiveID = value;}
		}

		public DateTime DateFirst
		{
			get {return dtDateFirst;}
			set {dtDateFirst = value;}
		}
		public DateTime DateLast
		{
			get {return dtDateLast;}
			set {dtDateLast = value;}
		}
		public DateTime DateArchived
		{
			get {return dtDateArchived;}
			set {dtDateArchived = value;}
		}

		private string strURL = null;
		// Toto je URL z requestu. Odpoved muže requestované URL zmenit, viz explitní popis
		// stránky v ResponseUri
		public string URL
		{
			get {return strURL;}
			set
			{
				strURL = value;
			}
		}

		public System.Text.Encoding InnerEncoding
		{
			get
			{
				// The name comes from ContentEncoding, or UTF-8 is used when no name is known or
				// Encoding.GetEncoding does not recognise it.
				string strEnc = this.ContentEncoding;
				if (strEnc== null)
					strEnc = "UTF-8";
					
				try
				{
					return Encoding.GetEncoding(strEnc);
				}
				catch (Exception e)
				{
					return Encoding.UTF8;
				}
			}
		}

		private string strContentEncoding = null;
		public string ContentEncoding
		{
			get
			{
				if (Ut.Text.IsNotEmpty(strContentEncoding))
					return strContentEncoding;

				// zkusime vytahnout z ct
				if (Ut.Text.IsNotEmpty(strContentType))
				{
					// This falls back to the charset parameter of the content type; "text/html;
					// charset=\"utf-8\"" yields utf-8 after double and single quotes are trimmed
					// from both ends.
					int p = strContentType.IndexOf("charset=");
					if (p >= 0)
					{
						string s = strContentType.Substring(p+8);
						s = s.Trim('"');
						s = s.Trim('\'');
						return s;
					}
				}
				return null;
			}
			set {strContentEncoding = value;}
		}

		private string strContentType = null;
		public string ContentType
		{
			get {return strContentType;}
			set {strContentType = value;}
		}

		public string PureContentType
		{
			get
			{
				if (Ut.Text.IsEmpty(strContentType))
					return strContentType;

				// Only the media type before the first semicolon is kept, so "text/xml;
				// charset=utf-8" gives "text/xml". Null or empty is returned as is.
				int n = strContentType.IndexOf(';');
				if (n >= 0)
				{
					return strContentType.Substring(0, n);
				}
				return strContentType;
			}
		}

		private System.Net.CookieCollection Cookies = null;
		public WebHeaderCollection Headers = null;
		private DateTime dtLastModified;
		public DateTime LastModified
		{
			get {return dtLastModified;}
			set {dtLastModified = value;}
		}
		private string strMethod = null;
		public string Method
		{
			get {return strMethod;}
			set {strMethod = value;}
		}
		private Uri uriResponseUri = null;
		public Uri ResponseUri
		{
			get {return uriResponseUri;}
			set {uriResponseUri = value;}
		}
		// Cesta ke konkretnimu souboru na disku, napr. pro cache
		private string strStoragePath = null;
		public string StoragePath
		{
			get {return strStoragePath;}
			set {strStoragePath = value;}
		}
		// Skutecnost ci neskutecnost archivovani do souboru
		private bool bArchive = false;
		public bool Archive
		{
			get {return bArchive;}
			set {bArchive = value;}
		}
		private string strServer = null;
		public string Server
		{
			get {return strServer;}
			set {strServer = value;}
		}
		private HttpStatusCode eStatusCode = HttpStatusCode.Unused;
		public HttpStatusCode StatusCode
		{
			get {return eStatusCode;}
			set {eStatusCode = value;}
		}
		private string strStatusDescription = null;
		public string StatusDescription
		{
			get {return strStatusDescription;}
			set {strStatusDescription = value;}
		}
		private Exception exException = null;
		public Exception Exception
		{
			get {return exException;}
			set {exException = value;}
		}
		// Obsah v archivni verzi je v strStoragePath
		// V nearchivni verzi je obsah v strStoragePath  nebo nahodnem tempFile 
		private Ut.TempFile tempFile = null;

		public bool IsOK
		{
			get
			{
				// This is true only for status 200 with no recorded exception; any other status
				// counts as not OK.
				if ( eStatusCode == HttpStatusCode.OK && exException == null)
					return true;
				else
					return false;
			}
		}

		// Pomocná datová identifikace, která přiřazení k úkolu HTTP requestu
		public object WorkingObject = null;

		/// <summary>
		/// Vrati true, pokud se obsah 2 archivu shoduje.
		/// </summary>
		public bool EqualsForArchive(object obj2)
		{
			UrlContent uc2 = obj2 as UrlContent; 
			if (uc2 == null)
				return false;

			// Metadata is compared first, so the body files are read only when everything else
			// already matches. Ut.Obj.Compare returning 0 means the bytes are equal.
			if (this.URL != uc2.URL
				|| this.ContentEncoding != uc2.ContentEncoding
				|| this.ContentType != uc2.ContentType
				|| this.Server != uc2.Server
				|| this.StatusCode != uc2.StatusCode
				|| this.StatusDescription != uc2.StatusDescription	
				)
				return false;

			byte[] bta1 = GetByteData();
			byte[] bta2 = uc2.GetByteData();

			if (Ut.Obj.Compare(bta1, bta2) != 0)
				return false;

			// všechno se zdá souhlasit
			return true;
		}

		byte[] arrByteData = null;

		// Slouží pro archivační obsah proudu
		public void Init(string strURL, byte[] arrByteData, HttpWebResponse response, bool bArchive,
			object objWorkingObject)
		{
			URL = strURL;
			this.arrByteData = arrByteData;
			this.bArchive = bArchive;
			this.WorkingObject = objWorkingObject;

			#region init
			ContentType = response.ContentType;
			Cookies = response.Cookies;
			Headers = response.Headers;
			// Reading LastModified can throw, in which case the current time is used instead.
			try
			{
				LastModified = response.LastModified;
			}
			catch (Exception e)
			{
				LastModified = DateTime.Now;
			}
			Method = response.Method;
			ResponseUri = response.ResponseUri;
			Server = response.Server;
			StatusCode = response.StatusCode;
			StatusDescription = response.StatusDescription;
			#endregion

			#region pročištěvní ContentType a ContentEncoding
			// -- repair of possible bad HTTP servers ------
			string[] strContentTypePortions = Ut.Text.SplitToSectionsStr(this.ContentType, ';');
			// charset to multiple headers ?
			if (strContentTypePortions.Length == 2 
				&& strContentTypePortions[1].ToLower().StartsWith("charset"))
			{	
				this.ContentType = strContentTypePortions[0];
				string[] strCharsetPortions = Ut.Text.SplitToSectionsStr(strContentTypePortions[1], '=');
				if (strCharsetPortions.Length == 2)
				{
					this.ContentEncoding = (strCharsetPortions[1]);
				}
			}
			else if (this.ContentType.StartsWith("text/html;"))
			{
				// některé servery mají problém s ContentType ---------
				ContentType = "text/html";
				if (Ut.Text.IsEmpty(ContentEncoding))
				{
					int n = response.ContentType.IndexOf("charset=");
					if (n > 0)
					{
						ContentEncoding = response.ContentType.Substring(n + 8).Trim();
					}
				}
			}
			#endregion 
		}

		public void SaveTo(string strPath)
		{
			byte[] arrData = GetByteData();
			Ut.File.WriteToFile(strPath, arrData);
		}
		
		public void ReadStream(Stream streamSrc)
		{
			Stream streamDest = null;
			// An archived body gets a new unique path under the internet cache. Otherwise a
			// temporary file is created from the URL's domain and the extension of its path
			// without parameters.
			if (bArchive)
			{
				StoragePath = GetNewPath();
				Ut.File.CreateDirForFile(StoragePath);
				streamDest = File.Create(StoragePath);
			}
			else
			{
				string strDomain = Ut.File.GetDomain(URL);
				string strURL = Ut.File.GetURLWithoutParams(URL);
				string strExtension = Path.GetExtension(strURL);
				tempFile = Ut.TempFile.Create(strDomain, strExtension);
				StoragePath = tempFile.FilePath;
				streamDest = tempFile;
			}

			byte[] arrBuffer = new byte[65536];
			try
			{
				while (true)
				{
					int nCount = streamSrc.Read(arrBuffer, 0,  arrBuffer.Length);
					// Data is copied in 65536-byte chunks until Read returns 0.
					if (nCount <= 0) // EOF ci chybka
						break;
					streamDest.Write(arrBuffer, 0, nCount);
				}
			}
			finally
			{
				if (bArchive)
				{
					streamDest.Close();
				}
				else
				{
					// The temporary file gets SoftClose rather than Close and stays referenced in
					// tempFile, so GetByteData can still read it; Close releases it later.
					tempFile.SoftClose();
				}
			}
		}
		
		public byte[] GetByteData()
		{
			// Archived content, or content whose body never went into a temp file, is read from
			// StoragePath. If that file is missing, the stored exception is rethrown when there is
			// one; otherwise the method returns null.
			if (bArchive || tempFile == null)
			{
				if (Ut.Text.IsEmpty(StoragePath) || !File.Exists(StoragePath))
				{
					if (Exception != null)
						throw Exception;
					return null;
				}

				return Ut.File.ReadWholeFileToMemory(StoragePath);
			}
			else
			{
				return tempFile.ReadAllData();
			}
		}

		public Html.Doc GetHtmlDoc()
		{
			return GetHtmlDoc(false);
		}
		
		public Html.Doc GetHtmlDoc(bool bPreserveIncorrectInput)
		{
			byte[] arrByteData = GetByteData();
			int usedCodePage;
			string text = Html.HtmlDecoder.GetHTMLInString(arrByteData, ContentEncoding, out usedCodePage);
			Html.Doc htmlDoc = new ME.Html.Doc();
			htmlDoc.PreserveIncorrectInput = bPreserveIncorrectInput;
			htmlDoc.LoadFromString(text);
			htmlDoc.UsedCodePage = usedCodePage;
			// ResponseUri, the address the response reports, is preferred over the requested URL.
			if (ResponseUri != null)
				htmlDoc.URL = ResponseUri.AbsoluteUri;
			else
				htmlDoc.URL = URL;
			return htmlDoc;
		}
		
		public string GetNewPath()
		{
			string strPath = Settings.Manager.PathInternetCache;
			// Two folder levels come from the URL hash: hash 123456 gives folder 56, then 1234
			// gives folder 34, so the path gets "56//34//" plus a unique ID. The uint casts keep
			// negative hashes within 0 to 99; for example, -123456 gives folder 40. The folders
			// only spread files out, and the unique ID names the file.
			int nHash = strURL.GetHashCode();
			uint nFolder1 = ((uint)nHash) % 100;
			nHash /= 100;
			uint nFolder2 = (uint)nHash % 100;

			strPath +=  nFolder1 + @"//" + nFolder2 + @"//";
			string strUniqueID = Ut.Random.GenerateUniqueID();
			strPath += strUniqueID;
			// tato přípona souboru je nepovinná
			if (strContentType == "text/html")
				strPath += ".html";

			// pojistka proti opakování stejného názvu
			if (File.Exists(strPath))
				throw new Exception("Vnitřní chyba UrlContent.GetNewPath");

			return strPath;
		}
	}
}
