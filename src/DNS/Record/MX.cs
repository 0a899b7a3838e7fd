/*
 * Holds a DNS MX record: the preference and mail server domain are read from the record data when
 * the record is built, then exposed read-only. Records sort by preference, then by domain name,
 * and count as equal only when both values match.
 */
using System;
using ME.DNS;
using ME.DNS.ResourceRecord;

namespace ME.DNS.Record 
{
	/// <summary>
	/// Represents a MX record.
	/// </summary>
	[Serializable]
	public class MX : Base, IComparable
	{
		/// <summary> 
		/// Domain Name.
		/// </summary>
		private readonly string strDomainName;

		/// <summary> 
		/// Preference.
		/// </summary>
		private readonly int nPreference;

		/// <summary>
		/// Domain Name. 
		/// </summary>
		public string DomainName
		{
			get { return this.strDomainName; }
		}

		/// <summary>
		/// Preference.
		/// </summary>
		public int Preference
		{
			get { return this.nPreference; }
		}

		/// <summary>
		/// Returns the string representation of the object.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return String.Format("Mail Server = {0}, Preference = {1}", strDomainName, nPreference.ToString());
		}

		internal MX(Pointer pointer, ME.DNS.ResourceRecord.Base baseRec):
			base(baseRec)
		{
			// The preference must be read before the domain because the MX record data carries the
			// 16-bit preference first and the exchange name after it.
			nPreference = pointer.ReadShort();
			strDomainName = pointer.ReadDomain();
		}

		/// <summary>
		/// Compares this object with the given object.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public int CompareTo(Object obj)
		{
			MX mx = (MX) obj;

			// Lower preference sorts first: this = 10 and mx = 20 gives -1. On equal preference
			// the negated reverse comparison orders by domain name ascending. A null or non-MX
			// argument makes the cast or field access throw.
			if (mx.nPreference < nPreference)
				return(1); 
			else if (mx.nPreference > nPreference)
				return(-1);
			else
				return(-mx.strDomainName.CompareTo(strDomainName));
		}

		/// <summary>
		/// Determines if the given object is equal to this object.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override Boolean Equals(Object obj)
		{
			// Standard
			if (obj == null)
				return(false);
			if (this.GetType() != obj.GetType())
				return(false);

			// Correct data
			MX mx = (MX) obj;
			if (mx.nPreference != nPreference)
				return(false);
			if (mx.strDomainName != strDomainName)
				return(false);

			return(true);
		}

		/// <summary>
		/// Returns a hashcode for this object.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Hashing only the preference stays consistent with Equals, because equal records
			// always share a preference.
			return (nPreference);
		}
	}
}
