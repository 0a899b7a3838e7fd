namespace ME.DNS.ResourceRecord
{
    #region using

    using System;
    using ME.DNS.Record;

    #endregion

    /// <summary>
    /// DNS Query Messages server section record
    /// </summary>
    [Serializable()]
    public class Base
    {
        #region Fields

        private readonly string strDomain;
        private readonly EDnsType eDnsType;
        private readonly EDnsClass eDnsClass;
        private readonly int nTtl;
        private readonly ME.DNS.Record.Base _record;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets name of the domain
        /// </summary>
        public string Domain
        {
            get { return this.strDomain; }
        }

        /// <summary>
        /// Gets type of the record
        /// </summary>
        public EDnsType Type
        {
            get { return this.eDnsType; }
        }

        /// <summary>
        /// Gets type of the class
        /// </summary>
        public EDnsClass Class
        {
            get { return this.eDnsClass; }
        }

        /// <summary>
        /// Gets time after the record should be purged from cache
        /// </summary>
        public int Ttl
        {
            get { return this.nTtl; }
        }

        /// <summary>
        /// Gets record itself
        /// </summary>
        public ME.DNS.Record.Base Record
        {
            get { return this._record; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// CName are not yet implemented, and don't really work
        /// </summary>
        /// <param name="pointer">message pointer</param>
        private void TestCName(Pointer pointer)
        {
            string str = pointer.ReadDomain();
        }
        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the Base class
        /// </summary>
        /// <param name="pointer">message pointer</param>
        internal Base(Pointer pointer)
        {
            // Fields are read in DNS resource record order: name, type, class, TTL, data length.
            // Each read moves the pointer, so this order cannot change.
            this.strDomain = pointer.ReadDomain();
            this.eDnsType = (EDnsType)pointer.ReadShort();
            this.eDnsClass = (EDnsClass)pointer.ReadShort();
            // The TTL is read as a signed int.
            this.nTtl = pointer.ReadInt();
            // The data length is used only for types not listed.
            int nLength = pointer.ReadShort();

            // Known types read their own data through the pointer. Record stays null for CNAME and
            // for any type not listed.
            switch (this.eDnsType)
            {
                case EDnsType.NS:
                    this._record = new NS(pointer, this);
                    break;
                case EDnsType.MX:
                    this._record = new MX(pointer, this);
                    break;
                case EDnsType.ANAME:
                    this._record = new AName(pointer, this);
                    break;
                case EDnsType.SOA:
                    this._record = new SOA(pointer, this);
                    break;
                case EDnsType.CNAME:
                    this.TestCName(pointer);
                    break;
                default:
                    // Types not listed are passed over by their data length.
                    while (nLength-- > 0) pointer.ReadByte();
                    break;
            }
        }
        #endregion constructor
    }
}
