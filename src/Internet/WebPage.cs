using System.Collections;

using ME.Ut;
using ME.Html;
using ME.Http;

namespace ME.Internet
{
	/// <summary>
	/// Jedna stránka webu, který prochází Webxx
	/// </summary>
	public class WebPage
	{
		private string		strURL =			null;
		private bool		bExternal =			false;
		private bool		bAnalyzed =			false;
		private string		strContentType =	null;
		private CrcSums		crcSums =			null;
		private string[]	arrHRef =			new string[0];
		private WebImage[]	arrImages =			new WebImage[0];

		public WebPage(string strURL, bool bExternal)
		{
			this.strURL =		strURL;
			this.bExternal =	bExternal;
		}

		public string URL
		{
			get { return strURL; }
		}

		/// <summary>Stránka mimo procházenou doménu</summary>
		public bool External
		{
			get { return bExternal; }
		}

		/// <summary>Stránka už byla stažena (i neúspěšně)</summary>
		public bool Analyzed
		{
			get { return bAnalyzed; }
		}

		/// <summary>Content-Type odpovědi bez charsetu</summary>
		public string ContentType
		{
			get { return strContentType; }
		}

		/// <summary>Kontrolní součty obsahu stránky</summary>
		public CrcSums CrcSums
		{
			get { return crcSums; }
		}

		/// <summary>Odkazy (href) ze stránky tak, jak jsou v ní zapsané</summary>
		public string[] ArrHRef
		{
			get { return arrHRef; }
		}

		/// <summary>Obrázky (img) ze stránky</summary>
		public WebImage[] ArrImages
		{
			get { return arrImages; }
		}

		/// <summary>
		/// Stáhne stránku přes Http.Loader a vyplní její údaje. Vrací HTML stránky, null když
		/// stažení selže nebo nejde o HTML. Stránka je označena jako zpracovaná i při neúspěchu.
		/// Loader nemá cache, stránka se stahuje vždy znovu, proto nExpirationDays nic nemění.
		/// </summary>
		public string Analyze(int nExpirationDays)
		{
			bAnalyzed = true;
			UrlContent		content = Loader.SyncDownload(strURL, 60);
			if (!content.IsOK) return null;

			strContentType = content.PureContentType;
			byte[]			arrData = content.GetByteData();
			content.Close();
			if (Text.ToLower(strContentType) != "text/html" || arrData == null) return null;

			crcSums = Crc.CalcAllCrcs(arrData);
			int				nUsedCodePage;
			string			strHTML = HtmlDecoder.GetHTMLInString(arrData, content.ContentEncoding, out nUsedCodePage);
			Doc				doc = new Doc();
			doc.LoadFromString(strHTML);

			ArrayList		alHRef = new ArrayList();
			foreach (Element link in doc.GetAllElementsOfType("a"))
			{
				string		strHRef = link.GetAttribute("href");
				if (strHRef != null) alHRef.Add(strHRef);
			}
			arrHRef = alHRef.ToArray(typeof(string)) as string[];

			ArrayList		alImages = new ArrayList();
			foreach (Element img in doc.GetAllElementsOfType("img"))
			{
				WebImage	image = new WebImage();
				image.strImgSrc = img.GetAttribute("src");
				image.strAlt = img.GetAttribute("alt");
				image.strTitle = img.GetAttribute("title");
				if (image.strImgSrc != null) alImages.Add(image);
			}
			arrImages = alImages.ToArray(typeof(WebImage)) as WebImage[];

			return strHTML;
		}
	}
}
