/*
 * Holds the connection data for a proxy server as public fields: server, port, user name and
 * password, which default to null or zero.
 */
namespace ME.Http.ProxySettings
{
    #region ProxySettings class
    public class ProxySettings
    {
        /// <summary>
        /// Proxy server
        /// </summary>
        public string URL = null;
        /// <summary>
        /// Port
        /// </summary>
        public int Port = 0;
        /// <summary>
        /// User name
        /// </summary>
        public string UserName = null;
        /// <summary>
        /// Password
        /// </summary>
        public string Password = null;
    }
    #endregion
}
