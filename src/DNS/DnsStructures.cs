namespace ME.DNS
{
	/// <summary>
	/// Four-bit DNS header opcode, so values stay within 0 to 15.
	/// </summary>
	public enum EOpcode
	{
		// Query: A standard query (QUERY),
		StandardQuery	= 0,

		// Query: An inverse query (IQUERY)
		InverseQuerty	= 1,

		// Query: A server status request (STATUS),
		StatusRequest	= 2,

		// Query: Reserverd for Futher use
		Reserverd3		= 3,
		Reserverd4		= 4,
		Reserverd5		= 5,
		Reserverd6		= 6,
		Reserverd7		= 7,
		Reserverd8		= 8,
		Reserverd9		= 9,
		Reserverd10		= 10,
		Reserverd11		= 11,
		Reserverd12		= 12,
		Reserverd13		= 13,
		Reserverd14		= 14,
		Reserverd15		= 15
	};
	/// <summary>
	/// DNS response codes; values are read as header numbers.
	/// </summary>
	public enum EReturnCode
	{
		Success			= 0,
		FormatError		= 1,
		ServerFailure	= 2,
		NameError		= 3,
		NotImplemented	= 4,
		Refused			= 5,
		Other			= 6
	}
	/// <summary>
	/// Numeric values are DNS record type codes, so members are not in numeric order.
	/// </summary>
	public enum EDnsType
	{
		None	= 0,
		ANAME	= 1,
		NS		= 2,
		SOA		= 6,
		MX		= 15,
		AAAA	= 28,
		A6		= 38,
		CNAME	= 5
	}
	/// <summary>
	/// DNS class codes, where IN is the Internet class.
	/// </summary>
	public enum EDnsClass
	{
		None	= 0,
		IN		= 1,
		CS		= 2,
		CH		= 3,
		HS		= 4
	}
}
