/*
 * Crawls one site from a start URL and saves every fetched resource under a target directory.
 * LoadWeb takes finished downloads from a MultiLoader, CopyContent writes each unique body to disk
 * and files it into per-type lists, and the Analyze methods parse HTML, CSS and script so
 * RegisterURL can queue newly found same-domain URLs. When rebuilding, MakeFinePath fills two path
 * maps that SaveXUF stores as NEW-ORIG.XUF. RemakeDir later reloads that file and rewrites links
 * in saved .html pages to relative local paths. The #define keeps this file's Debug calls compiled
 * in.
 */
#define DEBUG
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using ME.Http;
using ME.Ut;
using File = ME.Ut.File;

namespace ME.WebLoader
{
	public class Engine
	{
		#region ProgressReporting
		/// <summary>
		/// Called after each saved item with an estimated percent; returning false ends LoadWeb's
		/// loop.
		/// </summary>
		public delegate bool ProgressReport(UrlContent urlContent, int nPercent);
		#endregion //ProgressReporting

		#region Fields
		string strDomain = null;
		string strTargetDir = null;
		int nExpirationDays = 1;
		SortedList		arrPages		= new SortedList(new CrcSumsComparer());
		SortedList		arrImages		= new SortedList();
		/// <summary>
		/// Every normalized URL RegisterURL has seen, so none is queued twice; its count is the
		/// done side of the progress estimate.
		/// </summary>
		SortedList		arrRegisteredURL = new SortedList();
		/// <summary>
		/// Off-domain URLs found in pages, stored with null values and never fetched.
		/// </summary>
		SortedList		arrExternalPages = new SortedList();
		/// <summary>
		/// Every item downloaded without an exception, including ones later skipped as duplicates.
		/// </summary>
		System.Collections.ArrayList arrContent = new ArrayList();
		/// <summary>
		/// 64-bit CRC of each written body to its relative path, used to skip byte-identical
		/// content under another URL.
		/// </summary>
		SortedList arrCRC = new SortedList();

		/// <summary>
		/// Report lists, null until Clear calls ResetLists; keys are response URLs, values the
		/// requested URLs.
		/// </summary>
		SortedList arrHTML = null;
		SortedList arrPHP  = null;
		SortedList arrASP  = null;
		SortedList arrOtherPages = null;
		SortedList arrJPEG = null;
		SortedList arrGIF  = null;
		SortedList arrPNG  = null;
		SortedList arrBMP  = null;
		SortedList arrCSS  = null;
		SortedList arrJS   = null;
		SortedList arrXML  = null;
		SortedList arrRTF  = null;
		SortedList arrOthers = null;

		MultiLoader loader = new MultiLoader();
		/// <summary>
		/// Lowercased decoded original path to local path, and lowercased local path back to the
		/// original, so lookups ignore case.
		/// </summary>
		SortedList arrOrigNewPath = null;
		SortedList arrNewOrigPath = null;
		#endregion //Fields

		#region Functions and methods
		/// <summary>
		/// Default constructor
		/// </summary>
		public Engine ()
		{
		}
		#region LoadWeb

		/// <summary>
		/// Clears state, queues the start URL and loops over finished downloads until the loader
		/// has none or the callback refuses. Written items are parsed, and the links they yield are
		/// fetched in later rounds of the same loop.
		/// </summary>
		public void LoadWeb (string strDomain, string strURL, string strTargetDir, int nExpirationDays, 
			bool bRebuildToLocalWeb, ProgressReport progress)
		{
			if (Text.IsEmpty(strTargetDir))
				throw new Exception("Není nastavena cílová složka");

			// Clear nulls the domain and target directory, so it must run before they are stored.
			Clear();

			this.strDomain = strDomain;
			this.strTargetDir = strTargetDir;
			this.nExpirationDays = nExpirationDays;
			// Clear leaves the loader null, so a new one is needed before Prefetch.
			loader = new MultiLoader();

			File.UpdateProtocol(ref strURL);
			loader.Prefetch(strURL, false, null);
			int nCounter = 1;
			while (true) 
			{
				try 
				{
					UrlContent	urlContent;
					if (!loader.GetNextFinished(out urlContent)) 
					{
						break;
					}
					// Failed downloads are neither saved nor analyzed; continue skips the
					// increment at the bottom, hence this one.
					if (urlContent.Exception != null)
					{
						nCounter ++;
						continue;
					}
					arrContent.Add (urlContent);
					bool bSuccessCopy = this.CopyContent(urlContent, bRebuildToLocalWeb, true);

					if (progress != null) 
					{
						int		nPercent = 0;
						int		nWaiting = loader.WaitingCount;
						int		nCount = this.arrRegisteredURL.Count;

						// The floor of 50 keeps early estimates low: 30 registered and 10 waiting
						// give 100*30/(50+30) = 37 percent.
						if (nWaiting < 50)
							nWaiting = 50;

						nPercent = 100*nCount / (nWaiting + nCount);

						string	strInfo = "Staženo souborů: " + nCounter;

						if (!progress(urlContent, nPercent)) 
						{
							break;
						}
					}
					// Only written content is analyzed, so CRC duplicates and paths outside the
					// target add no links.
					if (bSuccessCopy) 
					{
						switch (Text.ToLower(urlContent.PureContentType))
						{
							case "text/html":
								AnalyzeHtmlPage(urlContent);
								break;
							case "text/css":
								AnalyzeCss(urlContent);
								break;
							case "application/x-javascript":
								AnalyzeJs(urlContent);
								break;
							case "image/gif":
							case "image/jpeg":
							case "image/png":
							case "image/bmp":
							case "text/xml":
							case "text/rtf":
							case "image/x-icon":
							case "audio/midi":
							case "audio/mid":
							case "application/pdf":
							case "application/msword":
							case "application/x-shockwave-flash":
							case "application/x-zip-compressed":
								break;
							default:
								Debug.WriteLine("Neznámý typ: " + urlContent.PureContentType);
								break;
						}
					}
				}
				catch (Exception ex) 
				{
					Debug.WriteLine (ex.Message);
				}
				nCounter ++;
			}
			// The map file lands in the target directory, where RemakeDir looks for it.
			if (bRebuildToLocalWeb)
				this.SaveXUF(File.JoinPaths(strTargetDir, "NEW-ORIG.XUF"));
		}
		#endregion //LoadWeb

		#region RemakeDir
		/// <summary>
		/// Rewrites links in a saved site folder using the map from a rebuilding LoadWeb; the
		/// trailing separator lets RemakeHtml cut this prefix off file paths.
		/// </summary>
		public void RemakeDir (string strDir, string strDomain)
		{
			this.strTargetDir = strDir;
			if (!strTargetDir.EndsWith("/") && !strTargetDir.EndsWith("\\"))
				strTargetDir += Path.DirectorySeparatorChar;
			this.strDomain = strDomain;
			// strDir je složka webu (cílová složka LoadWeb + doména), mapa leží v cílové složce nad ní
			LoadXUF(File.JoinPaths(Path.GetDirectoryName(strTargetDir.TrimEnd('/', '\\')), "NEW-ORIG.XUF"));
			// Depth -1 gives files directly in strDir depth 0, so no ../ prefix.
			RemakeDir(strDir, -1);
		}
		#endregion //RemakeDir

		#region CreateHtmlOutput
		/// <summary>
		/// The lists are null until a LoadWeb has run Clear, so calling this first throws.
		/// </summary>
		public string CreateHtmlOutput()
		{
			Html.Writer		wr = new Html.Writer();
			wr.StartDocument();
			int	nAllPagesCount = arrHTML.Count + arrASP.Count + arrPHP.Count + arrOtherPages.Count;
			int nTotalImagesCount = arrJPEG.Count + arrGIF.Count + arrPNG.Count + arrBMP.Count;
			int nAllOtherCount = arrCSS.Count + arrJS.Count + arrXML.Count + arrRTF.Count + arrOthers.Count;
			wr.WriteH2("STRÁNKY CELKEM - " + nAllPagesCount);
			if (arrHTML.Count > 0)
				GenerateOutputTable(arrHTML, "HTML stránky", wr);
			if (arrASP.Count > 0)
				GenerateOutputTable(arrASP, "ASP stránky", wr);
			if (arrPHP.Count > 0)
				GenerateOutputTable(arrPHP, "PHP stránky", wr);
			if (arrOtherPages.Count > 0)
				GenerateOutputTable(arrOtherPages, "Jiné stránky", wr);
			wr.WriteH2("OBRÁZKY CELKEM - " + nTotalImagesCount);
			if (arrJPEG.Count > 0)
				GenerateOutputTable(arrJPEG, "JPEG obrázky", wr);
			if (arrGIF.Count > 0)
				GenerateOutputTable(arrGIF, "GIF obrázky", wr);
			if (arrPNG.Count > 0)
				GenerateOutputTable(arrPNG, "PNG obrázky", wr);
			if (arrBMP.Count > 0)
				GenerateOutputTable(arrBMP, "BMP obrázky", wr);
			wr.WriteH2("OSTATNÍ CELKEM - " + nAllOtherCount);
			if (arrCSS.Count > 0)
				GenerateOutputTable(arrCSS, "CSS soubory", wr);
			if (arrJS.Count > 0)
				GenerateOutputTable(arrJS, "JavaScript soubory", wr);
			if (arrXML.Count > 0)
				GenerateOutputTable(arrXML, "XML soubory", wr);
			if (arrRTF.Count > 0)
				GenerateOutputTable(arrRTF, "RTF soubory", wr);
			if (arrOthers.Count > 0)
				GenerateOutputTable(arrOthers, "Jiné soubory", wr);
			return wr.FinishDocument();
		}
		/// <summary>
		/// Only the key URLs are listed, each as both link target and text.
		/// </summary>
		void GenerateOutputTable(SortedList arrURL, string strNazev, Html.Writer wr)
		{
			wr.WriteH2(strNazev + " - " + arrURL.Count);
			wr.TableStart();
			foreach (DictionaryEntry entry in arrURL)
			{
				string strURL = entry.Key as string;
				string	strLink = "<a href=\"" + strURL + "\">" + strURL + "</a>";
				wr.TableAddRow(new object[] { strLink });
			}
			wr.TableFinish();
			wr.BR();
		}
		#endregion //CreateHtmlOutput

		#region Private functions
		void ResetLists()
		{
			arrHTML = new SortedList();
			arrCSS = new SortedList();
			arrJS  = new SortedList();
			arrXML = new SortedList();
			arrRTF = new SortedList();

			arrPHP = new SortedList();
			arrASP = new SortedList();
			arrOtherPages = new SortedList();

			arrJPEG = new SortedList();
			arrGIF  = new SortedList();
			arrPNG  = new SortedList();
			arrBMP  = new SortedList();
			arrOthers = new SortedList();
		}
		#region SavingLoadingData

		/// <summary>
		/// Each non-empty line is a new and an original path separated by a tab; a later line with
		/// the same lowercased key overwrites an earlier one.
		/// </summary>
		private void LoadXUF (string strPath)
		{
			this.arrNewOrigPath = new SortedList();
			this.arrOrigNewPath = new SortedList();
			string	strXUF = File.ReadWholeFileToString(strPath);
			string[]	arrLines = Text.SplitToLinesNonEmpty(strXUF);
			for(int i = 0; i < arrLines.Length; i ++) 
			{
				string	strLine = arrLines[i];
				string[]	arrCols = Text.SplitToSectionsStr(strLine, '\t');
				Debug.Assert(arrCols.Length == 2);
				string	strNew = File.DecodeWebPath(arrCols[0]);
				string	strOrig = File.DecodeWebPath(arrCols[1]);
				this.arrNewOrigPath[strNew.ToLower()] = strOrig;
				this.arrOrigNewPath[strOrig.ToLower()] = strNew;
			}
		}
		/// <summary>
		/// Lines come out in sorted key order, with the new path in its lowercased key form.
		/// </summary>
		private void SaveXUF (string strPath)
		{
			string strData = "";
			foreach (DictionaryEntry entry in this.arrNewOrigPath)
			{
				string	strNew = entry.Key as string;
				string	strOrig = entry.Value as string;
				strData += strNew + "\t" + strOrig + "\r\n";
			}
			File.WriteToFile(strPath, strData);
		}

		#endregion //SavingLoadingData

		#region RemakeDir
		/// <summary>
		/// Files go before subdirectories, each level one deeper than its parent.
		/// </summary>
		private void RemakeDir(string strDir, int nDepth) 
		{
			string[] arrPaths = Directory.GetFiles(strDir);
			foreach (string strPath in arrPaths)
			{
				RemakeFile(strPath, nDepth + 1);
			}
			string[] arrDirs = Directory.GetDirectories(strDir);
			foreach (string strPath in arrDirs)
			{
				RemakeDir(strPath, nDepth + 1);
			}

		}
		/// <summary>
		/// Only .html files in any case are rewritten; .htm and everything else stay as saved.
		/// </summary>
		void RemakeFile(string strPath, int nDepth)
		{
			switch (Path.GetExtension(strPath).ToLower())
			{
				case (".html"):
					RemakeHtml(strPath, nDepth);
					break;
			}
		}
		void RemakeHtml (string strPath, int nDepth) 
		{
			Html.Doc doc = new Html.Doc();
			doc.LoadFromFile(strPath);
			Debug.Assert(strPath.StartsWith(strTargetDir));
			// E.g. target C:\out\example.com\ and file C:\out\example.com\sklad\a.html give sklad,
			// the folder links resolve against.
			string	strRelDir = strPath.Substring(strTargetDir.Length);
			strRelDir = Path.GetDirectoryName(strRelDir);
			string	strBaseDir = "";
			// Depth 2 gives ../../; used only by the stylesheet imports below.
			for (int i = 0; i < nDepth; i ++) 
			{
				strBaseDir += "../";
			}

			Html.Element[] arrElms = doc.GetAllElementsOfType("meta");
			foreach (Html.Element elm in arrElms) 
			{
				string		strHTTPEquiv = elm.GetAttribute("http-equiv");
				if (strHTTPEquiv != null && strHTTPEquiv.ToLower() == "content-type") 
				{
					elm.SetAttribute("content", "text/html; charset=UTF-8");
				}
			}
			arrElms = doc.AllElements;
			foreach (Html.Element elm in arrElms) 
			{
				string		strSRC = elm.GetAttribute("src");
				if (strSRC != null) 
				{
					strSRC = MakeFineHRef(strSRC, strDomain, strRelDir);
					elm.SetAttribute("src", strSRC);
				}
				string		strHRef = elm.GetAttribute("href");
				if (strHRef != null && !strHRef.StartsWith("javascript:")) 
				{
					strHRef = MakeFineHRef(strHRef, strDomain, strRelDir);
					elm.SetAttribute("href", strHRef);
				}
			}

			arrElms = doc.GetAllElementsOfType("style");
			foreach (Html.Element elm in arrElms) 
			{
				string	strInnerHTML = elm.InnerHTML;
				string	strFormat = "\"" + strBaseDir + "css/format.css\";";
				string	strBoxes = "\"" + strBaseDir + "css/boxes.css\";";

				// At depth 1, "/css/format.css" becomes "../css/format.css".
				strInnerHTML = strInnerHTML.Replace("\"/css/format.css\";", strFormat);
				strInnerHTML = strInnerHTML.Replace("\"/css/boxes.css\";", strBoxes);
				elm.InnerText = strInnerHTML;
			}

			File.WriteToFile(strPath, doc.OuterHTML);
		}

		string MakeFineHRef (string strHRef, string strDomain, string strBaseDir)
		{
			if (Text.IsEmpty(strHRef))
				return strHRef;
			strHRef = strHRef.Replace('\\', '/');
			strBaseDir = strBaseDir.Replace('\\', '/');
			if (!strBaseDir.StartsWith("/"))
				strBaseDir = "/" + strBaseDir;
			// Relative references resolve against the page folder; ones starting with / stay
			// root-absolute.
			if (File.GetProtocolType(strHRef) == ProtocolType.Unknown && !strHRef.StartsWith("/")) 
			{
				strHRef = File.JoinPaths(strBaseDir, strHRef);
			}

			// Anything still without a protocol is taken as http on strDomain.
			if (File.GetProtocolType(strHRef) == ProtocolType.Unknown) 
			{
				strHRef = "http://" + strDomain + strHRef;
			}

			string	strRefDomain = File.GetDomain(strHRef);
			if (!Text.EqualNoCase(strRefDomain, strDomain))
				return strHRef;
			// tady od teď je úplné URL na našem domainu

			strHRef = File.RemoveURLPrefix(strHRef);
			// tady je hRef už defacto relativní path vůči doméně
			if (strHRef == strDomain) 
			{
				strHRef += "/index.html";
			}
			else if (strHRef == strDomain + "/") 
			{
				strHRef += "index.html";
			}
			string	strAnchor = "";
			// E.g. a.html#top is looked up as a.html.
			int nHashPos = strHRef.IndexOf('#');
			if (nHashPos >= 0) 
			{
				strAnchor = strHRef.Substring(nHashPos);
				strHRef = strHRef.Substring(0, nHashPos);
			}
	
			// anchor se uchová a přidá na konec zpracovaného linku

			// case insensitive je to tady nutno hledat, dekódované jako v MakeFinePath
			string	strNewPath = (string) arrOrigNewPath[File.DecodeWebPath(strHRef).ToLower()];
			if (strNewPath != null)
				strHRef = strNewPath;
			else 
			{
				Debug.WriteLine("*** Nenalezeno: " + strHRef);
			}

			// nHashPos now holds the domain position; what follows it is the domain-relative path,
			// e.g. /sklad/img/a.gif.
			nHashPos = strHRef.IndexOf(strDomain);
			Debug.Assert(nHashPos >= 0);
			string	strURL = strHRef.Substring(nHashPos + strDomain.Length);
			strHRef = MakeRelativeToDir(strURL, strBaseDir);
			// tady je relativní URL k nalezení stránky ve složce strDir

			strHRef += strAnchor;
			strHRef = strHRef.Replace('\\', '/');
			return strHRef;
		}
		/// <summary>
		/// Inside the folder the prefix is cut: /sklad/kalkulator.html from /sklad gives
		/// kalkulator.html. Otherwise one ../ is added per / in strBaseDir: /js/mathobj.js from
		/// /sklad gives ../js/mathobj.js.
		/// </summary>
		string MakeRelativeToDir(string strURL, string strBaseDir)
		{
			// dostali jsme např. ".../js/mathobj.js", vrátíme relativní od /js
			// dostali jsme např. ".../sklad/kalkulator.html", vrátíme relativní od /sklad
			if (strURL.StartsWith(strBaseDir)) 
			{
				// /skladx/a.html is not inside /sklad, but a base ending in /, such as the root,
				// contains everything below it.
				if (strURL.Length == strBaseDir.Length
					|| strURL[strBaseDir.Length] == '/' 
					|| strBaseDir.EndsWith("/")) 
				{
					strURL = strURL.Substring(strBaseDir.Length);
					if (strURL.StartsWith("/"))
						strURL = strURL.Substring(1); // relativní od URL adresáře k souboru
					return strURL;
				}
			}

			int	nDepth = Text.CountChars(strBaseDir, '/');
			string	strBaseUp = "";
			for (int i = 0; i < nDepth; i ++) 
			{
				strBaseUp += "../";
			}
			if (nDepth > 0 && strURL.StartsWith("/"))
				strURL = strURL.Substring(1); // relativní od URL adresáře k souboru
			strURL = strBaseUp + strURL;
			return strURL;
		}
		#endregion //RemakeDir

		#region Path/Fine/Copy/Static

		/// <summary>
		/// Decodes the URL, turns characters invalid in paths into -, and forces the extension to
		/// fit the content type: a.htm becomes a.html, photo.jpeg stays, a.php served as HTML
		/// becomes a.php.html.
		/// </summary>
		string MakeFinePath(string strURLOrig, string strContentType)
		{
			strURLOrig = File.DecodeWebPath(strURLOrig);
			string	strFineURL = strURLOrig;
			char[]	arrInvalidChars = Path.InvalidPathChars;
			foreach (char ch in arrInvalidChars) 
			{
				strFineURL = strFineURL.Replace(ch, '-');
			}

			// tady máme odstraněné neplatné znaky a dekódované pokud šlo
			string	strOkExt = GetCorrectExt(strContentType);
			string	strFileExt = Path.GetExtension(strFineURL).ToLower();
			if (strFileExt == null || strFileExt != strOkExt) 
			{
				// je nutné opravit příponu
				if (strFileExt == ".htm" && strOkExt == ".html")
					strFineURL += "l"; // jen o jedno písmenko chybí
				else if (strFileExt == ".jpeg" && strOkExt == ".jpg")
					strFineURL = strFineURL; // tady nemá nic dělat
				else 
					strFineURL += strOkExt; // na konce požadovaný typ
			}

			// A repeat must yield the same path. SortedList.Add throws on a duplicate key, so
			// a.htm and a.html, both giving a.html, raise an exception that LoadWeb logs.
			if (arrOrigNewPath.ContainsKey(strURLOrig.ToLower())) 
			{
				Debug.Assert((string)arrOrigNewPath[strURLOrig.ToLower()] == strFineURL);
			}
			else
			{
				arrOrigNewPath.Add(strURLOrig.ToLower(), strFineURL);
				arrNewOrigPath.Add(strFineURL.ToLower(), strURLOrig);
			}
			return strFineURL;
		}
		/// <summary>
		/// Unknown types fail the debug assertion and return ".", so a bare dot is appended.
		/// </summary>
		string GetCorrectExt(string strContentType)
		{
			switch (strContentType.ToLower()) 
			{
				case ("text/html"):
					return ".html";
				case ("text/css"):
					return ".css";
				case ("application/x-javascript"):
					return ".js";
				case ("image/gif"):
					return ".gif";
				case ("image/jpeg"):
					return ".jpg";
				case ("image/png"):
					return ".png";
				case ("image/bmp"):
					return ".bmp";
				case ("image/x-icon"):
					return ".ico";
				case ("text/xml"):
					return ".xml";
				case ("text/rtf"):
					return ".rtf";
				case ("audio/midi"):
					return ".mid";
				case ("audio/mid"):
					return ".mid";
				case ("application/pdf"):
					return ".pdf";
                case ("application/msword"):
					return ".doc";
				case ("application/x-shockwave-flash"):
					return ".swf";
				case ("application/x-zip-compressed"):
					return ".zip";
			default:
				System.Diagnostics.Debug.Assert(false, "Neznámý typ: " + strContentType);
				return ".";
			}
		}

		/// <summary>
		/// Files an item under its response URL with the requested URL as value; a repeated key
		/// overwrites. Pages split by the extension of the path without parameters, so
		/// shop.php?id=1 goes to the PHP list.
		/// </summary>
		void RegisterPageURL(UrlContent urlContent) 
		{
			string	strURL = urlContent.ResponseUri.AbsoluteUri;
			if (Text.IsEmpty(strURL))
				strURL = urlContent.URL;
			switch (Text.ToLower(urlContent.PureContentType)) 
			{
				case ("text/html"):
				{
					string	strPath = File.GetURLWithoutParams(strURL);
					string strExt = Path.GetExtension(strPath).ToLower();
					switch (strExt)
					{
						case ".html":
						case ".htm":
							arrHTML[strURL] = urlContent.URL;
							break;
						case ".php":
						case ".php3":
							arrPHP[strURL] = urlContent.URL;
							break;
						case ".asp":
							arrASP[strURL] = urlContent.URL;
							break;
						default:
							arrOtherPages[strURL] = urlContent.URL;
							break;
					}
					break;
				}
				case ("text/css"):
					arrCSS[urlContent.ResponseUri.AbsoluteUri] = urlContent.URL;
					break;
				case ("application/x-javascript"):
					arrJS[urlContent.ResponseUri.AbsoluteUri] = urlContent.URL;
					break;
				case ("image/gif"):
					arrGIF[urlContent.ResponseUri.AbsoluteUri] = urlContent.URL;
					break;
				case ("image/jpeg"):
					arrJPEG[urlContent.ResponseUri.AbsoluteUri] = urlContent.URL;
					break;
				case ("image/png"):
					arrPNG[urlContent.ResponseUri.AbsoluteUri] = urlContent.URL;
					break;
				case ("image/bmp"):
					arrBMP[urlContent.ResponseUri.AbsoluteUri] = urlContent.URL;
					break;
				case ("text/xml"):
					arrXML[urlContent.ResponseUri.AbsoluteUri] = urlContent.URL;
					break;
				case ("text/rtf"):
					arrRTF[urlContent.ResponseUri.AbsoluteUri] = urlContent.URL;
					break;

				case ("image/x-icon"):
				case ("audio/midi"):
				case ("audio/mid"):
				case ("application/pdf"):
                case ("application/msword"):
				case ("application/x-shockwave-flash"):
				case ("application/x-zip-compressed"):
					arrOthers[urlContent.ResponseUri.AbsoluteUri] = urlContent.URL;
					break;

				default:
					Debug.WriteLine("Neznámý typ: " + urlContent.PureContentType);
					break;
			}
		}
		/// <summary>
		/// Returns whether the item was written. The path is the response URL without prefix, with
		/// index.html added for a trailing /; ? becomes a space and the result must stay inside the
		/// target. With bCopyJustUnique, already seen CRCs are skipped and only first copies are
		/// registered.
		/// </summary>
		private bool CopyContent (UrlContent urlContent, bool bRebuildToLocalWeb, bool bCopyJustUnique)
		{
			string strPath = File.RemoveURLPrefix(urlContent.ResponseUri.AbsoluteUri);
			if (strPath.EndsWith("/"))
				strPath += "index.html";

			if (bRebuildToLocalWeb) 
			{
				// The mapping is recorded even if a check below then skips the file.
				strPath = MakeFinePath(strPath, urlContent.PureContentType);
			}

			string		strTarget = File.JoinPaths(strTargetDir, strPath);
			strTarget = RemoveUnallowedChars(strTarget);
			strTarget = File.PurifyPath (strTarget);
			if (!IsInsideTargetDir(strTarget))
				return false;

			byte[]	bytes = urlContent.GetByteData();
			ulong		nCRC = Crc.CalcCrc64(bytes);

			if (bCopyJustUnique) 
			{
				if (arrCRC.ContainsKey(nCRC))
					return false;
				else 
				{
					arrCRC[nCRC] = strPath;
				}
				RegisterPageURL(urlContent);
			}

			File.Delete(strTarget);
			File.WriteToFile(strTarget, bytes);
			return true;
		}
		/// <summary>
		/// Full paths compared case-insensitively against the target with a trailing separator, so
		/// C:\out2\x fails for C:\out; an empty target means the current directory.
		/// </summary>
		private bool IsInsideTargetDir(string strPath)
		{
			string	strBase = Path.GetFullPath(Text.IsEmpty(strTargetDir) ? "." : strTargetDir);
			if (!strBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
				strBase += Path.DirectorySeparatorChar;
			string	strFull = Path.GetFullPath(strPath);
			return strFull.StartsWith(strBase, StringComparison.OrdinalIgnoreCase);
		}
		/// <summary>
		/// Drops the loader, so it must be recreated before use.
		/// </summary>
		private void Clear()
		{
			strDomain = null;
			strTargetDir = null;
			arrPages.Clear();
			arrImages.Clear();
			arrRegisteredURL.Clear();
			arrExternalPages.Clear();
			arrCRC.Clear();
			loader = null;
			this.arrOrigNewPath = new SortedList();
			this.arrNewOrigPath = new SortedList();
			ResetLists();
		}
		/// <summary>
		/// a.php?id=1 is saved as "a.php id=1".
		/// </summary>
		string RemoveUnallowedChars(string strURL)
		{
			strURL = strURL.Replace('?', ' ');
			return strURL;
		}
		#endregion //Path/Fine/Copy/Static
		#region Analyze

		/// <summary>
		/// Skips script URLs and {{Zavinac}}, resolves the rest against strBaseURL and keeps only
		/// HTTP. Fragments are dropped and parameters normalized so variants share a key; new
		/// off-domain URLs are recorded, same-domain ones prefetched.
		/// </summary>
		void RegisterURL(string strURL, string strBaseURL)
		{
			if (strURL.StartsWith("javascript:"))
				return;
			if (strURL.IndexOf("{{Zavinac}}") >= 0)
				return;
			// Every quote is removed, not only the first: 'a.gif' gives a.gif.
			if (strURL.Length > 0 && (strURL[0] == '\'' || strURL[0] == '"')) 
			{
				strURL = strURL.Replace("\"", "");
				strURL = strURL.Replace("'", "");
			}
			strURL = File.CompleteURL(strURL, strBaseURL, ProtocolType.HTTP);

			ProtocolType	protocol = File.GetProtocolType(strURL);
			if (protocol != ProtocolType.HTTP)
				return;
			int nHashPos = strURL.IndexOf('#');
			if (nHashPos > 0) 
			{
				strURL = strURL.Substring(0, nHashPos);
			}

			strURL = UrlBuilder.NormalizeURLParams(strURL);
			if (arrRegisteredURL.ContainsKey(strURL))
				return;
			arrRegisteredURL[strURL] = true;
			if (!File.IsDomainInURL(strDomain, strURL)) 
			{
				arrExternalPages[strURL] = null;
			}
			else 
			{
				loader.Prefetch(strURL, false, null);
			}
		}
		/// <summary>
		/// Registers src, href and background attributes, meta refresh targets, URL-capable style
		/// values, on* handlers and script bodies. The first base element with href overrides the
		/// page directory; an unparsable page throws.
		/// </summary>
		void AnalyzeHtmlPage(UrlContent urlContent)
		{
			Debug.WriteLine(urlContent.URL);

			Html.Doc doc = Loader.GetHTMLDocument(urlContent);
			if (doc == null)
				throw new Exception("Nelze načíst URL " + urlContent.URL);

			string strBaseURL = File.GetDirectoryName(urlContent.ResponseUri.AbsoluteUri);
			Html.Element[]		arrElms = doc.GetAllElementsOfType("base");
			foreach (Html.Element elm in arrElms) 
			{
				string	strHRef = elm.GetAttribute("href");
				if (strHRef != null) 
				{
					strBaseURL = strHRef;
					break;
				}
			}
			arrElms = doc.AllElements;
			foreach (Html.Element elm in arrElms) 
			{
				string	strSRC = elm.GetAttribute("src");
				if (strSRC != null) 
					RegisterURL(strSRC, strBaseURL);

				string		strHRef = elm.GetAttribute("href");
				if (strHRef != null) 
					RegisterURL(strHRef, strBaseURL);

				string	strBackground = elm.GetAttribute("background");
				if (strBackground != null) 
				{
					strBackground = File.PurifyPath(strBackground);
					RegisterURL(strBackground, strBaseURL);
				}

				if (elm.TagName == "meta") 
				{
					if (Text.ToLower(elm.GetAttribute("http-equiv")) == "refresh") 
					{
						string	strContent = elm.GetAttribute("content");
						if (strContent != null) 
						{
							// Only uppercase URL= matches: "5; URL=next.html" registers next.html.
							int		nPos = strContent.IndexOf("URL=");
							if (nPos >= 0) 
							{
								strHRef = strContent.Substring(nPos + 4);
								RegisterURL(strHRef, strBaseURL);
							}
						}
					}
				}

				// zpracuje URL ze styles
				foreach (string strCSSProp in Css.RuleSetInner.CouldContainURL) 
				{
					string	strValue = elm.Style[strCSSProp];
					if (strValue != null && strValue.ToLower() != "none") 
					{
						RegisterURL(strValue, strBaseURL);
					}
				}

				foreach (string strName in elm.AttributeNames) 
				{
					if (strName.StartsWith("on")) 
					{
						string	strScript = elm.GetAttribute(strName);
						AnalyzeScript(strScript, strBaseURL);
					}
				}

				// Scripting
				if (elm.TagName == "script") 
				{
					AnalyzeScript(elm.InnerHTML, strBaseURL);
				}

			}
		}

		/// <summary>
		/// window.open('pop.html') registers pop.html; 'x.html?id=1' ends in .html?id=1 and is
		/// skipped.
		/// </summary>
		private void AnalyzeScript(string strScript, string strBaseURL)
		{
			string[]		arrLines = Text.SplitToLines(strScript);
			foreach (string strLine in arrLines)
			{
				ArrayList	strliLiterals = GetStringLiterals(strLine);
				foreach (string str in strliLiterals)
				{
					int	nDot = str.LastIndexOf('.');
					if (nDot < 0)
						continue;
					string	strExtension = str.Substring(nDot).ToLower();
					switch (strExtension)
					{
						case ".html":
						case ".htm":
						case ".jpg":
						case ".jpeg":
						case ".gif":
						case ".png":
						case ".bmp":
						case ".js":
						case ".swf":
							RegisterURL(str, strBaseURL);
							break;
						default:
							continue;
					}
				}
			}
		}

		/// <summary>
		/// Each literal closes at the next same quote on the line, and an unterminated one ends the
		/// scan. Literals holding a quote are scanned again, so "a 'b.gif' c" yields a 'b.gif' c
		/// and b.gif.
		/// </summary>
		private ArrayList GetStringLiterals (string strLine)
		{
			ArrayList	arr = new ArrayList();
			int		nLength = strLine.Length;
			int		nStartQuote = 0;
			while (nStartQuote < nLength) 
			{
				while (nStartQuote < nLength && strLine[nStartQuote] != '\'' && strLine[nStartQuote] != '"') 
					nStartQuote ++;

				if (nStartQuote >= nLength)
					break;

				int		nEndQuote = strLine.IndexOf(strLine[nStartQuote], nStartQuote + 1);
				if (nEndQuote < 0) 
					break;
				string	strLiteral = strLine.Substring(nStartQuote + 1, nEndQuote - nStartQuote - 1);
				arr.Add(strLiteral);
                if (Text.CountChars(strLiteral, '\'') > 0 || Text.CountChars(strLiteral, '"') > 0) 
				{
					ArrayList	strliLits = GetStringLiterals(strLiteral);
					foreach (string strInner in strliLits)
					{
						arr.Add(strInner);
					}
				}
				nStartQuote = nEndQuote + 1;
			}
			return arr;
		}

		/// <summary>
		/// Its base is the folder of the requested URL, not the response URL used for pages.
		/// </summary>
		void AnalyzeJs(UrlContent urlContent)
		{
			string		strBaseURL = File.GetDirectoryName(urlContent.URL);
			char[]		arrChars = urlContent.InnerEncoding.GetChars(urlContent.GetByteData());
			string		strScript = new string(arrChars);

			AnalyzeScript(strScript, strBaseURL);

		}
		/// <summary>
		/// Each url( span up to the first ), wrapper included, goes through File.PurifyPath to
		/// RegisterURL; an unclosed one ends the scan.
		/// </summary>
		void AnalyzeCss(UrlContent urlContent)
		{
			string		strBaseURL = File.GetDirectoryName(urlContent.URL);
			char[]		arrChars = urlContent.InnerEncoding.GetChars(urlContent.GetByteData());
			string		strCSS = new string(arrChars);
			strCSS = RemoveRemarksFromCSS(strCSS);
			int	nStart = 0;
			while (true) 
			{
				nStart = Text.IndexOfNoCase("url(", strCSS, nStart);
				if (nStart < 0)
					return;
				int		nEnd = strCSS.IndexOf(')', nStart);
				if (nEnd < 0)
					return;
				string		strURL = strCSS.Substring(nStart, nEnd - nStart + 1);
				strURL = File.PurifyPath(strURL);
				RegisterURL(strURL, strBaseURL);
				nStart = nEnd + 1;
			}

		}
		string RemoveRemarksFromCSS(string strCSS)
		{
			while (true) 
			{
				int	 nStart = strCSS.IndexOf("/*");
				if (nStart < 0)
					return strCSS;
				int	 nEnd = strCSS.IndexOf("*/", nStart);
				if (nEnd < 0)
					nEnd = strCSS.Length - 2;
				string	strComment = strCSS.Substring(nStart, nEnd - nStart + 2);
				strCSS = strCSS.Replace(strComment, "");
			}
		}
		#endregion //Analyze
		#endregion //Private functions

		#endregion //Functions and methods
	}
}
