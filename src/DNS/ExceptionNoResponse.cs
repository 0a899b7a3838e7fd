/*
 * Defines a serializable exception type with constructors for no arguments, an inner exception
 * alone, a message with an inner exception, and deserialization.
 */
using System;
using System.Runtime.Serialization;
namespace ME.DNS {
    /// <summary>
    /// This exception is thrown when a query cannot be answered and there is no error -
    /// neither on client side nor on server side.
    /// </summary>
	[Serializable]
	public class ExceptionNoResponse : SystemException {
		public ExceptionNoResponse() {}
		public ExceptionNoResponse(Exception innerException) : base(null, innerException) {}
        public ExceptionNoResponse(string message, Exception innerException) : base(message, innerException) {}
		/// <summary>
		/// Used by the runtime serializer to rebuild the exception from stored data.
		/// </summary>
		protected ExceptionNoResponse(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
}
