using System.IO;

namespace ShellLib
{
    public class ShellAddRecent
    {

        /// <summary>
        ///     Options for SHAddToRecentDocs
        /// </summary>
        public enum ShellAddRecentDocs : int
        {
            SHARD_PIDL = 0x00000001,
            SHARD_PATHA = 0x00000002,
            SHARD_PATHW = 0x00000003
        }

        /// <summary>
        ///     Adds item to recent doc list and TaskBar shortcut list
        /// </summary>
        /// <param name="path">Path to file to add</param>
        public static void AddToList(string path)
        {
            // SHARD_PATHW means path is passed as a wide (Unicode) string.
            ShellApi.SHAddToRecentDocs((uint)ShellAddRecentDocs.SHARD_PATHW, path);
        }

        /// <summary>
        ///     Clears recent doc list
        /// </summary>
        public static void ClearList()
        {
            // A null item with SHARD_PIDL makes the shell clear the whole recent list.
            ShellApi.SHAddToRecentDocs((uint)ShellAddRecentDocs.SHARD_PIDL, System.IntPtr.Zero);
        }

       
    }
}
