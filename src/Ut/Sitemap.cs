/*
 * Builds a sitemap XML document from a list of added pages and can probe each page over HTTP.
 * AddFile appends a URL, last-modified date and priority. GenerateXML writes one url element per
 * entry, in insertion order, with the URL escaped. It emits a fixed daily change frequency and a
 * priority scaled down by 100.
 */
using System;
using System.Diagnostics;
using System.Collections;
using ME.Html;

namespace ME.Ut {
	public class Sitemap {
		private struct FileData {
			public string URL;
			public DateTime LastModif;
			public decimal Priority;
		}

		private ArrayList arrFiles = new ArrayList();

		public Sitemap() {
		}

		public void AddFile(string strURL, DateTime dtLastModif, decimal decPriority) {
			FileData fd = new FileData();
			fd.URL = strURL;
			fd.LastModif = dtLastModif;
			fd.Priority = decPriority;
			arrFiles.Add(fd);
		}

		/*
		<?xml version="1.0" encoding="UTF-8"?>
		<urlset xmlns="http://www.sitemaps.org/schemas/sitemap/0.9">
		<url>
		  <loc>...</loc>
		  <lastmod>2005-02-23</lastmod>
		  <changefreq>daily</changefreq>
		  <priority>0.7</priority>
		</url>
		<url>
		  ...další soubor...
		</url>
		</urlset>		 
		 */
		public string GenerateXML() {
			ArrayList arrLines = new ArrayList();

			arrLines.Add("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<urlset xmlns=\"http://www.sitemaps.org/schemas/sitemap/0.9\">");

			decimal dec;
			string strPriority;
			DateTime dt;
			string strLastModif;

			foreach (FileData fd in arrFiles) {
				// Priority is taken as a percentage, so 70 becomes 0.7. The comma replace keeps a
				// dot as the separator under cultures that write a decimal comma.
				dec = fd.Priority / 100.0m;
				strPriority = Convert.ToString(dec).Replace(",", ".");
				dt = fd.LastModif;
				// Only the date part is written, as year, month and day, each month and day passed
				// through Obj.ToStringFill with width 2.
				strLastModif = dt.Year + "-" + Obj.ToStringFill(dt.Month, 2) + "-" + Obj.ToStringFill(dt.Day, 2);

				string strLine = "<url>\r\n<loc>" + System.Security.SecurityElement.Escape(fd.URL) + "</loc>\r\n<lastmod>" + strLastModif + "</lastmod>\r\n<changefreq>daily</changefreq>\r\n<priority>" + strPriority + "</priority>\r\n</url>\r\n";
				arrLines.Add(strLine);
			}

			arrLines.Add("</urlset>\r\n");

			return ME.Ut.Text.ArrayToText(arrLines);
		}

		/// <summary>
		/// vyvola vyjimku, pokud neexistuje nejaky soubor
		/// </summary>
		public void CheckFiles() {
			// Stops at the first page whose text contains the marker phrase, throwing; entries
			// after it are not checked.
			foreach (FileData fd in arrFiles) {
				Debug.WriteLine("Testuji: " + fd.URL);
				Doc doc = ME.Http.Loader.LoadHTMLDoc(fd.URL);
				if (doc.InnerText.IndexOf("Tento produkt není v naší nabídce") >= 0) {
					throw new Exception("Soubor nenalezen: " + fd.URL);
				}  
			}
		}
	}
}
