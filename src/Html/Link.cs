/*
 * Link found in a page: it keeps its target URL and an optional text and title, which stay null
 * until set.
 */
namespace ME.Html
{
	/// <summary>
	/// Odkaz nalezeny ve strance: kam vede (TgtURL).
	/// </summary>
	public class Link
	{
		private string strTgtURL;
		private string strText = null;
		private string strTitle = null;

		public Link(string strSrcURL, string strTgtURL, Element elem)
		{
			this.strTgtURL = strTgtURL;
		}

		public Link(string strSrcURL, string strTgtURL, StringContent stcRaw)
		{
			this.strTgtURL = strTgtURL;
		}

		public string TgtURL
		{
			get { return strTgtURL; }
		}

		/// <summary>
		/// Cil bez #fragmentu, nikdy null.
		/// </summary>
		public string TgtURIFine
		{
			get
			{
				// A null target gives the empty string; otherwise everything from the first '#' is
				// cut off, so "b.html#x" gives "b.html" and "#top" gives the empty string.
				if (strTgtURL == null) return "";
				int nHash = strTgtURL.IndexOf('#');
				return nHash < 0 ? strTgtURL : strTgtURL.Substring(0, nHash);
			}
		}

		public string Text
		{
			get { return strText; }
			set { strText = value; }
		}

		public string Title
		{
			get { return strTitle; }
			set { strTitle = value; }
		}
	}
}
