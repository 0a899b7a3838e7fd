/*
 * FileTicket describes one file entry whose bytes live in memory, in a local file, or are known
 * only from metadata (external). The entry stays typeless until one of the Init methods runs, and
 * that type decides two things: where GetData reads bytes from, and whether setting LastModified
 * or Attributes also writes to disk. CopyToFile uses GetData to write the bytes to a new file.
 * Tickets sort case-insensitively by path, and GetTotalFileLength sums ticket sizes held as values
 * in a SortedList. CrcSums holds a length and several checksums with a field-by-field order, and
 * CrcSumsComparer exposes that order as an IComparer, for example for SortedList keys.
 */
namespace ME.Ut
{
	using System;
	using System.IO;
	using System.Diagnostics;
    using System.Collections;
    
    /// <summary> Drzi nazev souboru </summary>
    public class FileTicket : IComparable
    {
        /// <summary>
        /// Name the ticket is listed under (per InitFromLocalFile, the name written into the zip);
        /// CompareTo orders tickets by it, ignoring case.
        /// </summary>
        private string strPath;            // sem v Fileosystemu
        /// <summary>
        /// Set only by InitFromLocalFile; the LastModified and Attributes setters write to this
        /// file, and GetData reads from it.
        /// </summary>
        private string strLocalFilePath;   // odkud v Localu
        private long nFileSize;
        private DateTime dateCreated;
        private DateTime dateModified;
        private FileAttributes attr;

        /// <summary>
        /// Chooses the GetData branch and whether the setters touch the disk; stays Undefined until
        /// an Init method runs.
        /// </summary>
        private TicketType eType;
        /// <summary>
        /// Used only for Memory tickets; InitFromMemory stores the caller's array reference, so
        /// later changes to that array show up in GetData.
        /// </summary>
        private byte[] arrData;
        private string strDomain;

        enum TicketType
        {
            Undefined = -1,
            Memory,
            LocalFile,
            ExternalFile
        };

        #region Public properties

        public string Path
        {
            get { return strPath; }
        }
        public long Size
        {
            get { return nFileSize; }
        }
        public string Domain
        {
            get { return strDomain; }
            set { strDomain = value; }
        }
        public DateTime Created
        {
            get { return dateCreated; }
        }
        /// <summary> Poslední změna, v databázi jde o čas nahrání </summary>
        public DateTime LastModified
        {
            get { return dateModified; }
            // The value is always stored; only LocalFile tickets also write it to disk.
            set
            {
                dateModified = value;
                if (eType == TicketType.LocalFile)
                {
                    // The current attributes are saved first so the read-only flag can be put back
                    // after the times are changed.
                    FileAttributes attrTmp = System.IO.File.GetAttributes(strLocalFilePath);

                    // cast s read-only jsme schopni nastavit
                    if ((attrTmp & FileAttributes.ReadOnly) != 0)
                    {
                        // Setting Normal clears every attribute, not only read-only; the saved
                        // attrTmp restores all of them afterwards.
                        System.IO.File.SetAttributes(strLocalFilePath, FileAttributes.Normal);
                    }

                    // All three disk times get the same value, and dateCreated follows, so a later
                    // HaveIdenticalAttributes compares against the new creation time.
                    System.IO.File.SetLastAccessTimeUtc(strLocalFilePath, value);
                    System.IO.File.SetCreationTimeUtc(strLocalFilePath, value);
                    dateCreated = value;
                    System.IO.File.SetLastWriteTimeUtc(strLocalFilePath, value);

                    // vracime cast read-only
                    if ((attrTmp & FileAttributes.ReadOnly) != 0)
                    {
                        System.IO.File.SetAttributes(strLocalFilePath, attrTmp);
                    }
                }
            }
        }
        public FileAttributes Attributes
        {
            get { return attr; }
            set
            {
                attr = value;
                if (eType == TicketType.LocalFile)
                {
                    // For other ticket types the attributes are kept only in the field.
                    System.IO.File.SetAttributes(strLocalFilePath, value);
                }
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// A ticket built this way has type Undefined, so GetData falls into its default branch and
        /// returns null; call an Init method first.
        /// </summary>
        public FileTicket()
        {
            strPath = null;
            strLocalFilePath = null;
            nFileSize = 0;
            eType = TicketType.Undefined;
            arrData = null;
        }

        /// <summary> Compare two FileTickets </summary>
        /// <returns> 1 if one is invalid or null </returns>
        public int CompareTo(Object obj)
        {
            // Anything that is not a FileTicket, including null, sorts before this ticket.
            FileTicket comp = obj as FileTicket;
            if (comp == null)
            {
                return 1;
            }
            // Case is ignored, so "Dir\A.txt" and "dir\a.TXT" compare as 0; both tickets need a
            // non-null path, or ToLower throws.
            return strPath.ToLower().CompareTo(comp.strPath.ToLower());
        }
        
        #endregion

        #region Static methods

        /// <summary>
        /// Adds up Size over the list's values and ignores the keys; for tickets of 10, 20 and 5
        /// bytes it returns 35, and an empty list gives 0. Every value must be a FileTicket.
        /// </summary>
        public static long GetTotalFileLength(SortedList arrFileList)
        {
            long nTotalLength = 0;
            foreach (DictionaryEntry entry in arrFileList)
            {
                FileTicket ticket = entry.Value as FileTicket;
                nTotalLength += ticket.Size;
            }
            return nTotalLength;
        }

        #endregion

        #region Public methods

        /// <summary> Samostatny soubor - klidne jen z pameti </summary>
        public void InitFromMemory(string strPath, byte[] arrData)
        {
            this.strPath = strPath;
            this.strLocalFilePath = null;
            // arrData must not be null; its length becomes the size.
            this.nFileSize = arrData.Length;
            // Creation and modification time both become the current UTC time.
            dateCreated = DateTime.UtcNow;
            dateModified = dateCreated;
            attr = FileAttributes.Normal;
            eType = TicketType.Memory;
            this.arrData = arrData;
        }

        /// <summary> Soubor ve standardnim FS </summary>
        /// <param name="strPath"> Bude zapsan pod timto jmenem v zip </param>
        public void InitFromLocalFile(string strLocalFilePath, string strPath)
        {
            // The listing name is checked by File.CheckFilePathChars before any field is assigned.
            File.CheckFilePathChars(strPath);

            this.strPath = strPath;
            this.strLocalFilePath = strLocalFilePath;

            FileInfo fi = new FileInfo(strLocalFilePath);

            dateModified = System.IO.File.GetLastWriteTimeUtc(strLocalFilePath);
            attr = System.IO.File.GetAttributes(strLocalFilePath);

            if (!fi.Exists)
            {
                throw new Exception("Soubor \"" + strLocalFilePath + "\" nenalezen");
            }

            nFileSize = fi.Length;
            dateCreated = fi.CreationTimeUtc;
            // The type switches to LocalFile only at the end, so the setters start writing to disk
            // only once size and times are filled in.
            eType = TicketType.LocalFile;
            arrData = null;
        }

        /// <summary> Soubor v internetu </summary>
        public void InitByExternalFileName(string strPath, 
            long nFileSize,
            DateTime dateCreated,
            DateTime dateModified,
            FileAttributes attr)
        {
            // Only this Init passes the path through File.PurifyPath. No data is kept, and GetData
            // has no branch for ExternalFile, so it returns null after a debug assertion.
            this.strPath = File.PurifyPath(strPath);
            this.strLocalFilePath = null;
            this.nFileSize = nFileSize;
            this.dateCreated = dateCreated;
            this.dateModified = dateModified;
            this.attr = attr;
            eType = TicketType.ExternalFile;
            arrData = null;
        }

        /// <summary> Porovnat aktualni atributy se ziskanymi </summary>
        /// <param name="strSecondFilePath"> Obyc. jiny soubor </param>
        /// <returns> Zda muze byt soubor prepsan novym </returns>
        public bool HaveIdenticalAttributes(string strSecondFilePath)
        {
            // Size, creation time, last-write time (both UTC) and attributes must all match the
            // given file; a missing file gives false.
            FileInfo fi = new FileInfo(strSecondFilePath);
            if (fi.Exists
                && nFileSize == fi.Length
                && dateCreated == fi.CreationTimeUtc
                && dateModified == fi.LastWriteTimeUtc
                && Attributes == fi.Attributes)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary> Nacti data - zavisi na lokaci souboru </summary>
        public byte[] GetData()
        {
            switch (eType)
            {
                case TicketType.Memory:
                    return arrData;
                case TicketType.LocalFile:
                    using (FileStream stream = new FileStream(strLocalFilePath, FileMode.Open, FileAccess.Read))
                    {
                        // This local shadows the field, which stays null, so every call reads the
                        // whole file from disk again.
                        byte[] arrData = new byte[stream.Length];
                        // The whole file is read with a single Read call; the assertion checks
                        // that all bytes came back.
                        int nRes = stream.Read(arrData, 0, (int)stream.Length);
                        Debug.Assert(nRes == stream.Length);
                        stream.Close();
                        return arrData;
                    }
                default:
                    Debug.Assert(false);
                    return null;
            }
        }

        /// <summary> Nekopiruj cilovy soubor - udela si ho znovu sama. Ne v domaine! </summary>
        public void CopyToFile(string strTargetPath)
        {
            FileStream stream = null;
            try
            {
                // The data is fetched before the directory is created, so a failed read leaves no
                // new directory behind.
                byte[] arrData = GetData();
                File.CreateDirForFile(strTargetPath);

                // FileMode.Create truncates an existing target file.
                stream = new FileStream(strTargetPath, FileMode.Create, FileAccess.ReadWrite);
                stream.Write(arrData, 0, arrData.Length);
            }
            finally
            {
                // The stream is closed even when writing fails; the null check covers failures
                // that happen before it is opened.
                if (stream != null) stream.Close();
            }
        }

        #endregion
    }

    /// <summary> Ma za ukol srovnavat CRC a sumy souboru  </summary>
    public class CrcSums
    {
        /// <summary>
        /// The first differing field decides, in this order: length, CRC16, CRC32, CRC64, Posix,
        /// BSD, SysV. nAdler32 is not compared, so sums that differ only there compare as equal.
        /// </summary>
        public int CompareTo(CrcSums b)
        {
            // Delky
            if (this.nLength != b.nLength)
            {
                // The sign and size of the int difference give the order; for example, 100 against
                // 40 returns 60.
                return this.nLength - b.nLength;
            }
            // CRC16
            else if (this.nCRC16 != b.nCRC16)
            {
                // Both UInt16 values are promoted to int before subtracting, so 5 against 65535
                // gives -65530 and cannot overflow.
                return this.nCRC16 - b.nCRC16;
            }
            // CRC32
            else if (this.nCRC32 != b.nCRC32)
            {
                // Wider unsigned values are compared with > instead of subtracted, because their
                // difference may not fit an int.
                return this.nCRC32 > b.nCRC32 ? 1 : -1;
            }
            // CRC64
            else if (this.nCRC64 != b.nCRC64)
            {
                return this.nCRC64 > b.nCRC64 ? 1 : -1;
            }
            // Posix
            else if (this.nPosix != b.nPosix)
            {
                return this.nPosix > b.nPosix ? 1 : -1;
            }
            // BSD
            else if (this.nBSDSum != b.nBSDSum)
            {
                return this.nBSDSum - b.nBSDSum;
            }
            // SysV
            else if (this.nSysVSum != b.nSysVSum)
            {
                return this.nSysVSum - b.nSysVSum;
            }
            else
            {
                return 0;
            }
        }
        public int nLength = 0;
        public UInt32 nAdler32 = 0;
        public UInt16 nCRC16 = 0;
        public UInt32 nCRC32 = 0;
        public UInt64 nCRC64 = 0;
        public UInt32 nPosix = 0;
        public UInt16 nBSDSum = 0;
        public UInt16 nSysVSum = 0;

        public CrcSums()
        {
        }
    }
    /// <summary> Sorting CrcSums classes </summary>
    public class CrcSumsComparer : IComparer
    {
        /// <summary> Umoznuji v System.Collection.SortedList zadat typ keys - musi mit metodu Compare(Object,Object) </summary>
        public int Compare(Object a, Object b)
        {
            // A null or non-CrcSums argument fails the is test and throws ArgumentException.
            if (a is CrcSums && b is CrcSums)
            {
                return (a as CrcSums).CompareTo(b as CrcSums);
            }
            else
            {
                throw new ArgumentException("Neznámý typ při porovnávání");
            }
        }
    };
}
