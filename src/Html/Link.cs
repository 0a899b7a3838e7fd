namespace ME.Html
{
	/// <summary>
	/// Odkaz nalezeny ve strance: odkud (SrcURL), kam (TgtURL) a ve kterem elementu.
	/// </summary>
	public class Link
	{
		private string strSrcURL;
		private string strTgtURL;
		private Element elem = null;
		private string strText = null;
		private string strTitle = null;

		public Link(string strSrcURL, string strTgtURL, Element elem)
		{
			this.strSrcURL = strSrcURL;
			this.strTgtURL = strTgtURL;
			this.elem = elem;
		}

		public Link(string strSrcURL, string strTgtURL, StringContent stcRaw)
		{
			this.strSrcURL = strSrcURL;
			this.strTgtURL = strTgtURL;
		}

		public string SrcURL
		{
			get { return strSrcURL; }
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
				if (strTgtURL == null) return "";
				int nHash = strTgtURL.IndexOf('#');
				return nHash < 0 ? strTgtURL : strTgtURL.Substring(0, nHash);
			}
		}

		public Element Element
		{
			get { return elem; }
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
