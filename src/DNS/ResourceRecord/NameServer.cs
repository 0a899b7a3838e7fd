namespace ME.DNS.ResourceRecord
{
    #region using

    using System;

    #endregion

    /// <summary>
    /// DNS Query Messages server section record
    /// </summary>
    [Serializable()]
    public class NameServer : Base
    {
        /// <summary>
        /// Initializes a new instance of the NameServer class
        /// </summary>
        /// <param name="pointer">message pointer</param>
        internal NameServer(Pointer pointer) : base(pointer)
        {
        }
    }
}
