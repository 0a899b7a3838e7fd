/*
 * Library base exception that derives from SharpZipLib's base exception, so handlers catching that
 * type also catch this one; the constructors only pass their arguments on to the matching base
 * constructors.
 */
using System;
using System.Runtime.Serialization;

namespace ME.GZip
{
	/// <summary>
	/// Zakladni vyjimka knihovny, podtrida vyjimky balicku SharpZipLib.
	/// </summary>
	[Serializable]
	public class SharpZipBaseException : global::ICSharpCode.SharpZipLib.SharpZipBaseException
	{
		protected SharpZipBaseException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public SharpZipBaseException()
		{
		}

		public SharpZipBaseException(string message)
			: base(message)
		{
		}

		public SharpZipBaseException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
