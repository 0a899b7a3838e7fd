/*
 * Crawls a web site from a domain root in one of two ways: it fetches pages itself through
 * WebPage.Analyze, or it asks the market server for the site's file list and prefetches the .html
 * files. Both public entry points trim and check the domain, clear the page, image and
 * processed-page lists, register the root through RegisterPage, and then run the matching loader.
 * RegisterPage and RegisterImage turn each address into a full URL and key it into a sorted list,
 * so each address is kept once. AnalyzePage feeds newly found links back into RegisterPage until
 * no unanalyzed internal page is left, while TestPage records counter-link IDs for each
 * server-loaded page.
 */
using System.Diagnostics;
using System.Xml.XPath;
using System.Collections;
using System.Xml;
using System.Globalization;

using ME.Ut;
using ME.Html;
using ME.Http;
using ME.MarketServer;


namespace ME.Internet
{
	public class Webxx
	{
		/// <summary>
		/// Called once per loaded page with the page URL and its HTML text; passing null skips it.
		/// </summary>
		public delegate void	TestFunction(string strURL, string strHTML);


		/// <summary>
		/// Credentials handed to Connector.GetWebFileListXML. They read the server account and
		/// password from settings on each access, always report not logged in, and LoginIfNecessary
		/// always returns false.
		/// </summary>
		private class LocalSecurity : ME.Misc.Security
		{
			public string UserName { get { return Settings.Manager.ServerUcet; } }
			public string Password { get { return Settings.Manager.ServerHeslo; } }
			public bool IsLoggedIn { get { return false; } }

			public		bool	LoginIfNecessary()  { return false; }
		}
		private string						strDomain =				null;		// root of the web site
		private bool						bDownloadImages =		true;
		/// <summary>
		/// Pages keyed by completed URL, internal and external alike; RegisterPage adds entries and
		/// LoadAll walks them.
		/// </summary>
		private SortedList					arrWebPages =			new SortedList();
		/// <summary>
		/// Analyzed HTML pages keyed by CrcSums through CrcSumsComparer, so two URLs with the same
		/// checksums count once in PagesCount.
		/// </summary>
		private SortedList					arrProcessedPages =		new SortedList(new CrcSumsComparer());
		/// <summary>
		/// Images keyed by the purified full source URL, so an image met on many pages is stored
		/// once.
		/// </summary>
		private SortedList					arrImages =				new SortedList();
		/// <summary>
		/// Page URL mapped to the numeric ID found in a counter link, filled by TestPage.
		/// </summary>
		public  SortedList					arrToplistID =			new SortedList();
		public  SortedList					arrNavrcholuID =		new SortedList();
		/// <summary>
		/// Set when the ID part of a counter link is not all digits; that link is then skipped.
		/// </summary>
		public  bool						bWrongNumberFormatToplist =		false;
		public  bool						bWrongNumberFormatNavrcholu =	false;

		public Webxx()
		{
		}

		public void LoadFromInternet(string strDomain, bool bDownloadImages, int nExpirationDays)
		{
			LoadFromInternetAndTest(strDomain, bDownloadImages, nExpirationDays, null);
		}

		/// <summary>
		/// Returns false only when the server refuses access and the rights request fails; any
		/// other error message throws.
		/// </summary>
		public bool LoadFromServerAndTest(string strDomain, bool bDownloadImages, Webxx.TestFunction fun)
		{
			strDomain = strDomain.Trim();
			if (Ut.Text.IsEmpty(strDomain)) throw new System.ArgumentException();

			this.strDomain =		 strDomain;
			this.bDownloadImages =	 bDownloadImages;

			arrWebPages.Clear();
			arrImages.Clear();
			arrProcessedPages.Clear();

			RegisterPage(strDomain, "");
			return LoadAllFromServer(fun);
		}

		public void LoadFromInternetAndTest(string strDomain, bool bDownloadImages, int nExpirationDays, Webxx.TestFunction fun)
		{
			strDomain = strDomain.Trim();
			if (Ut.Text.IsEmpty(strDomain)) throw new System.ArgumentException();

			this.strDomain = strDomain;
			this.bDownloadImages = bDownloadImages;

			arrWebPages.Clear();
			arrImages.Clear();
			arrProcessedPages.Clear();

			// The lists were just cleared, so the root is the only registered page and the crawl
			// starts there.
			RegisterPage(strDomain, "");
			LoadAll(nExpirationDays, fun);
		}
		
		public int PagesCount
		{
			get { return arrProcessedPages.Count; }
		}

		public int ImagesCount
		{
			get 
			{
				// Sum of four per-extension counts; sources with any other extension, such as
				// .asp, are not counted.
				return GetImagesCount(".jpeg") + GetImagesCount(".jpg") + GetImagesCount(".png") + GetImagesCount(".gif");
			}
		}

		/// <summary>
		/// Counts distinct image sources with the given extension, comparing each source from its
		/// domain onward; a file named nic.png is never counted.
		/// </summary>
		public int GetImagesCount(string strImageExt)
		{
			SortedList		list = new SortedList();
			Debug.WriteLine("\n*** START ***");

			foreach (System.Collections.DictionaryEntry entry in this.arrImages)
			{
				string		strExt;
				WebImage	image = entry.Value as WebImage;
				strExt = System.IO.Path.GetExtension(image.strImgSrc);
				if (Text.EqualNoCase(strImageExt, strExt))
				{
					string		strDomain = File.GetDomain(image.strImgSrc);
					if (Text.IndexOfNoCase("www.", strDomain) == 0) strDomain = strDomain.Substring(4);

					int			nDomainPos = image.strImgSrc.IndexOf(strDomain);
					string		strShortImgSrc = image.strImgSrc.Substring(nDomainPos);
					string		strName = System.IO.Path.GetFileName(strShortImgSrc);
					if (strName == "nic.png")
					{
						continue;
					}

					if (!list.ContainsKey(strShortImgSrc))
					{
						list.Add(strShortImgSrc, null);
						Debug.WriteLine(strShortImgSrc);
					}
				}
			}
			Debug.WriteLine("\n*** END ***\n");
			return list.Count;
		}

		/// <summary>
		/// Gets the site's file list from the market server, prefetches each .html file through a
		/// MultiLoader and tests pages in the order they finish loading.
		/// </summary>
		private bool LoadAllFromServer(Webxx.TestFunction fun)
		{
			Webxx.LocalSecurity		sec = new LocalSecurity();
			XmlDocument				xmlList = Connector.GetWebFileListXML(sec, this.strDomain);
			string					strResult = Xml.GetFirstElementText(xmlList, "/data/result");
			// A result of 1 marks an error answer; one specific message leads to a rights request
			// and a second list fetch, and every other message throws.
			if (strResult == "1")
			{
				string	strMessage = Xml.GetFirstElementText(xmlList, "/data/message");
				switch (strMessage)
				{
					case "Přístup odepřen":
						bool	bSet = Connector.SetRightsForWeb(Settings.Manager.ServerUcet, 
																 Settings.Manager.ServerHeslo, this.strDomain, "Pavel Vzorek");
						if (bSet)
						{
							xmlList = Connector.GetWebFileListXML(sec, this.strDomain);
							break;
						}
						return false;
					default:
						throw new System.Exception("Neznámý důvod: " + strMessage);
				}
			}

			SortedList				arrFileTickets = GetFileTicketList(xmlList);

			MultiLoader				loader = new MultiLoader();
			foreach (System.Collections.DictionaryEntry entry in arrFileTickets)
			{
				string				strFileName = entry.Key as string;
				string				strExt = System.IO.Path.GetExtension(strFileName);

				// Only .html is queued; .htm and every other extension are skipped.
				switch (Text.ToLower(strExt))
				{
					case ".html":
						loader.Prefetch(File.CompleteURL(strFileName, File.GetURLWithHttpAndWww(this.strDomain), ProtocolType.HTTP));
						break;
					default:
						continue;
				}
			}
			
			while (true)
			{
				UrlContent			content;
				if (!loader.GetNextFinished(out content)) break;

				Doc						doc = Loader.GetHTMLDocument(content);
				TestPage(doc);
				if (fun != null)
				{
					int					nUsedCodePage;
					string				strHTML = Loader.GetHTMLInString(content, out nUsedCodePage);
					// The callback is skipped when the HTML text cannot be obtained.
					if (strHTML != null) fun.Invoke(doc.URL, strHTML);
				}
			}

			return true;
		}

		/// <summary>
		/// Looks for two counter-service URL prefixes, one in a href values and one in img src
		/// values, and stores the digits that follow under the page URL.
		/// </summary>
		private void TestPage(ME.Html.Doc doc)
		{
			string		strURL = doc.URL;

			{
				Element[]	arrLinks = doc.GetAllElementsOfType("a");
				for (int i=0; i<arrLinks.Length; i++)
				{
					Element		link = arrLinks[i];
					string		strHRef = link.GetAttribute("href");
					if (strHRef == null) continue;

					string		strLink = "http://www.toplist.cz/stat/";
					if (!strHRef.StartsWith(strLink)) continue;

					// Everything after the prefix must be digits: prefix plus 12345 stores 12345,
					// while a trailing slash or query sets the flag and skips the link.
					string		strID = strHRef.Substring(strLink.Length);
					if (!Text.ContainsJustDigits(strID))
					{
						bWrongNumberFormatToplist = true;
						continue;
					}
					int			nID = System.Convert.ToInt32(strID);
					// At most one such link is expected per page; in release builds the assert is
					// gone and a later link overwrites the earlier ID.
					Debug.Assert(arrToplistID[strURL] == null);
					arrToplistID[strURL] = nID;
				}
			}

			{
				Element[]	arrLinks = doc.GetAllElementsOfType("img");
				for (int i=0; i<arrLinks.Length; i++)
				{
					Element		link = arrLinks[i];
					string		strSrc = link.GetAttribute("src");
					if (strSrc == null) continue;

					string		strLink = "http://c1.navrcholu.cz/hit?site=";
					if (!strSrc.StartsWith(strLink)) continue;
					// With a ';' at index 37 and a 32-character prefix, 5 digits are read. A missing
					// ';' gives IndexOf -1, a negative length, and the image is skipped.
					int			nIDLength = strSrc.IndexOf(';') - strLink.Length;
					if (nIDLength <= 0) continue;

					string		strID = strSrc.Substring(strLink.Length, nIDLength);

					if (!Text.ContainsJustDigits(strID))
					{
						bWrongNumberFormatNavrcholu = true;
						continue;
					}

					int			nID = System.Convert.ToInt32(strID);
					Debug.Assert(arrNavrcholuID[strURL] == null);
					arrNavrcholuID[strURL] = nID;
				}
			}
		}

		/// <summary>
		/// Maps each file element's path, lower-cased and purified, to its FileTicket;
		/// SortedList.Add throws if two paths give the same key.
		/// </summary>
		public static SortedList GetFileTicketList(XmlDocument xmlList)
		{
			SortedList		list = new SortedList();
			XPathNodeIterator		files = Xml.GetNodes(xmlList, "//data/serverfiles/file");
			while (files.MoveNext())
			{
				XmlElement			elem = Xml.GetElementFromIter(files);

				FileTicket			file = new FileTicket();
				InitFileTicketFromXml(file, elem);

				// The path is lowered both before and after PurifyPath, so the key is lower case
				// whatever PurifyPath returns.
				string				strPath = file.Path.ToLower();
				strPath = File.PurifyPath(strPath);
				strPath = strPath.ToLower();

				list.Add(strPath, file);
			}
			return list;
		}

		private static void InitFileTicketFromXml(FileTicket file, XmlElement elem)
		{
			string		strPath = elem.GetAttribute("path");
			string		strSize = elem.GetAttribute("size");
			string		strMod =  elem.GetAttribute("modified");
			string		strCrea = elem.GetAttribute("created");
			string		strAtr =  elem.GetAttribute("attrib");
			// Dates are parsed with the English culture, so the result does not depend on the
			// machine's current locale.
			CultureInfo	enus = CultureInfo.CreateSpecificCulture("en");

			long		lSize = System.Convert.ToInt64(strSize);
			System.DateTime	dModified = System.Convert.ToDateTime(strMod, enus);
			System.DateTime	dCreated = System.Convert.ToDateTime(strCrea, enus);

			// The attrib value is taken as a numeric FileAttributes flag set; a non-numeric size,
			// date or attrib makes Convert throw.
			System.IO.FileAttributes atr = (System.IO.FileAttributes)System.Convert.ToInt32(strAtr);

			file.InitByExternalFileName(strPath, lSize, dCreated, dModified, atr);
		}


		/// <summary>
		/// Analyzes the first internal, unanalyzed page found in arrWebPages, then starts the scan
		/// over; it ends when a full pass finds no such page.
		/// </summary>
		private void LoadAll(int nExpirationDays, Webxx.TestFunction fun)
		{
			bool		bCycle = true;
			int			nCount = 0;

			// primary loading
			while (bCycle)
			{
				bCycle = false;

				foreach (System.Collections.DictionaryEntry entry in arrWebPages)
				{
					WebPage		page = entry.Value as WebPage;
					if (!page.Analyzed && !page.External)
					{
						Debug.WriteLine("Strana :" + nCount + " - " + page.URL);
						nCount++;

						AnalyzePage(page, nExpirationDays, fun);
						bCycle = true;
						// The foreach must be left here because AnalyzePage may have added to
						// arrWebPages, and a SortedList enumerator fails after the list changes.
						break;
					}
				}
			}

			// load images
			if (bDownloadImages)
			{
				foreach (System.Collections.DictionaryEntry entry in arrImages)
				{
					WebImage	image = entry.Value as WebImage;
					if (!image.bDownloaded)
					{
						Debug.Assert(false, "FAKE - not implemented");
					}
				}
			}
		}

		/// <summary>
		/// Fetches the page through WebPage.Analyze, hands the source to the callback, records HTML
		/// pages by checksum, then registers links and images relative to the page's directory; a
		/// null source stops all of this.
		/// </summary>
		private void AnalyzePage(WebPage page, int nExpirationDays, Webxx.TestFunction fun)
		{
			string		strSource = page.Analyze(nExpirationDays);

			// test procedura, ktera se spusti zvlast pro kazdou stranu
			if (strSource == null) return;
			if (fun != null)
			{
				fun.Invoke(page.URL, strSource);
			}

			switch (Text.ToLower(page.ContentType))
			{
				case "text/html":
					// A page whose checksums match a recorded page is not added again.
					if (!arrProcessedPages.ContainsKey(page.CrcSums)) arrProcessedPages.Add(page.CrcSums, page);
					break;
				case "text/css":
					break;
			}

			// register sub pages
			string		strDirectory = File.GetDirectoryName(page.URL);
			foreach (string strURL in page.ArrHRef)
			{
				RegisterPage(strURL, strDirectory);
			}
						
			// register images
			foreach (WebImage image in page.ArrImages)
			{
				RegisterImage(image, strDirectory); // strURL contained in WebImage class
			}
		}

		/// <summary>
		/// Fills in the absolute path if it is missing, completes the source into a full URL and
		/// stores the image under its purified URL unless it is already there; exceptions only go
		/// to debug output.
		/// </summary>
		private void RegisterImage(WebImage image, string strBase)
		{
			try
			{
				if (image.strAbsolutePath == null)
				{
					image.strAbsolutePath = File.MakeAbsolutePath(strBase, image.strImgSrc);
				}

				image.strImgSrc = File.CompleteURL(image.strImgSrc, strBase, ProtocolType.HTTP);
				string		strLocalPath = File.PurifyPath(image.strImgSrc);
				if (!arrImages.ContainsKey(strLocalPath))
				{
					arrImages.Add(strLocalPath, image);
				
					string		strOnly = File.GetURLWithoutParams(image.strImgSrc);
					string		strExt = System.IO.Path.GetExtension(strOnly);
					switch (Text.ToLower(strExt))
					{
						case ".jpg":
						case ".jpeg":
						case ".png":
						case ".gif":
						case ".asp":
							break;
					}
				}
			}
			catch (System.Exception ex) { Debug.WriteLine(ex); }
		}

		/// <summary>
		/// Drops mailto links, completes the URL against strBase, cuts the fragment, sends image
		/// extensions to RegisterImage and adds any other new URL as a WebPage.
		/// </summary>
		private void RegisterPage(string strURL, string strBase)
		{
			try
			{
				// Only a trailing occurrence is removed, so the page with and without this
				// parameter maps to one key.
				if (strURL.EndsWith("&bez_zahlavi=1"))
				{
					strURL = strURL.Replace("&bez_zahlavi=1", "");
				}

				if (strURL.IndexOf("mailto:") >=0) return;
				if (strURL.IndexOf("http:") > 0)
				{
					Debug.Assert(false);
				}

				ProtocolType	pt = File.GetProtocolType(strURL);
				if (pt == ProtocolType.MAILTO) Debug.Assert(false);
				strURL = File.CompleteURL(strURL, strBase, ProtocolType.HTTP);

				// remove hash (point in html file)
				int					iHash = strURL.IndexOf('#');
				if (iHash > 0)
				{
					strURL = strURL.Substring(0, iHash);
				}

				// extension
				string				strOnly = File.GetURLWithoutParams(strURL);
				string				strExt = Text.ToLower(System.IO.Path.GetExtension(strOnly));

			
				// image
				switch (Text.ToLower(strExt))
				{
					case ".jpg":
					case ".jpeg":
					case ".gif":
					case ".png":
						WebImage	image = new WebImage();
						image.strImgSrc = strURL;
						RegisterImage(image, strBase);
						// Image URLs never enter arrWebPages.
						return;
				}

				// test zda stranka jiz neni v seznamu
				if (arrWebPages[strURL] != null) return;

				// stranka
				try
				{
					// External pages stay in the list, but LoadAll never analyzes them.
					bool		bExternal = !File.IsDomainInURL(this.strDomain, strURL);
					WebPage		page = new WebPage(strURL, bExternal);
					arrWebPages.Add(strURL, page);
				}
				catch (System.Exception ex) { Debug.WriteLine(ex.Message); }
			}
			catch (System.Exception ex) { Message.Error(ex); }
		}
	}
}
