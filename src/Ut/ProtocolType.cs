namespace ME.Ut
{
	/// <summary>
	/// Protokol URL adresy.
	/// </summary>
	public enum ProtocolType
	{
		Unknown,
		FILE,
		HTTP,
		HTTPS,
		FTP,
		MAILTO,
		Javascript
	}
}
