using System;
using System.Runtime.Serialization;

namespace ME.GZip.Zip
{
    /// <summary>
    /// Serializable with a protected serialization constructor, so the exception can cross remoting
    /// or application domain boundaries and rebuild on the other side.
    /// </summary>
    [Serializable]
    public class ZipException : SharpZipBaseException
    {
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the ZipException class from serialized data.
		/// </summary>
		protected ZipException(SerializationInfo info, StreamingContext context)
			:base(info, context)
		{
		}

		/// <summary>
		/// Initializes a new instance of the ZipException class.
		/// </summary>
		public ZipException()
		{
		}

		/// <summary>
		/// Initiailizes an ZipException with its message string set to
		/// <code>message</code>.
		/// </summary>
		/// <param name="message">A <see cref="string"/> that describes the error.</param>
		public ZipException( string message )
			: base( message )
		{
		}

		/// <summary>
		/// Initializes a new instance of the ZipException class with a specified error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">A <see cref="string"/> that describes the error.</param>
		/// <param name="exception">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
		public ZipException( string message, Exception exception )
			: base( message, exception )
		{
		}
		#endregion
    }
}
