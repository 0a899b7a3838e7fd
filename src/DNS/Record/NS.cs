namespace ME.DNS.Record {
    /// <summary>
    /// Contains an authoritative name server entry.
    /// </summary>
    public class NS : Base {
        private readonly string strDomainName;
        /// <summary>
        /// Name of name server.
        /// </summary>
        public string DomainName {
            get { return strDomainName; }
        }
        public override string ToString() {return strDomainName;}
        internal NS(Pointer pointer, ResourceRecord.Base baseRec) :
            base(baseRec) {
            strDomainName = pointer.ReadDomain();
        }
    }
}
