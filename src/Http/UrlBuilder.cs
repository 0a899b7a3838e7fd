/*
 * Builds a URL from a base address plus name/value parameters kept in a SortedList. Each name and
 * value is URL-encoded with the chosen encoding, UTF-8 by default, whenever URL or URLParams is
 * read.
 */
using System.Collections;
using System.Text;
using System.Web;

namespace ME.Http
{
	/// <summary>
	/// Pomocník pro sestavení URL s kódovanými parametry
	/// </summary>
	public class UrlBuilder
	{
		public string URL
		{
			get
			{
				// With no parameters, the base URL is returned unchanged and no "?" is added.
				if (arrParams == null || arrParams.Count == 0)
					return strBaseURL;
				else
					return strBaseURL + "?" + URLParams;
			}
		}

		public string URLParams
		{
			get
			{
				string strRet = null;
				bool bAdded = false;
				// SortedList enumerates in key order, so parameters come out sorted by name
				// whatever the insertion order; adding b and then a gives "a=...&b=...".
				foreach(DictionaryEntry pair in arrParams)
				{
					string key = pair.Key as string;
					string val = pair.Value as string;
						
					if (enc != null)
					{
						key = HttpUtility.UrlEncode(key, enc);
						// HttpUtility.UrlEncode turns a space into "+", so the value "a b" is
						// written as "a+b".
						val = HttpUtility.UrlEncode(val, enc);
					}
					if (bAdded)
						strRet += "&";
					strRet += key + "=" + val;
					bAdded = true;
				}
	
				return strRet;
			}
		}

		// Normalizuje parametry nabídnutého URL: parametry se seřadí podle názvu,
		// kotva (#...) zůstane na konci.
		public static string NormalizeURLParams(string strURL)
		{
			// The anchor is split off first so it is not parsed as part of a parameter, and it is
			// appended after the rebuilt, sorted query.
			string sharps = Ut.File.GetSharpEnd(strURL);
			strURL = Ut.File.GetPathWithoutSharpEnd(strURL);
			SortedList slParams;
			Ut.File.GetURLParams(strURL, out slParams);
			string URLNoParams = Ut.File.GetURLWithoutParams(strURL);
			UrlBuilder ub = new UrlBuilder(URLNoParams);
			ub.AddParams(slParams);
			return ub.URL + sharps;

		}

		private string strBaseURL = null;
		private SortedList arrParams = new SortedList();
		// Kódováni dat
		private Encoding enc = Encoding.UTF8;

		public UrlBuilder(string strBaseURL)
		{
			this.strBaseURL = strBaseURL;
		}
		public UrlBuilder(string strBaseURL, string strEncoding)
		{
			this.strBaseURL = strBaseURL;
			enc = Encoding.GetEncoding(strEncoding);
		}
		public void AddParams(SortedList arrValues)
		{
			foreach (DictionaryEntry pair in arrValues)
			{
				AddParam(pair.Key as string, pair.Value as string);
			}
		}
		public void AddParam(string strName, string strValue)
		{
			// Assigning by key replaces any earlier value with the same name. A null name makes
			// SortedList throw.
			arrParams[strName] = strValue;
		}
		public int CodePage
		{
			get {return enc.CodePage;}
			// An unknown code page makes Encoding.GetEncoding throw and leaves the previous
			// encoding in place.
			set {enc = Encoding.GetEncoding(value);}
		}
		public string this[string strName]
		{
			set {AddParam(strName, value);}
		}
	}
}
