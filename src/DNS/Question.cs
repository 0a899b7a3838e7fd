namespace ME.DNS
{
	using System;

	/// <summary>
	/// A question held by a DNS query.
	/// </summary>
	[Serializable]
	public class Question
	{
		private readonly string							strDomain;
		private readonly EDnsType						eDnsType;
		private readonly EDnsClass						eDnsClass;

		/// <summary>
		/// Gets the domain being queried for.
		/// </summary>
		public string Domain
		{
			get
			{
				return strDomain;
			}
		}
		
		/// <summary>
		/// Gets the DNS type being queried for.
		/// </summary>
		public EDnsType Type
		{
			get
			{
				return eDnsType;
			}
		}

		/// <summary>
		/// Gets the DNS class being queried for. For most queries, this is going to be EDnsClass.IN.
		/// </summary>
		public EDnsClass Class
		{
			get
			{
				return eDnsClass;
			}
		}

		/// <summary>
		/// Initializes a new instance of this class. An example, if you were querying
		/// the mx record for hotmail, you would do something like:
		/// 
		/// <code>new Question("hotmail.com", EDnsType.MX, EDnsClass.IN)</code>
		/// 
		/// </summary>
		/// <param name="domain">The domain to query for.</param>
		/// <param name="dnsType">The DNS Type to query for.</param>
		/// <param name="dnsClass">The DNS Class to query for.</param>
		public Question(string domain, EDnsType dnsType, EDnsClass dnsClass)
		{
			// Only the domain is checked; type and class are enums and accept any value, including
			// ones without a named member.
			if(domain == null)
				throw new ArgumentNullException("domain");

			strDomain = domain;
			eDnsType = dnsType;
			eDnsClass = dnsClass;
		}
		
		/// <summary>
		/// Reads a question in wire order: the domain name first, then two 16-bit values for type
		/// and class. The order matters because each read advances the shared pointer.
		/// </summary>
		internal Question(Pointer pointer)
		{
			 strDomain = pointer.ReadDomain();
			 eDnsType = (EDnsType)pointer.ReadShort();
			 eDnsClass = (EDnsClass)pointer.ReadShort();
		}
	}
}
