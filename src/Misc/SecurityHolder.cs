/*
 * Holds a user name and password pair as a Security type. MarketServer builds one from the server
 * account settings. The login members do nothing.
 */
using System.Web.Services.Protocols;

namespace ME.Misc
{
    public class SecurityHolder : Security
    {
        #region Static members

        public static SecurityHolder MarketServer
        {
            get
            {
                // Each access builds a new instance that reads the current settings values.
                return new SecurityHolder(ME.Settings.Manager.ServerUcet, ME.Settings.Manager.ServerHeslo );
            }
        }
        #endregion

        #region member for USER_NAME_PASSWORD
		
			public string UserName { get {return strUserName; }}
			public string Password { get {return strPassword; } }

			private string strUserName = null;
            private string strPassword = null;
		#endregion

        public SecurityHolder(string strUserName, string strPassword)
        {
            this.strUserName = strUserName;
            this.strPassword = strPassword;
        }

        /// <summary>
        /// Always false, because no login state is kept.
        /// </summary>
        public bool IsLoggedIn { get { return false; } }

        /// <summary>
        /// Returns false without attempting any login.
        /// </summary>
        public bool LoginIfNecessary() { return false; }

    }
}
