namespace ME.GZip.GZip
{
    /// <summary>
    /// This class contains constants used for gzip.
    /// </summary>
    public sealed class GZipConstants
    {
        /// <summary>
        /// The two gzip ID bytes read as one big-endian 16-bit value.
        /// </summary>
        public const int GZIP_MAGIC = 0x1F8B;

        /// <summary>
        /// Flag bit mask for text files.
        /// </summary>
        public const int FTEXT = 1;

        /// <summary>
        /// Flag bit mask for header CRC.
        /// </summary>
        public const int FHCRC = 2;

        /// <summary>
        /// Flag bit mask for extra headerfields.
        /// </summary>
        public const int FEXTRA = 4;

        /// <summary>
        /// Flag bit mask for file name.
        /// </summary>
        public const int FNAME = 8;

        /// <summary>
        /// Flag bit mask for file comment.
        /// </summary>
        public const int FCOMMENT = 16;

        /// <summary>
        /// Ensure non-instantiability.
        /// </summary>
        private GZipConstants() { }
    }
}
