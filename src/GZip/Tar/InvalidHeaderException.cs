using System;
using System.Runtime.Serialization;

namespace ME.GZip.Tar
{
	/// <summary>
	/// Represents an exception for an invalid tar header
	/// </summary>

	[Serializable]
	public class InvalidHeaderException : TarException {

		/// <summary>
		/// Deserialization constructor.
		/// </summary>
		protected InvalidHeaderException(SerializationInfo information, StreamingContext context) : base(information, context) 
		{
		}

		/// <summary>
		/// Initialise a new instance of InvalidHeaderException.
		/// </summary>
		public InvalidHeaderException() 
		{
		}

		/// <summary>
		/// Initialises a new instance with message.
		/// </summary>
		public InvalidHeaderException(string message) : base(message) 
		{
		}

		/// <summary>
		/// Initialise a new instance of the InvalidHeaderException.
		/// </summary>
		/// <param name="message">A message describing the error.</param>
		/// <param name="exception">The exception that is the cause of the current exception.</param>
		public InvalidHeaderException(string message, Exception exception) : base(message, exception) 
		{
		}
	}
}
