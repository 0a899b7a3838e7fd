using System;

namespace ME.DNS.Record
{
	/// <summary>
	/// Represents a SOA record (start of a zone of authority).
	/// </summary>
	[Serializable]
	public class SOA : Base
	{
		private readonly string strPrimaryNameServer;
		private readonly string strResponsibleMailAddress;
		private readonly int nSerial;
		private readonly int nRefresh;
		private readonly int nRetry;
		private readonly int nExpire;
		private readonly int nDefaultTtl;

		/// <summary>
		/// Primary name server of the zone.
		/// </summary>
		public string PrimaryNameServer
		{
			get { return this.strPrimaryNameServer; }
		}

		/// <summary>
		/// Reads the data in wire order: two names, then five 32-bit values.
		/// </summary>
		internal SOA(Pointer pointer, ME.DNS.ResourceRecord.Base baseRec):
			base(baseRec)
		{
			strPrimaryNameServer = pointer.ReadDomain();
			strResponsibleMailAddress = pointer.ReadDomain();
			nSerial = pointer.ReadInt();
			nRefresh = pointer.ReadInt();
			nRetry = pointer.ReadInt();
			nExpire = pointer.ReadInt();
			nDefaultTtl = pointer.ReadInt();
		}
	}
}
