using System;
using System.Net;

namespace ME.Http
{
	/// <summary>
	/// Cookies jedne session, ulozene podle domeny a cesty.
	/// </summary>
	public class CookieCollection
	{
		private CookieContainer container = new CookieContainer();

		/// <summary>
		/// Ulozi cookies z hlavicky Set-Cookie odpovedi na strURL.
		/// </summary>
		public void Add(string strSetCookieHeader, string strURL)
		{
			container.SetCookies(new Uri(strURL), strSetCookieHeader);
		}

		/// <summary>
		/// Cookies pro strURL ve tvaru "a=1;b=2;", null pokud zadna nepatri.
		/// </summary>
		public string GetCookieString(string strURL)
		{
			string strCookies = null;
			foreach (System.Net.Cookie cookie in container.GetCookies(new Uri(strURL)))
				strCookies += cookie.Name + "=" + cookie.Value + ";";
			return strCookies;
		}
	}
}
