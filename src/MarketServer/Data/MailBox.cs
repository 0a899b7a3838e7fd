/*
 * Holds the data of one mailbox in public fields, some of which are also exposed through
 * properties. The properties add no checks or conversion: FullName and Host read and write the
 * public fields strFullName and strHost, and ID wraps the private nID.
 */
namespace ME.MarketServer.Data
{
	/// <summary>
	/// Summary description for MailBox.
	/// </summary>
	public class MailBox
	{
        #region Members
        /// <summary>
        /// Only the public field exposes Name; no property wraps it, unlike FullName and Host.
        /// </summary>
        public string strName = null;
        public string strFullName = null;
        public string strHost = null;
        /// <summary>
        /// Numeric members start at 0 and string members at null. Nothing in the class validates or
        /// fills them, so a new instance keeps these defaults until a caller assigns values.
        /// </summary>
        public int nLimitKB = 0;
        public string strPostOffice = null;
        public int nSize = 0;
        public int nStatus = 0;
        /// <summary>
        /// Because this field is private, the ID property is the only way to read or set it.
        /// </summary>
        private int nID;
        #endregion Members

        // ================================================================
        #region Acccessors

        #region ID
        public int ID
        {
            // -------------------------------------------
            /// <summary>
            /// Vrací ID typu int
            /// </summary>
            /// <returns>ID</returns>
            // -------------------------------------------
            get { return nID; }
            // -------------------------------------------
            /// <summary>
            /// Nastavuje ID typu int
            /// </summary>
            // -------------------------------------------
            set { nID = value; }
        }
        #endregion

        #region FullName
        /// <summary>
        /// Reads and writes strFullName directly, so a value written through the field or the
        /// property shows up through the other.
        /// </summary>
        public string FullName
        {
            // -------------------------------------------
            /// <summary>
            /// Vrací FullName typu string
            /// </summary>
            /// <returns>FullName</returns>
            // -------------------------------------------
            get { return strFullName; }
            // -------------------------------------------
            /// <summary>
            /// Nastavuje FullName typu string
            /// </summary>
            // -------------------------------------------
            set { strFullName = value; }
        }
        #endregion

        #region Host
        /// <summary>
        /// Shares storage with strHost in the same way.
        /// </summary>
        public string Host
        {
            // -------------------------------------------
            /// <summary>
            /// Vrací Host typu string
            /// </summary>
            /// <returns>Host</returns>
            // -------------------------------------------
            get { return strHost; }
            // -------------------------------------------
            /// <summary>
            /// Nastavuje Host typu string
            /// </summary>
            // -------------------------------------------
            set { strHost = value; }
        }
        #endregion

        #endregion Accessors
        // ================================================================

        public MailBox()
		{
		}
	}
}
