namespace ME.DNS.ResourceRecord
{
    #region using

    using System;

    #endregion

    /// <summary>
    /// DNS Query Messages answer section record
    /// </summary>
    [Serializable()]
    public class Answer : Base
    {
        /// <summary>
        /// Initializes a new instance of the Answer class
        /// </summary>
        /// <param name="pointer">message pointer</param>
        internal Answer(Pointer pointer) : base(pointer)
        {
        }
    }
}
