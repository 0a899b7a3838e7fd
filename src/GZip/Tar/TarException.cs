using System;
using System.Runtime.Serialization;

namespace ME.GZip.Tar
{
	/// <summary>
	/// TarException represents exceptions specific to Tar classes and functions
	/// </summary>
	
	[Serializable]
	public class TarException : SharpZipBaseException {

		/// <summary>
		/// Deserialization constructor.
		/// </summary>
		protected TarException(SerializationInfo info, StreamingContext context): base(info, context) 
		{
		}

		/// <summary>
		/// Initialise a new instance of TarException.
		/// </summary>
		public TarException() 
		{
		}
		
		/// <summary>
		/// Initialise a new instance of TarException for the specified message.
		/// </summary>
		/// <param name="message">The message describing the error.</param>
		public TarException(string message) : base(message)
		{
		}
		
		/// <summary>
		/// Initialise a new instance of TarException for the specified message
		/// and exception.
		/// </summary>
		/// <param name="message">The message describing the error.</param>
		/// <param name="exception">The exception that is the cause of the current exception.</param>
		public TarException(string message, Exception exception) : base(message, exception)
		{
		}
	}
}
