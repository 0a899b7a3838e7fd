using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Diagnostics;

namespace ME.Ut
{
  /// <summary>
  /// Prave jsou v teto tride typicky nastavene implicitni parametry charsetu 
  /// na zapad. Asi je to i nejcastejsi požadavek.
  /// ISO-8859-2 je pro CR 28592
	/// Windows-1250 je 1250
  /// </summary>
  public class File
  {
    /// <summary>
    /// Everything here is static, so no instance is ever made.
    /// </summary>
    private File()
    {
    }
    /// <summary>
    /// Je obecny URL remote (jde o www stranku)?
    /// </summary>
    public static bool IsRemoteFile(string strPath)
    {
      // null neni
      if(strPath == null) return(false);

      if(strPath.StartsWith("http:")
      || strPath.StartsWith("https:")
      || strPath.StartsWith("localhost:"))
      {
        return(true);
      }

      return(false);
    }
    // RemoveURLParam
    public static string RemoveURLParam(string strURL,string strParam)
    {
      string strURLStart = File.GetURLWithoutParams(strURL);
      SortedList arrParams = File.GetURLParams(strURL);
      arrParams.Remove(strParam);

      // The URL is rebuilt from the parsed list, so the remaining parameters come back sorted and
      // encoded anew.
      return(File.MergeURL(strURLStart,arrParams));
    }
    // MergeURL
    public static string MergeURL(string strURL,SortedList arrParams)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append(strURL);
      bool bFirst = true;
      // SortedList orders keys with the default comparer, so the parameters come out sorted by
      // name, not in the original order. Names and values are URL-encoded, as GetURLParams decodes them.
      foreach(DictionaryEntry dicEntry in arrParams)
      {
        if(bFirst) sb.Append('?');
        else sb.Append('&');
        bFirst = false;
        sb.Append(System.Web.HttpUtility.UrlEncode(dicEntry.Key	as string));
        sb.Append('=');
        sb.Append(System.Web.HttpUtility.UrlEncode(dicEntry.Value as string));
      }
      return(sb.ToString());
    }
    // GetSharpEnd
    public static string GetSharpEnd(string strURL)
    {
			int iPos = strURL.IndexOf('#');
      // The returned fragment keeps its '#'. "a.htm#top" gives "#top", and GetPathWithoutSharpEnd
      // gives "a.htm".
      if(iPos >= 0) return(strURL.Substring(iPos));
      else return("");
    }
    // GetPathWithoutSharp
    public static string GetPathWithoutSharpEnd(string strURL)
    {
			int iPos = strURL.IndexOf('#');
      if(iPos >= 0)
      {
        return(strURL.Substring(0,iPos));
      }else
        return(strURL);
    }
    /// <summary>
    /// Nacte cely stream do binarniho pole
    /// </summary>
    public static byte[] ReadToBinary(Stream stream)
    {
      using(MemoryStream ms = new MemoryStream())
      {
        byte[] arrBuffer = new byte[4096];
        int iReaded;
        // Chunks are copied until Read returns 0, so streams of unknown length are read too.
        while((iReaded = stream.Read(arrBuffer,0,arrBuffer.Length)) > 0)
        {
          ms.Write(arrBuffer,0,iReaded);
        }
        byte[] arrData = new byte[ms.Length];
        ms.Seek(0,SeekOrigin.Begin);
        int iRead = ms.Read(arrData,0,(int)ms.Length);
        System.Diagnostics.Debug.Assert(iRead == ms.Length);
        return(arrData);
      }
    }
    // CopyFile
    public static void CopyFile(string strSrcPath,string strTargetPath,
    bool bOverwrite)
    {
      // File.Copy does not create folders, so the target folder is made first.
      CreateDirForFile(strTargetPath);
      System.IO.File.Copy(strSrcPath,strTargetPath,bOverwrite);
    }
    /// <summary>
    /// Kontroluje, ze databaze neprekrocila moznou velikost
    /// </summary>
    public static void CheckDBSize(string strPath)
    {
			// Integer division rounds down, so 1500.9 MB counts as 1500 and is not over the limit.
			long iActSize = GetFileSize(strPath) / (1024*1024); // MBs
 			if(iActSize > 1500)
      {
        throw new ExceptionMessage("Databáze přesáhla velikostní limit: "
        + strPath + " - " + iActSize + " MB");
      }
    }
    //SplitToLinesNonEmpty
    public static string[] SplitToLinesNonEmpty(string strFilePath)
    {
      string strText = ReadWholeFileToString(strFilePath);
      return(Text.SplitToLinesNonEmpty(strText));
    }
    /// <summary>
    /// Vraci priponu URL. Musi byt jiz samotny filename bez predchazejiciho URL - treba z GetURLBezParam
    /// </summary>
    public static string GetExtension(string strURL)
    {
      if(Text.IsEmpty(strURL)) return(strURL);
      // The query is removed first so that dots in it are ignored. "a/b.php?x=1.2" gives ".php".
      strURL = GetURLWithoutParams(strURL);
      return Path.GetExtension(strURL);
    }
    /// <summary>
    /// Meni backslashe na forwardove lomitka - napr. pro WWW cesty
    /// </summary>
    public static string PathToUnix(string strURL)
    {
      return(strURL.Replace('\\','/'));
    }
    /// <summary>
    /// Pokud hledany soubor nexistuje, vraci zmenenou velikost pismen podle toho,
    /// ktery existuje.
    /// </summary>
    public static string GetCorrectURL(string strURL)
    {
      if(strURL == null) return(strURL);
      string strDirName = Path.GetDirectoryName(strURL);
      // strURL must include an existing folder, because Directory.GetFiles throws when it does
      // not. The name returned is the one on disk, with its case.
      string[] arrFilesInDir = Directory.GetFiles(strDirName);
      foreach(string strFile in arrFilesInDir)
      {
        // soubor nalezen ?
        if(PathsAreIdentical(strFile,strURL)) return(strFile);
      }

      return(strURL);
    }
    /// <summary>
    /// Takd vraci to, co je za @
    /// </summary>
    public static string GetDomainFromEMailAddress(string strAdresa)
    {
      if(strAdresa == null) return(null);
      strAdresa = strAdresa.Trim();

      if (Text.CountChars(strAdresa,'@') != 1)
        throw new ExceptionMessage("Chybná emailová adresa: "+strAdresa);

      int iPoint = strAdresa.IndexOf('@');
      return(strAdresa.Substring(iPoint+1));
    }
    /// <summary>
    /// Kontroluje, ze soubory na obou stranach jsou na stejne domene
    /// </summary>
    public static bool JsouNaStejneDomene2R(string strURLCurr,string strURLMatch)
    {
      if(strURLCurr == null || strURLMatch == null) return(false);

      strURLMatch = NormalizeURL(strURLMatch);
      string strDomMatch2R = GetDomain2Rad(strURLMatch);

      strURLCurr = NormalizeURL(strURLCurr);
      string strDomsCurr2R = GetDomain2Rad(strURLCurr);

      return(strDomsCurr2R == strDomMatch2R);
    }
    // NormalizeURL
    private static string NormalizeURL(string strURL)
    {
      strURL = strURL.Replace(" ","%20");
      strURL = strURL.Replace("#","%23");
      strURL = strURL.Replace("\\","/");
      return(strURL);
    }
    // GetRelativePathFromToCR
    public static string GetRelativePathFromTo(string strSrc,string strTgt)
    {
      ProtocolType iTypeSrc = GetProtocolType(strSrc);
      ProtocolType iTypeTgt = GetProtocolType(strTgt);

      if(iTypeSrc != iTypeTgt)
      {
        if((iTypeSrc == ProtocolType.FILE && iTypeTgt == ProtocolType.Unknown)
        || (iTypeSrc == ProtocolType.Unknown && iTypeTgt == ProtocolType.FILE))
        {
          strSrc = RemoveURLPrefix(strSrc);
          strTgt = RemoveURLPrefix(strTgt);
        }
      }

      // ok
      string[] arrCompsSrc = GetPathComponents(strSrc);
      string[] arrCompsTgt = GetPathComponents(strTgt);

      // first check for full match
      int iBaseLen = System.Math.Min(arrCompsSrc.Length,arrCompsTgt.Length-1);
      int i;
      for(i=0;i<iBaseLen;i++)
      {
        // Components are compared with case, so "A" and "a" count as different folders here,
        // unlike in IsPathInDir.
        if(arrCompsSrc[i]!=arrCompsTgt[i])
        {
          break;
        }
      }
      // pocet slozek v ceste vzdaleni o 1 (nechci je)
      string strOutPath = "";
      // The last source component is taken as the file, not a folder, so it adds no "../". In the
      // example above, iWays = 3 - 1 - 1 = 1, which gives "../d/e.htm".
      int iWays = arrCompsSrc.Length - i - 1;
      for(int icw=0;icw<iWays;icw++)
      {
        strOutPath += "../";
      }
      for(int im=i;im<arrCompsTgt.Length;im++)
      {
        if(im>i) strOutPath += @"/";
        strOutPath += arrCompsTgt[im];
      }

      return(strOutPath);
    }
    /// <summary>
    /// Kontroluje existenci souboru i vsech slozek v jeho ceste
    /// </summary>
    public static void CheckExistence(string strPath)
		{
      if(!System.IO.File.Exists(strPath))
      {
        string[] arrComps = GetPathComponents(strPath);
        int iIndex = 0;
        string strPart = null;
        foreach(string strComp in arrComps)
        {
          // The first component is used as it is and the rest are joined with '\'. The first
          // missing folder on the way is reported.
          if(strPart == null) strPart += strComp;
          else strPart += @"\"+strComp;
          if(++iIndex < arrComps.Length)
          {
            if(!Directory.Exists(strPart))
              throw new ExceptionMessage("Nenalezena složka: "+strPart);
          }else{
            if(!System.IO.File.Exists(strPart))
              throw new ExceptionMessage("Nenalezen soubor: "+strPart);
          }
        }
      }
		}
    /// <summary>
    /// Aktualizuje trasovaci informace ve vyjimce
    /// Nefunguje to tusim v .net
    /// </summary>
    public static Exception UpdateException(Exception ex)
    {
      return(ex);
    }
    /// <summary>
    /// Vraci velikost souboru
    /// </summary>
    public static long GetFileSize(string strURL)
    {
      FileInfo aInfo = new FileInfo(strURL);
      return aInfo.Length;
    }
    /// <summary>
    /// Vraci velikost souboru
    /// </summary>
    public static long GetFileSizeOrZero(string strURL)
    {
      if(!System.IO.File.Exists(strURL)) return(0);
      FileInfo aInfo = new FileInfo(strURL);
      return aInfo.Length;
    }
    /// <summary>
    /// Vraci URL HTTP+www+domena - vhodny pro spusteni v prohlizeci
    /// </summary>
    public static string GetURLWithHttpAndWww(string strDomain)
    {
      if(strDomain == null) return(null);
      strDomain = RemoveURLPrefix(strDomain);
      strDomain = GetFullDomain(strDomain);
      return AddHTTPtoURL(strDomain);
    }
    /// <summary>
    /// Nekdy je domena domena.cz, projdeme pres http://domena.cz ale www bude
    /// chybet - WEB konfiguracni nastaveni je treba http://www.domena.cz
    /// </summary>
    public static String GetFullDomain(string strDomain)
    {
      if(GetDomainRad(strDomain) == 2) return("www."+strDomain);
      else								return(strDomain);
    }
    /// <summary>
    /// Pripojeni textu k souboru
    /// </summary>
    public static void AppendToFile(string strFilePath,string strData)
    {
      CreateDirForFile(strFilePath);
      // This appends with the default UTF-8 encoding, which has no byte order mark.
      using(StreamWriter sw = new StreamWriter(strFilePath,true))
      {
        sw.Write(strData);
      }
    }
    /// <summary>
    /// Je-li treba, doplni pred URL protokol http://
    /// </summary>
    public static string AddHTTPtoURL(string strURL)
    {
      File.UpdateProtocol(ref strURL);
      return(strURL);
    }
    // AddHTTPStoURL
    public static string AddHTTPStoURL(string strURL)
    {
      File.UpdateProtocolHttps(ref strURL);
      return(strURL);
    }
    // UpdateProtocol
    public static void UpdateProtocol(ref string strURL)
    {
      ProtocolType iType = GetProtocolType(strURL);
      if(iType == ProtocolType.Unknown) strURL = "http://"+strURL;

      iType = GetProtocolType(strURL);
      if(iType != ProtocolType.HTTP && iType != ProtocolType.HTTPS)
        throw new System.Exception("Nesprávný (non-http) protokol: "+strURL);
    }
    // UpdateProtocolHttps
    public static void UpdateProtocolHttps(ref string strURL)
    {
      ProtocolType iType = GetProtocolType(strURL);
      if(iType == ProtocolType.Unknown) strURL = "https://"+strURL;

      iType = GetProtocolType(strURL);
      if(iType != ProtocolType.HTTPS)
        throw new System.Exception("Nesprávný (non-http) protokol: "+strURL);
    }
    /// <summary>
    /// Vezme vsechny soubory v adresari a vsech jeho podadresarich
    /// </summary>
    public static string[] GetAllFilesInDict(string strDict)
    {
      ArrayList arrAllFiles = new ArrayList();
      AddAllFilesFromDict(strDict,arrAllFiles);
      // Each folder's files come before those of its subfolders, depth first.
      return arrAllFiles.ToArray(typeof(string)) as string[];
    }
    /// <summary>
    /// Vezme vsechny soubory v adresari a vsech jeho podadresarich
    /// </summary>
    private static void AddAllFilesFromDict(string strDict,
    ArrayList arrAllFiles)
    {
      // soubory v aktualnim adresari
      string[] arrFiles = Directory.GetFiles(strDict);
      foreach(string strFile in arrFiles) arrAllFiles.Add(strFile);

      // rekurzivni navolani pro podadresare
      string[] arrDirs = Directory.GetDirectories(strDict);
      foreach(string strDir in arrDirs) AddAllFilesFromDict(strDir,arrAllFiles);
    }
    /// <summary>
    /// Projde vsechny soubory v adresari
    /// </summary>
    public static bool ProcessDirectory(string strMainDir,string strMatch,
    ProcessDirectoryCallback fun)
    {
      // The lists are taken before any callback runs, so entries the callback creates are not
      // visited.
      string[] arrDirs = System.IO.Directory.GetDirectories(strMainDir);
      string[] arrFiles = System.IO.Directory.GetFiles(strMainDir,strMatch);

      // Files are handled before subfolders. The pattern filters only files, so every subfolder is
      // visited. A false from the callback stops the whole walk and is passed up.
      foreach(string strFilePath in arrFiles)
      {
        if(!fun(strFilePath)) return(false);
      }

      foreach(string strDirPath in arrDirs)
      {
        if(!ProcessDirectory(strDirPath,strMatch,fun)) return(false);
      }

      return(true);
    }
    /// <summary>
    /// Jmeno souboru nelze pouzit na zaklade internich omezeni
    /// </summary>
    public static void CheckFilePathChars(string strPath)
    {
      if(strPath == null) return;

      int iPos = strPath.IndexOfAny(System.IO.Path.InvalidPathChars);
      // Null is accepted without any check.
      if(iPos >= 0) throw new ArgumentException("Název souboru \""+strPath+"\" obsahuje neplatný znak '"+strPath[iPos]+"'");
    }
    /// <summary>
    /// Najde soubor podle obsahu (muze se menit jen nazev). Nezavisle na jmene- prohleda k-adresar na stejnou velikost a obsah.
    /// </summary>
    public static string FindFileByContents(string strSourcePath,string strCheckedDir)
    {
      if(!Directory.Exists(strCheckedDir)) return(null);

      System.IO.FileInfo fiSrc = new FileInfo(strSourcePath);

      DirectoryInfo aDict = new DirectoryInfo(strCheckedDir);
      foreach(FileInfo file in aDict.GetFiles())
      {
        // Comparing sizes first avoids reading files that cannot match. Only the top folder is
        // searched, and the first match in GetFiles order wins. A source file inside strCheckedDir
        // matches itself.
        if(file.Length == fiSrc.Length)
        {
          if(File.CompareFiles(strSourcePath,file.FullName))
          {
            return(file.FullName);
          }
        }
      }

      return(null);
    }
    /// <summary>
    /// Najde soubor podle obsahu (muze se menit jen nazev). Nezavisle na jmene- prohleda k-adresar na stejnou velikost a obsah.
    /// </summary>
    public static string[] FindFilesByContents(string strSourcePath,string strCheckedDir)
    {
      // A missing folder gives null, but a folder with no match gives an empty array.
      if(!Directory.Exists(strCheckedDir)) return(null);

      System.IO.FileInfo fiSrc = new FileInfo(strSourcePath);

      DirectoryInfo aDict = new DirectoryInfo(strCheckedDir);
      ArrayList arrFound = new ArrayList();
      foreach(FileInfo file in aDict.GetFiles())
      {
        if(file.Length == fiSrc.Length)
        {
          if(File.CompareFiles(strSourcePath,file.FullName))
          {
            arrFound.Add(file.FullName);
          }
        }
      }

      return(arrFound.ToArray(typeof(string)) as string[]);
    }
    /// <summary>
    /// Pokud je cil readonly, odstrani readonly
    /// </summary>
    public static void NoReadOnly(string strFilePath)
    {
			FileAttributes fa = System.IO.File.GetAttributes(strFilePath);
			// tyto testy jsou potreba, jinak pokus o zmenu atributu
			// soubarku pro zjisteni stavu readonly kdyz tento nastaven
			// neni vrazi vyjimku (hidden smi zustat neovlyvnen)
			// Hidden files are left alone. When it does act, it sets Normal, which replaces every
			// attribute, not only ReadOnly.
			if((fa & FileAttributes.Hidden) != FileAttributes.Hidden &&
			(fa & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
				fa = FileAttributes.Normal;
				System.IO.File.SetAttributes(strFilePath,fa);
			}
    }
    /// <summary>
    /// Odriznuti parametru GET requestu
    /// </summary>
    public static string GetURLWithoutParams(string strURL)
    {
      int iPos = strURL.IndexOf('?');
      if(iPos < 0) return(strURL);
      return strURL.Substring(0,iPos);
    }
    /// <summary>
    /// Vraci adresar zadaneho URL (odstrani koncovy slash pokud exituje
    /// </summary>
    public static string GetDirectoryName(string strURL)
    {
      int iBegin = 0;
      strURL = GetURLWithoutParams(strURL);
      ProtocolType iType = GetProtocolType(strURL);
      if(iType != ProtocolType.Unknown)
      {
        string strPrefix = GetString(iType);
        iBegin = strPrefix.Length;
      }
      int iEnd = strURL.LastIndexOfAny(new char[]{'/','\\'});
      if(iEnd <= iBegin) return(strURL);
      return(strURL.Substring(0,iEnd));
    }
    /// <summary>
    /// Je cesta ve tvaru pismeno:cesta (lokalni pocitac), bez ohledu na uppercase
    /// </summary>
    public static bool IsItFileBase(string strPath)
    {
      return(strPath.Length >= 2 && Char.IsLetter(strPath[0]) && strPath[1] == ':');
    }
    /// <summary>
    /// Doplni neuplnou url adresu a vrati to nejlepsi, co je naprosto platna
    /// </summary>
    public static string CompleteURL(string strOrigURL,string strBase,ProtocolType prefType)
    {
      ProtocolType iType = GetProtocolType(strOrigURL);
      // A link that already has a protocol or a drive letter is returned unchanged, before any
      // trimming.
      if(iType != ProtocolType.Unknown) return(strOrigURL);
      if(IsItFileBase(strOrigURL)) return(strOrigURL); // C:/...

      iType = GetProtocolType(strBase);
      if(iType == ProtocolType.FILE || IsItFileBase(strBase))
      {
        return(MakeAbsolutePath(strBase,strOrigURL));
      }

      strOrigURL = strOrigURL.Trim();
      if(strOrigURL.StartsWith("/"))
      { // absolutni v ramci domeny (nevim jestli je to vse ok, ale vetsinou ano)
        string strDomain = GetDomain(strBase);
        int	iPos = strBase.IndexOf(strDomain);
        if(iPos < 0) throw new Exception("Vnitřní chyba - CompleteURL");
        iPos += strDomain.Length;
        strBase = strBase.Substring(0,iPos);
      }

      // The base is joined as it is. For a link without a leading '/', strBase must therefore be
      // the folder, not the page.
      string strResult = File.JoinPaths(strBase,strOrigURL);
      // konverze na unixovou formu - nutne pokud odkazujeme primo z disku
      strResult = strResult.Replace('\\','/');
      strResult = ResolveRelativePaths(strResult);

      // Unknown muze nastat jen, kdyz je strOrigURL == empty string
      if(GetProtocolType(strResult) != ProtocolType.Unknown) return(strResult);
      return(GetString(prefType)+strResult);
    }
    /// <summary>
    /// Vraci prefix ze zadaneho typu
    /// </summary>
    public static string GetString(ProtocolType type)
    {
      switch(type)
      {
        case ProtocolType.FILE:		return("file:");
        case ProtocolType.HTTP:		return("http://");
        case ProtocolType.HTTPS:		return("https://");
        case ProtocolType.FTP:		return("ftp://");
        case ProtocolType.MAILTO:	return("mailto://");
        case ProtocolType.Javascript: return("javascript:");
        default:										return("");
      }
    }
    /// <summary>
    /// Vcetne domeny. Nejsou povoleny mezery!!! ani za prefixem. a nesmi mit lomitko
    /// </summary>
    public static string GetDomain1Rad(string strURL)
    {
      string strDomain = GetDomain2Rad(strURL);
      if(strDomain == null) return(null);

      int iPoint = strDomain.LastIndexOf('.');
      if(iPoint < 0) return(null);
      return(strDomain.Substring(iPoint+1));
    }
    /// <summary>
    /// Vcetne domeny 2.radu. Misto Hlavniho radu vraci domenu 3.radu
    /// </summary>
    public static string GetDomain2Rad(string strURL)
    {
      string strDom = GetDomain(strURL);

      int iRadCount = Text.CountChars(strDom,'.');
      // A dotted IPv4 address is returned whole so that it is not cut down to its last two
      // numbers.
      if(iRadCount == 3 && IsItIPAddress(strDom)) return(strDom);
      if(iRadCount > 1)
      {
        int iDot = strDom.LastIndexOf('.');
        iDot = strDom.LastIndexOf('.',iDot-1,iDot-1);
        strDom = strDom.Substring(iDot+1);
      }

      return(strDom);
		}
    /// <summary>
    /// Test, zda je strURL v ramci IP adresy. musi mit pozici platnou - tj. 4xNUM.
    /// </summary>
    public static bool IsItIPAddress(String strURL)
    {
      if(Text.CountChars(strURL,'.') != 3) return(false);

      string[] arrSections = Text.SplitToSectionsStr(strURL,'.');
      foreach(string strSection in arrSections)
      {
        if(!Text.IsPureNumber(strSection)) return(false); // neni to cislicka
        int iCisl = int.Parse(strSection);
        if(iCisl < 0 || iCisl > 255) return(false); //nesedi rozsah hodnoty
      }

      return(true);
    }
    /// <summary>
    /// Vcetne domeny. Nejsou povoleny mezery!!! Vraci prazdno pokud neobsahuje domenu. a nesmi mit lomitko
    /// </summary>
		public static string GetDomain(string strURL)
		{
      if(strURL == null) return(null);

      strURL = strURL.Trim();
      if(Text.IsEmpty(strURL)) return("");

      int	iPos = strURL.IndexOf('?');
      if(iPos >= 0) strURL = strURL.Substring(0,iPos);
      try
      {
        strURL = RemoveURLPrefix(strURL);
      }
      catch(Exception)
      {
        return("");
      }
			// Only the host part is kept; a path starting with a slash has no host.
			iPos = strURL.IndexOfAny(new char[]{'/','\\'});
			if(iPos >= 0) strURL = strURL.Substring(0,iPos);
			// A name with no dot, such as "localhost", gives "", not a domain.
			if(Text.CountChars(strURL,'.') == 0) return("");
			return(strURL);
		}
    /// <summary>
    /// Rozpozna protokol z adresy. Napr: "http://"
    /// </summary>
    public static ProtocolType GetProtocolType(string strURL)
    {
      // The match ignores case. "javascript:" is never recognised, even though GetString has a
      // prefix for it.
      strURL = strURL.ToLower();
      if(strURL.StartsWith("http://")) return(ProtocolType.HTTP);
      if(strURL.StartsWith("https://")) return(ProtocolType.HTTPS);
      if(strURL.StartsWith("file:")) return(ProtocolType.FILE);
      if(strURL.StartsWith("ftp://")) return(ProtocolType.FTP);
      if(strURL.StartsWith("mailto:")) return(ProtocolType.MAILTO);
      return(ProtocolType.Unknown);
    }
    /// <summary>
    /// Vrati true, pokud URL ma v sobe protokol http neb file nebo mailto,ftp
    /// </summary>
    public static bool HasProtocol(string strURL)
    {
      return(GetProtocolType(strURL) != ProtocolType.Unknown);
    }
    /// <summary>
    /// Vse do hlavni domeny
		/// 06-08-23 prefix "file://" is impl.
    /// </summary>
    public static string RemoveURLPrefix(string strURL)
    {
      if(strURL == null) return(null);
      string strLcase = strURL.ToLower();
      if(strLcase.StartsWith("http://")) strURL = strURL.Substring(7);
      if(strLcase.StartsWith("https://")) strURL = strURL.Substring(8);
			else if(strLcase.StartsWith("file:///")) strURL = strURL.Substring(8);
      else if(strLcase.StartsWith("file://")) strURL = strURL.Substring(7);
      else if(strLcase.StartsWith("ftp://")) strURL = strURL.Substring(6);
      return(strURL);
		}
    /// <summary>
    /// Test, zda strURL je v domene strDomain.
    /// </summary>
    public static bool IsDomainInURL(string strDomain,string strURL)
    {
      strDomain = GetDomain(strDomain);
      strDomain = RemoveURLPrefix(strDomain);
      strURL = RemoveURLPrefix(strURL);

      if(Text.CountChars(strDomain,'/') > 0 || Text.CountChars(strDomain,'\\') > 0)
      {
        strDomain = RemoveURLPrefix(strDomain);
        strURL = RemoveURLPrefix(strURL);
        return(strURL.StartsWith(strDomain));
      }else{
			  string strPureDom = GetDomain(strURL);
			  return(IsDomainInDomain(strDomain,strPureDom));
      }
    }
    /// <summary>
    /// Pokud strSmall je v strBig.
    /// napr: "proquest.umi.com", "umi.com"
    /// </summary>
    public static bool IsDomainInDomain(string strSmall,string strBig)
    {
      strSmall = strSmall.ToLower();
      strBig = strBig.ToLower();
      if(strSmall == strBig) return(true);
      if(!strBig.EndsWith(strSmall)) return(false);
      // This is reached only when the strings differ, so a tail the same length or longer cannot
      // be a subdomain. It also keeps the index below from being negative.
      if(strSmall.Length >= strBig.Length) return(false);
      // The character just before the matching tail must be '.', so "umi.com" matches
      // "proquest.umi.com" but not "xumi.com".
      char chNearest = strBig[strBig.Length-strSmall.Length-1];
      return(chNearest == '.');
    }
    /// <summary>
    /// Vraci rad domainy
    /// </summary>
    public static int GetDomainRad(string strDomain)
    {
      string strDom = GetDomain(strDomain);
      int iRadCount = Text.CountChars(strDom,'.');
      return(iRadCount+1); // Domena nas. radu je rad prvni
    }
		/// <summary>
		/// normalizes params in a way that they are always ordered the same in result - so they can be compared as strings
		/// </summary>
		public static string NormalizeURLParams(string strURL)
		{
			int iPos = strURL.IndexOf('?');
			if(iPos < 0) return(strURL);

			SortedList arrParams;
			GetURLParams(strURL,out arrParams);
			string strBase = strURL.Substring(0,iPos);

			// '?' is always written back, even if no pair could be parsed. So "a?" stays "a?" and
			// "a?b" becomes "a?".
			strURL = strBase + '?';
			bool bIsFirstParam = true;
			foreach(DictionaryEntry dicEntry in arrParams)
			{
				string strKey = dicEntry.Key as string;
				string strValue = dicEntry.Value as string;
				if(bIsFirstParam) bIsFirstParam = false;
				else strURL += "&";
				strURL += (System.Web.HttpUtility.UrlEncode(strKey)+"="+System.Web.HttpUtility.UrlEncode(strValue));
			}

			return(strURL);
		}
    /// <summary>
    /// Vraci cast za hlavni mutaci.
    /// Je zde kvuli ignorovani www prefixu
    /// </summary>
    public static string GetURLRightPartWithoutParams(string strURL)
    {
      string strResult = GetURLRightPart(strURL);

      strResult = GetURLWithoutParams(strResult);
      return(strResult);
    }
    /// <summary>
    /// Vraci cast za hlavni mutaci.
    /// Je zde kvuli ignorovani www prefixu
    /// </summary>
    public static string GetURLRightPart(string strURL)
    {
      strURL = RemoveURLPrefix(strURL);
      string strResult = GetURLBezDomeny(strURL);
      if(strResult != null && !strResult.StartsWith("/") && !strResult.StartsWith("\\")) strResult = "/" + strResult;
      return(strResult);
    }
    /// <summary>
    /// Vraci URL adresu bez jmena domeny a bez uvodniho lomitka
    /// </summary>
    public static string GetURLBezDomeny(string strURL)
    {
			strURL = GetURLBezDomenyPresne(strURL);
      if(strURL.StartsWith("/") || strURL.StartsWith("\\")) strURL = strURL.Substring(1);
      return(strURL);
    }
    // GetURLBezDomenyPresne
    public static string GetURLBezDomenyPresne(string strURL)
    {
      string strDomain = GetDomain(strURL);
      // A URL without a domain is returned unchanged.
      if(strDomain == null || strDomain == "") return(strURL);

      int iPos = strURL.IndexOf(strDomain);
      System.Diagnostics.Debug.Assert(iPos >= 0);
      strURL = strURL.Substring(iPos+strDomain.Length);

      return(strURL);
    }
    /// <summary>
    /// Vraci hodnotu zadaneho parametru URL
    /// </summary>
    public static string GetURLParameter(string strURL,string strParamName)
    {
      SortedList arrParams;
      GetURLParams(strURL,out arrParams);
      return(arrParams[strParamName] as string);
    }
    /// <summary>
    /// Zjisti URL parametry jako je ?typ=simple a da je do pole
    /// </summary>
    public static SortedList GetURLParams(string strURL)
    {
      SortedList arrParams;
      GetURLParams(strURL,out arrParams);
      return(arrParams);
    }
    /// <summary>
    /// Zjisti URL parametry jako je ?typ=simple a da je do pole
    /// </summary>
    public static void GetURLParams(string strURL,out SortedList arrParams)
    {
      // Names and values are decoded after the split, so an escaped '&' or '=' stays inside a
      // value. The values are stored decoded.
      arrParams = new SortedList();
      int iPos = strURL.IndexOf('?');
      // If there is no '?', parsing starts after the first '&'. This lets a bare query tail like
      // "x&a=1" be read.
      if(iPos < 0)
      {
        iPos = strURL.IndexOf('&');
        if(iPos < 0) return;
      }

      iPos++;
      while(iPos < strURL.Length)
      {
        int iPosEqual = strURL.IndexOf('=',iPos);
        // A trailing name without '=' ends parsing. Pairs read before it are kept.
        if(iPosEqual < 0) return;
        int iPosAmp = strURL.IndexOf('&',iPosEqual);
        if(iPosAmp < 0) iPosAmp = strURL.Length;

        string strName = strURL.Substring(iPos,iPosEqual-iPos);
        string strValue = strURL.Substring(iPosEqual+1,iPosAmp-iPosEqual-1);
        // If a name appears twice, the later value wins. "?a=1&a=2" gives a=2.
        arrParams[System.Web.HttpUtility.UrlDecode(strName)] = System.Web.HttpUtility.UrlDecode(strValue);

        iPos = iPosAmp + 1;
      }
    }
		/// <summary>
    /// Sestaveni web path - muze obsahovat i trosku unixove pobfouknutou Windows path, ale nebude na to spolehat
    /// </summary>
    /// <param name="strBaseDir">adresar od nejz obsah</param>
    /// <param name="strPathOrName">bud relativni cesta nebo absolutni cesta</param>
    public static string MakeWebAbsolutePath(string strBaseDir,string strPathOrName)
    {
      if(strPathOrName.Length >= 2 && Text.IsSomeSlash(strPathOrName[0]) && !Text.IsSomeSlash(strPathOrName[1]))
      { // edge case
        strPathOrName = strPathOrName.Substring(1);
        string strBaseDir1 = GetURLRoot(strBaseDir);
        if(strBaseDir1.EndsWith("/") || strBaseDir1.EndsWith("\\"))
        {
          return(strBaseDir1 + strPathOrName);
        }
        else
        {
          return(strBaseDir1 + "/" + strPathOrName);
        }
      }

      string strPath = MakeAbsolutePath(strBaseDir,strPathOrName);
      strPath = ResolveRelativePaths(strPath); // remove ../ and ./
      return(strPath);
    }
    /// <summary>
    /// Vraci jen domenu, bez cesty
    /// </summary>
    public static string GetURLRoot(string strURL)
    {
      string strDomain = File.GetDomain(strURL);
      int iIndex = strURL.IndexOf(strDomain) + strDomain.Length;
      return(strURL.Substring(0,iIndex));
    }
    /// <summary>
    /// Remove ../ and subcontent from the path of URL. Does not work with drives
    /// </summary>
    public static string ResolveRelativePaths(string strURL)
    {
      strURL = strURL.Replace('\\','/');
      string strRoot;
      // If the root cannot be found, the whole string counts as root. Every "/../" then lies
      // inside it, so only the "../" parts are removed.
      try
      {
        strRoot = File.GetURLRoot(strURL);
      }
      catch(Exception)
      {
        strRoot = strURL;
      }

      while(strURL.IndexOf("/./") >= 0)
      {
        strURL = strURL.Replace("/./","/");
      }
      int iPos;
      while((iPos = strURL.IndexOf("/../")) > 0)
      {
        int iBack = iPos-1;

        if(iPos > strRoot.Length)
        {
          for(;iBack >= 0;iBack--)
          {
            if(strURL[iBack] == '/') break;
          }
        }else{
          iBack++;
        }

        // This removes from just after the earlier slash through the end of "/../", which is iPos
        // - iBack + 3 characters.
        strURL = strURL.Remove(iBack+1,iPos-iBack+3);
      }
      return(strURL);
    }
    /// <summary>
    /// Je to / nebo \ ?
    /// </summary>
    public static bool IsSlash(char c)
    {
      return(c == '/' || c == '\\');
    }
    /// <summary>
    /// Porovnani souboru
    /// </summary>
    public static bool CompareFiles(string strFileA,string strFileB)
    {
      // A missing file on either side gives false, so two missing paths never count as equal.
      if(!System.IO.File.Exists(strFileA) || !System.IO.File.Exists(strFileB))
      {
        return(false);
      }

      System.IO.FileInfo aFileInfoA = new System.IO.FileInfo(strFileA);
      System.IO.FileInfo aFileInfoB = new System.IO.FileInfo(strFileB);

      // rychly test
      if(aFileInfoA.Length != aFileInfoB.Length) return(false);
      // Both files are read whole into memory before they are compared.
      byte[] arrA = ReadFromFile(strFileA);
      byte[] arrB = ReadFromFile(strFileB);

      // kontrola na mysi (zda jsou obe platne)
      if(arrA.Length != arrB.Length) return(false);

      int iLen = arrA.Length;
      for(int i=0;i<iLen;i++)
      {
        if(arrA[i] != arrB[i]) return(false);
      }
      return(true);
    }
    /// <summary>
    /// Vraci zbytek za pathem, napr: cesta naskenovanych souboru /CD3/AV_ABC123/A123456/index.html
    /// a cesta zkopirovanych souboru je /CD3/AV_ABC123/A123456, pak vrati zbytek za cestou: index.html
    /// </summary>
    public static string GetRemainingPath(string strPath,string strDir)
    {
      if(!IsPathInDir(strPath,strDir))
      {
        throw new ExceptionMessage("Cesta \""+strPath+"\" není součástí složky \""+strDir+"\"");
      }
      // The cut is by strDir's text length, so strPath must start with strDir spelled the same
      // way. The example in the summary gives "index.html".
      string strResult = strPath.Substring(strDir.Length);
      if(strResult.StartsWith("\\") || strResult.StartsWith("/")) strResult = strResult.Substring(1);

      return(strResult);
    }
    /// <summary>
    /// Jsou stejne slozky?
    /// </summary>
    public static bool IsPathInDir(string strPath,string strDir)
    {
      string[] arrComponentsPath = File.GetPathComponents(strPath);
      string[] arrComponentsDir = File.GetPathComponents(strDir);
      if(arrComponentsPath.Length < arrComponentsDir.Length) return(false);

      for(int i=0;i<arrComponentsDir.Length;i++)
      {
        string strPath1 = arrComponentsPath[i];
        string strDir1 = arrComponentsDir[i];
        // Whole components are compared without case, so "C:\ab" is not inside "C:\a".
        if(!Text.EqualNoCase(strPath1,strDir1))
        {
          return(false);
        }
      }

      return(true);
    }
    /// <summary>
    /// Vraci pole retezcu obsahujicich kataloy v ceste
    /// </summary>
    public static string[] GetPathComponents(string strPath)
    {
      strPath = strPath.Replace('/',Path.DirectorySeparatorChar);
      strPath = strPath.Replace('\\',Path.DirectorySeparatorChar);
      // One trailing separator is dropped so that a folder path gives no empty last component.
      // "a/b/c.txt" gives [a, b, c.txt].
      if(strPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
        strPath = strPath.Substring(0,strPath.Length-1);

      if(Text.IsEmpty(strPath)) return(new string[0]);

      string strDir = System.IO.Path.GetDirectoryName(strPath);
      string strFileName = System.IO.Path.GetFileName(strPath);
      if(Text.IsNotEmpty(strDir) && Text.IsNotEmpty(strFileName))
      {
        ArrayList arrComponents = new ArrayList(GetPathComponents(strDir));
        arrComponents.Add(strFileName);
        return((string[])arrComponents.ToArray(typeof(string)));
      }
      else
      {
        ArrayList arrComponents = new ArrayList();
        arrComponents.Add(strPath);
        return((string[])arrComponents.ToArray(typeof(string)));
      }
    }
    /// <summary>
    /// Porovnani dvou cest
    /// </summary>
    public static bool PathsAreIdentical(string strA,string strB)
    {
      // This also covers the case where both are null.
      if(strA == strB) return(true);
      if(strA == null || strB == null) return(false);

      if(strA.StartsWith("file:")) strA = RemoveURLPrefix(strA);
      if(strB.StartsWith("file:")) strB = RemoveURLPrefix(strB);
      // Case is ignored and '/' matches '\', but the lengths must be equal, so "a//b" and "a/b"
      // differ.
      if(strA.Length != strB.Length) return(false);

      int iLen = strA.Length;
      for(int i=0;i<iLen;i++)
      {
        char cA = strA[i];
        char cB = strB[i];

        if(Char.ToLower(cA) != Char.ToLower(cB))
        {
          if(IsSlash(cA) && IsSlash(cB))
          {
						continue;
          }

          return(false);
        }
      }

      return(true);
    }
    public static void Delete(string strPath)
    {
      // Only PathTooLongException is swallowed. Other errors from NoReadOnly or Delete go to the
      // caller. A missing file does nothing.
      try
      {
        if(System.IO.File.Exists(strPath))
        {
          NoReadOnly(strPath);
          System.IO.File.Delete(strPath);
        }
      }
      catch(PathTooLongException)
      {
      }
    }
    /// <summary>
    /// Vezme vsechny soubory z jednoho adresare a zkopiruje je do druheho
    /// </summary>
    public static void CopyAllFiles(string strSrcDir,string strTgtDir)
    {
      // The target folder is created before files are copied into it, at every level of the
      // recursion.
      CreateDirectoryIfNotExists(strTgtDir);

      System.Array arrFiles = Directory.GetFiles(strSrcDir);
      foreach(string strFilePath in arrFiles)
      {
        string strFileName = System.IO.Path.GetFileName(strFilePath);
        string strTgtFilePath = strTgtDir + System.IO.Path.DirectorySeparatorChar
          + strFileName;
        // An existing target with the System attribute is skipped. Any other existing file is
        // overwritten.
        if (System.IO.File.Exists(strTgtFilePath))
        {
          System.IO.FileAttributes fa=System.IO.File.GetAttributes(strTgtFilePath);
          // skip system files.
          if((fa & System.IO.FileAttributes.System) != 0)
						continue;
        }
        System.IO.File.Copy(strFilePath,strTgtFilePath,true);
      }

      System.Array arrSubdirs = Directory.GetDirectories(strSrcDir);
      foreach(string strSubDir in arrSubdirs)
      {
        string strSubDirName = System.IO.Path.GetFileName(strSubDir);
        string strTgtSubDirPath = strTgtDir + System.IO.Path.DirectorySeparatorChar
          + strSubDirName;
        CopyAllFiles(strSubDir,strTgtSubDirPath);
      }
    }
		// JoinPaths
    public static string JoinPaths(string strDir,string strPath_1,string strPath_2)
    {
      string strPath = JoinPaths(strDir,strPath_1);
			return(JoinPaths(strPath,strPath_2));
    }
		// JoinPaths
    public static string JoinPaths(string strDir,string strPath_1,string strPath_2,string strPath_3)
    {
      string strPath = JoinPaths(strDir,strPath_1);
			strPath = JoinPaths(strPath,strPath_2);
			return(JoinPaths(strPath,strPath_3));
    }
		// JoinPaths
    public static string JoinPaths(string strDir,string strPath)
    {
      char chWinSlash = Path.DirectorySeparatorChar;
      char chUnixSlash = Path.AltDirectorySeparatorChar;

      if(Text.IsEmpty(strDir)) return(strPath);
      if(Text.IsEmpty(strPath)) return(strDir);

      int iWinSlashCount = Text.CountChars(strDir,chWinSlash) + Text.CountChars(strPath,chWinSlash);
      int iUnixSlashCount = Text.CountChars(strDir,chUnixSlash) + Text.CountChars(strPath,chUnixSlash);

      // Only one separator is trimmed on each side, so "a//" and "b" give "a/" + "/b".
      char chDir = strDir[strDir.Length-1];
      if(chDir == chWinSlash || chDir == chUnixSlash) strDir = strDir.Substring(0,strDir.Length-1);
      chDir = strPath[0];
      if(chDir == chWinSlash || chDir == chUnixSlash) strPath = strPath.Substring(1);

      char chUsedSlash = iWinSlashCount >= iUnixSlashCount ? chWinSlash : chUnixSlash;

			// A query part is appended with no separator, so "page.htm" + "?x=1" gives
			// "page.htm?x=1".
			if(strPath != null && strPath.StartsWith("?"))
			{
        return(strDir + strPath);
			}else{
				return(strDir + chUsedSlash + strPath);
			}
    }
    /// <summary>
    /// Je strPathOrName kompletni cesta typu http:blabla nebo file nebo \ \ nebo lomeno
    /// </summary>
    public static bool IsPathRooted(string strURL)
    {
      if(Path.IsPathRooted(strURL)) return(true);
      if(Text.IndexOfNoCase("http:",strURL) == 0) return(true);
      if(Text.IndexOfNoCase("https:",strURL) == 0) return(true);
      if(Text.IndexOfNoCase("file:",strURL) == 0) return(true);
      return(false);
    }
    // MakeAbsolutePath
    public static string MakeAbsolutePath(string strBaseDir,string strPathOrName)
    {
      if(IsPathRooted(strPathOrName)) return(strPathOrName);
      return(JoinPaths(strBaseDir,strPathOrName));
    }
    /// <summary>
    /// Because there isnt some
    /// </summary>
    public static void CreateDirectoryIfNotExists(string strDir)
    {
      if(!System.IO.Directory.Exists(strDir))
      {
        System.IO.Directory.CreateDirectory(strDir);
      }
    }
    // ToAscii
    public static string ToAscii(string strURL)
    {
      System.Text.Encoding aEncAscii = System.Text.Encoding.ASCII;
      System.Text.Encoding aEncUnic  = System.Text.Encoding.Unicode;
      byte[] arrBytes = aEncUnic.GetBytes(strURL);

      // Perform the conversion from one encoding to the other.
      byte[] arrAscii = System.Text.Encoding.Convert(aEncUnic,aEncAscii,arrBytes);

      // Convert the new byte[] into a char[] and then into a string.
      // This is a slightly different approach to convert to illegal characters to "?".
      char[] arrChars = new char[aEncAscii.GetCharCount(arrAscii,0,arrAscii.Length)];
      aEncAscii.GetChars(arrAscii,0,arrAscii.Length,arrChars,0);
      return(new string(arrChars));
    }
    /// <summary>
    /// Vola se po NET UrlDecode. 06-06-09 aby se korektne nacitaly certain stranky
    /// </summary>
    public static string ReplaceUrlEscapes(string strURL)
    {
      if(Text.IsEmpty(strURL)) return(strURL);

      System.Text.Encoding aEnc = System.Text.Encoding.GetEncoding(28592);

      strURL = strURL.Replace("&nbsp;"," ");
      strURL = strURL.Replace("&amp;","&");
      strURL = strURL.Replace("&lt;","<");
      strURL = strURL.Replace("&gt;",">");
      strURL = strURL.Replace("&quot;","\"");

      for(;;)
      { // po neexistujicim znaku (*%*) to nedelalo nic, tim se to podrizne
        // Each pass decodes the whole string in ISO-8859-2 and takes the character at the first
        // '%'. There is no '%' before it, so both strings line up up to that index.
        int iIndex = strURL.IndexOf('%');
        // A '%' in the last two characters cannot start a full escape, so the loop stops there.
        if(iIndex < 0 || iIndex+2 >= strURL.Length) break;
        string strCharsetStr = System.Web.HttpUtility.UrlDecode(strURL,aEnc);
        string strHexChar = strCharsetStr.Substring(iIndex,1);
        string strHexStr = strURL.Substring(iIndex,3);
        // This replaces every copy of this escape. An escape that does not decode stays as '%' and
        // is shortened from 3 characters to 1. Each pass therefore shrinks the string and the loop
        // ends.
        strURL = strURL.Replace(strHexStr,strHexChar);
      }

      return(strURL);
    }
    // DecodeWebPath
    public static string DecodeWebPath(string strURL)
    {
      System.Text.Encoding aEnc = System.Text.Encoding.GetEncoding(28592);
      // UrlDecode reads escaped bytes as ISO-8859-2 and also turns '+' into a space, so a literal
      // '+' in a file name is lost.
      strURL = System.Web.HttpUtility.UrlDecode(strURL,aEnc);
      return(strURL);
    }
    /// <summary>
    /// Prevede prefix file:/// na file:// a odstrani escapy a lomika
    /// </summary>
    public static string PurifyPathLeaveProtocol(string strURL)
    {
      ProtocolType iType = File.GetProtocolType(strURL);
      strURL = File.PurifyPath(strURL);
      if(iType != ProtocolType.Unknown) strURL = File.GetString(iType) + strURL;
      return(strURL);
    }
    /// <summary>
    /// Vhodne pro cesty podle vzoru c:/c/b.s
    /// </summary>
    public static string PurifyWebPath(string strURL)
    {
      if(strURL == null) return(null);

      strURL = DecodeWebPath(strURL);

      strURL = strURL.Replace("\\","/");
      strURL = ResolveRelativePaths(strURL);

      return(strURL);
    }
		// PurifyPath
    /// <summary>
    /// Doplni neuplnou url adresu a vrati to nejlepsi, co je naprosto platna
    /// Also removes file URL prefix - admitted also with escaped characters
    /// It also resolves stuff like urls with ../ and removes url() parts from path - and also works with drives file:c//... they become c:/...
		/// 06-08-23 prefix "file://" is impl.
    /// </summary>
    public static string PurifyPath(string strURL)
    {
      if(strURL == null) return(null); // GetFileNameFromURL muze nacist NULL

      strURL = DecodeWebPath(strURL);

      strURL = strURL.Replace("\\","/");

      // rychle a smrde
      string strLcase = Text.ToLower(strURL);
      if(strLcase.StartsWith("file:///"))
      {
        strURL = strURL.Substring(8);
      }
      else if(strLcase.StartsWith("file:"))
      {
        strURL = strURL.Substring(5);

        if(strURL.Length > 3 && strURL[0] == '/' && strURL[1] == '/' && strURL[2] != '/')
        {
          if(Char.IsLetter(strURL[2]) && strURL[3] == ':') strURL = strURL.Substring(2);
        }else{
          while(strURL != null && strURL.Length > 0 && strURL[0] == '/') strURL = strURL.Substring(1);
        }
      }
      else if(strLcase.IndexOf("http://") == 0)
      {
        strURL = strURL.Substring(7);
        while(strURL != null && strURL.Length > 0 && strURL[0] == '/') strURL = strURL.Substring(1);
      }
      else if(strLcase.IndexOf("https://") == 0)
      {
        strURL = strURL.Substring(8);
        while(strURL != null && strURL.Length > 0 && strURL[0] == '/') strURL = strURL.Substring(1);
      }
      // CSS tvar url(...)
			else if(strLcase.IndexOf("url(") == 0 && strLcase[strLcase.Length-1] == ')')
      {
        // This strips "url(" and the closing ")". "url(a/b.png)" gives "a/b.png". The inner text
        // is not unescaped.
        strURL = strURL.Substring(4,strLcase.Length-5);
      }

			// remove relative parents - odpad/../basen -> basen
      int iPos;
      // Unlike ResolveRelativePaths, this does not protect a domain or drive root, so "../" can
      // climb into it.
      while((iPos = strURL.IndexOf("/../")) > 0)
      {
        int iBack = iPos-1;
        for(;iBack >= 0;iBack--)
        {
          if(strURL[iBack] == '/') break;
        }
        strURL = strURL.Remove(iBack+1,iPos-iBack+3);
      }

      return(strURL);
    }
    /// <summary>
    /// Vrati cestu v cssz forme URL verzi - plova se spoustet i v ExplorBaru
    /// </summary>
    public static string MakeCssUrl(string strURL)
    {
      strURL = strURL.Replace("\\","/");
      // Brackets, commas and quotes are backslash-escaped so they do not end the CSS url(). "C:\a
      // (1).png" gives "url(C:/a \(1\).png)".
      strURL = strURL.Replace("(","\\(");
      strURL = strURL.Replace(")","\\)");
      strURL = strURL.Replace(",","\\,");
      strURL = strURL.Replace("'","\\'");
      strURL = strURL.Replace("\"","\\\"");
      return("url(" + strURL + ")");
    }
		/// <summary>
    /// Pokud soubor z zadanou cestou existuji, zmeni ji tak jak je to mozne
    /// </summary>
    public static string CreateUniqueFileName(string strBasePath)
    {
      string strDir = System.IO.Path.GetDirectoryName(strBasePath);
      string strSrcName = System.IO.Path.GetFileNameWithoutExtension(strBasePath);
      string strExt = System.IO.Path.GetExtension(strBasePath);

      string strPath = System.IO.Path.Combine(strDir,strSrcName + strExt);
      if(!System.IO.File.Exists(strPath)) return(strPath);

      // uz by to melo obsahovat nejake cislo jako: blablabla.12.txt
      int iIndex = strSrcName.LastIndexOf('.');
      // An existing numeric suffix is dropped before counting, so "report.3.txt" starts again from
      // "report.1.txt" instead of "report.3.1.txt".
      if(iIndex > 0)
      {
        bool bHasNonDigit = false;
        for(int i=iIndex+1;i<strSrcName.Length;i++)
        {
          if(!Char.IsDigit(strSrcName,i)) bHasNonDigit = true;
        }
        if(!bHasNonDigit) strSrcName = strSrcName.Substring(0,iIndex);
      }

      int iNo = 1;
      // The loop tries "name.1.ext", "name.2.ext" and so on, and returns the first path that does
      // not exist. It never gives up.
      for(;;++iNo)
      {
        strPath = System.IO.Path.Combine(strDir,strSrcName + @"." + iNo + strExt);
        if(!System.IO.File.Exists(strPath))
        {
          return(strPath);
        }
      }
    }
    /// <summary>
    /// Cte soubor do pameti
    /// </summary>
    public static byte[] ReadFileToMemory(string strFilePath,int nMaxLength)
    {
      using(FileStream fileStream = new System.IO.FileStream(strFilePath,System.IO.FileMode.Open,System.IO.FileAccess.Read))
      {
        int iLength = (int)fileStream.Length;
        // Longer files are cut to nMaxLength. It throws if one Read call returns fewer bytes than
        // asked for.
        if(iLength > nMaxLength) iLength = nMaxLength;
        byte[] arrData = new byte[iLength];
        int nActualBytes = fileStream.Read(arrData,0,iLength);
				if(nActualBytes != iLength) throw new Exception("Nepodařilo se načíst soubor \""+strFilePath+"\"");
        return(arrData);
      }
    }
    /// <summary>
    /// Cte soubor do pameti
    /// </summary>
    public static byte[] ReadWholeFileToMemory(string strFilePath)
    {
      using(FileStream fileStream = new System.IO.FileStream(strFilePath,System.IO.FileMode.Open,System.IO.FileAccess.Read))
      {
        int iLength = (int)fileStream.Length;
        byte[] arrData = new byte[iLength];
        int nActualBytes = fileStream.Read(arrData,0,iLength);
				if(nActualBytes != iLength) throw new Exception("Nepodařilo se načíst soubor \""+strFilePath+"\"");
        return(arrData);
      }
    }
		/// <summary>
    /// Pokud selze cteni textu (napr. kvuli mimorezim)
    /// </summary>
    public static string ReadWholeFileToString(string strFilePath)
    {
      // FileShare.ReadWrite allows reading a file that another process still has open for writing.
      using(FileStream fileStream = new System.IO.FileStream(strFilePath,System.IO.FileMode.Open,
      System.IO.FileAccess.Read,FileShare.ReadWrite))
      {
        // Without a given encoding, StreamReader detects a byte order mark and otherwise reads
        // UTF-8.
        using(StreamReader sr = new StreamReader(fileStream))
        {
          return(sr.ReadToEnd());
        }
      }
    }
    /// <summary>
    /// Cte text v daném encodingu
    /// </summary>
    public static string ReadWholeFileToString(string strFilePath,System.Text.Encoding encoding)
    {
      using(FileStream fileStream = new System.IO.FileStream(strFilePath,System.IO.FileMode.Open,
      System.IO.FileAccess.Read,FileShare.ReadWrite))
      {
        using(StreamReader sr = new StreamReader(fileStream,encoding))
        {
          return(sr.ReadToEnd());
        }
      }
    }
    /// <summary>
    /// Vytvori adresar u zadaneho souboru
    /// </summary>
    public static void CreateDirForFile(string strFilePath)
    {
      string strDir = System.IO.Path.GetDirectoryName(strFilePath);
      // A bare file name has no folder to make; it lies in the current one.
      if(Text.IsNotEmpty(strDir)) CreateDirectoryIfNotExists(strDir);
    }
    /// <summary>
    /// Cte binary stream ze souboru
    /// </summary>
    public static byte[] ReadFromFile(string strFilePath)
    {
      using(FileStream fileStream = new System.IO.FileStream(strFilePath,System.IO.FileMode.Open,System.IO.FileAccess.Read))
      {
        using(BinaryReader binaryReader = new BinaryReader(fileStream))
        {
          int iLength = (int)fileStream.Length;
          byte[] arrData = new byte[iLength];
          int nActualBytes = binaryReader.Read(arrData,0,iLength);
          return(arrData);
        }
      }
    }
    /// <summary>
    /// Zapisuje binarni data do souboru
    /// </summary>
    public static void WriteToFile(string strFilePath,byte[] arrData)
    {
      CreateDirForFile(strFilePath);
      using(FileStream fileStream = new System.IO.FileStream(strFilePath,System.IO.FileMode.Create))
      {
        using(BinaryWriter binaryWriter = new BinaryWriter(fileStream))
        {
          binaryWriter.Write(arrData,0,arrData.Length);
        }
      }
    }
    /// <summary>
    /// Zapisuje text do souboru
    /// </summary>
    public static void WriteToFile(string strFilePath,string strData)
    {
      CreateDirForFile(strFilePath);
			// Encoding.UTF8 writes a byte order mark at the start of the file.
			using(StreamWriter sw = new StreamWriter(strFilePath,false,System.Text.Encoding.UTF8))
			{
				sw.Write(strData);
			}
    }
    /// <summary>
    /// Zapisuje text do souboru utf-8
    /// </summary>
    public static void WriteToFileInUTF8(string strFilePath,string strData)
    {
      CreateDirForFile(strFilePath);
			using(StreamWriter sw = new StreamWriter(strFilePath))
			{
        // The StreamWriter(path) default is UTF-8 without a byte order mark, so the mark is
        // written by hand.
        sw.Write("\uFEFF");
				sw.Write(strData);
			}
    }
		/// <summary>
    /// Prevede text na bajty v UTF-8
    /// </summary>
    public static byte[] StringToUTF8Signed(string strSrc)
    {
      // GetBytes never adds a byte order mark. The constructor flag only affects GetPreamble.
      return(encodingUTF8Signed.GetBytes(strSrc));
    }
    private static System.Text.UTF8Encoding encodingUTF8								 = new System.Text.UTF8Encoding();
    private static System.Text.UTF8Encoding encodingUTF8Signed = new System.Text.UTF8Encoding(true);
    public delegate bool ProcessDirectoryCallback(string strFilePath);
  }
}
