using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace ME.GZip.BZip2
{
	/// <summary>
	/// BZip2Exception represents exceptions specific to Bzip2 algorithm
	/// </summary>
	[Serializable]
	public class BZip2Exception : SharpZipBaseException {
		/// <summary>
		/// Initialise a new instance of <see cref="BZip2Exception"></see> class.
		/// </summary>
		protected BZip2Exception(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}
		/// <summary>
		/// Initialise a new instance of <see cref="BZip2Exception"></see> class.
		/// </summary>
		public BZip2Exception() {
		}
		/// <summary>
		/// Initialise a new instance of <see cref="BZip2Exception"></see> class with a specified message.
		/// </summary>
		/// <param name="message">Message describing the exception.</param>
		public BZip2Exception(string message)
			: base(message) {
		}
		/// <summary>
		/// Initialise a new instance of <see cref="BZip2Exception"></see> class with a specified message
		/// and outer exception
		/// </summary>
		/// <param name="message">message describing the exception.</param>
		/// <param name="exception">The exception that is the cause of the current exception.</param>
		public BZip2Exception(string message, Exception exception) :
			base(message, exception){
		}
	}
}
