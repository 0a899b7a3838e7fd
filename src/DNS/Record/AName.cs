/*
 * Builds an IPv4 address record on top of a base record from four bytes read in order from a
 * Pointer, and exposes the address as an IPAddress and as dotted text.
 */
namespace ME.DNS.Record
{
    public class AName : Base {
        internal System.Net.IPAddress _ipAddress;
        public System.Net.IPAddress IPAddress {
            get {
                return _ipAddress;
            }
        }
        public string IPString {
            get {
                return _ipAddress.ToString();
            }
        }

        public override string ToString() {
            return _ipAddress.ToString();
        }

        internal AName(Pointer pointer, ME.DNS.ResourceRecord.Base baseRec) : base(baseRec) {
            byte nOctet1 = pointer.ReadByte();
            byte nOctet2 = pointer.ReadByte();
            byte nOctet3 = pointer.ReadByte();
            byte nOctet4 = pointer.ReadByte();
            _ipAddress = System.Net.IPAddress.Parse(string.Format("{0}.{1}.{2}.{3}", nOctet1, nOctet2, nOctet3, nOctet4));
        }
    }
}
