namespace ME.DNS.ResourceRecord
{
    #region using

    using System;

    #endregion

    /// <summary>
    /// DNS Query Messages additional record section record
    /// </summary>
    [Serializable()]
    public class AdditionalRecord : Base
    {
        /// <summary>
        /// Initializes a new instance of the AdditionalRecord class
        /// </summary>
        /// <param name="pointer">message pointer</param>
        internal AdditionalRecord(Pointer pointer) : base(pointer)
        {
        }
    }
}
