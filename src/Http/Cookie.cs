/*
 * Holds one HTTP cookie's attributes as plain settable properties and offers two helpers.
 * CookieString formats the name and value for a Cookie header, and PathMatchesURL tests whether a
 * URL's path falls under the cookie's Path.
 */
using System;

namespace ME.Http
{
	/// <summary>
	/// HTTP cookie.
	/// </summary>
	public class Cookie
	{
		private string strName = null;
		/// <summary>
		/// name
		/// </summary>
		public string Name
		{
			get {return strName;}
			set {strName = value;}
		}

		private string strValue = null;
		/// <summary>
		/// value
		/// </summary>
		public string Value
		{
			get {return strValue;}
			set {strValue = value;}
		}

		/// <summary>
		/// DateTime.MinValue marks an expiry that is not known, not a real date.
		/// </summary>
		private DateTime dtExpires = System.DateTime.MinValue; // unknown

		/// <summary>
		/// time of expired, value is not supported if it is DateTime.MinValue
		/// </summary>
		public DateTime Expires
		{
			get {return dtExpires;}
			set {dtExpires = value;}
		}

		private string strDomain = null;
		/// <summary>
		/// Binding of cookie to subdomain, network host, etc
		/// </summary>
		public string Domain
		{
			get {return strDomain;}
			set {strDomain = value;}
		}

		private string strPath = null;
		/// <summary>
		/// Binding of cookie to the URL filename adress
		/// </summary>
		public string Path
		{
			get {return strPath;}
			set {strPath = value;}
		}

		private bool bSecure = false;
		/// <summary>
		/// True when cookie binding to https
		/// </summary>
		public bool Secure
		{
			get {return bSecure;}
			set {bSecure = value;}
		}

		private bool bHttpOnly = false;
		/// <summary>
		/// unsupported value
		/// </summary>
		public bool HttpOnly
		{
			get {return bHttpOnly;}
			set {bHttpOnly = value;}
		}

		/// <summary>
		/// Returns string which are suitable for cookie header in POST method
		/// </summary>
		public string CookieString
		{
			get
			{
				// String concatenation turns null into an empty string, so Name "sid" with Value
				// null gives "sid=;". Domain, path and the other attributes are never included.
				return Name + "=" + Value + ";";
			}

		}
		public Cookie()
		{
		}

		/// <summary>
		/// Returns true if the path part of the URL lies within the cookie's Path.
		/// </summary>
		public bool PathMatchesURL(string strURL)
		{
			// The URL is first reduced by GetURLRightPartWithoutParams, and that result, not the
			// full URL, is checked against Path.
			string rightPart = ME.Ut.File.GetURLRightPartWithoutParams(strURL);

			return ME.Ut.File.IsPathInDir(rightPart, Path);
		}

		


	}
}
