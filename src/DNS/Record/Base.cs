using System;

namespace ME.DNS.Record
{
	/// <summary>
	/// Společný základ záznamů (A, NS, MX, SOA); patří k položce odpovědi, ze které byl přečten.
	/// </summary>
	[Serializable]
	public abstract class Base
	{
		/// <summary>
		/// Položka odpovědi (jméno, typ, třída, TTL), ke které záznam patří.
		/// </summary>
		private readonly ME.DNS.ResourceRecord.Base resourceRecord;

		internal Base(ME.DNS.ResourceRecord.Base baseRec)
		{
			this.resourceRecord = baseRec;
		}
	}
}
