using System;

namespace ME.DNS.Record
{
	/// <summary>
	/// Společný základ záznamů (A, NS, MX, SOA).
	/// </summary>
	[Serializable]
	public abstract class Base
	{
		internal Base(ME.DNS.ResourceRecord.Base baseRec)
		{
		}
	}
}
