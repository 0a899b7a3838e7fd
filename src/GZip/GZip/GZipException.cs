using System;

namespace ME.GZip.GZip {
    /// <summary>
    /// GZip exception class.
    /// </summary>
    [Serializable()]
    public class GZipException : SharpZipBaseException {
        #region Constructors
        /// <summary>
        /// Initialise a new instance of <see cref="GZipException"></see>.
        /// </summary>
        public GZipException() {
        }
        
        /// <summary>
        /// Initialise a new instance of <see cref="GZipException"></see> with its message string.
        /// </summary>
        /// <param name="message">A <see cref="string"/> that describes the error.</param>
        public GZipException(string message) : base(message) {
        }
        
        /// <summary>
        /// Initialise a new instance of <see cref="GZipException"></see>.
        /// </summary>
        /// <param name="message">A <see cref="string"/> that describes the error.</param>
        /// <param name="innerException">The <see cref="Exception"/> that caused this exception.</param>
        public GZipException(string message, Exception innerException) : base(message, innerException) {
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GZipException"></see> class with serialized data.
        /// </summary>
        /// <param name="info">
        /// <see cref="System.Runtime.Serialization.SerializationInfo"></see> that holds the serialized object data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// <see cref="System.Runtime.Serialization.StreamingContext"></see> that contains contextual information about the source or destination.
        /// </param>
        protected GZipException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {            
        }

        #endregion

    }
}
