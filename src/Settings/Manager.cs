/*
 * Exposes application settings as static properties backed by string values in the registry key
 * one level above Application.UserAppDataRegistry. That key is opened writable by walking its path
 * down from the hive name. Most properties map a fixed value name to GetRegistryKey or its
 * no-message variant, and setters write through SetRegistryKey, where null deletes the value.
 * Credential values pass through a per-character XOR mask both when written and when read.
 * Wrappers such as DomenaCZUcet throw on an empty value, Raw forms return it as is, and _NE forms
 * read without the error message for a missing value.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ME.Settings
{
    public class Manager
    {
        /// <summary>
        /// When false, GetRegistryKey and GetRegistryKeyNoException return null without opening the
        /// registry. SetRegistryKey does not check this flag, so writes still happen.
        /// </summary>
        static bool bUsePaths = true;

        #region Registry Parameters
        public static string LogFilePath
        {
            get { return GetRegistryKeyNoException("LogFilePath"); }
            set { SetRegistryKey("LogFilePath", value); }
        }

        /// <summary>
        /// Only the exact text of true.ToString(), "True", reads as true. "true", "1" or a missing
        /// value all give false. The setter stores "True" or "False".
        /// </summary>
        public static bool LogFileWrite
        {
            get
            {
                string strLFW = GetRegistryKeyNoException("LogFileWrite");
                return strLFW == true.ToString();
            }

            set { SetRegistryKey("LogFileWrite", value.ToString()); }
        }
        #endregion //Registry Parameters

        /// <summary>
        /// Throws when Ut.Text.IsEmpty reports the decoded value empty. DomenaCZUcetRaw returns the
        /// value without that check.
        /// </summary>
        public static string DomenaCZUcet
        {
            get
            {
                string strRetVal = DomenaCZUcetRaw;
                if (ME.Ut.Text.IsEmpty(strRetVal))
                    throw new Exception("Nastavení \"DomenaCZUcet\" není definováno");
                return strRetVal;
            }
            set { DomenaCZUcetRaw = value; }
        }
        /// <summary>
        /// A missing value reaches Encrypt as null and comes back as null, after GetRegistryKey has
        /// shown its error message.
        /// </summary>
        public static string DomenaCZUcetRaw
        {
            get { return GetRegistryKeyEncrypt("DCZU"); }
            set { SetRegistryKeyEncrypt("DCZU", value); }
        }
        public static string DomenaCZUcetRaw_NE
        {
            get { return GetRegistryKeyEncryptNoException("DCZU"); }
        }

        public static string DomenaCZHeslo
        {
            get
            {
                string strRetVal = DomenaCZHesloRaw;
                if (ME.Ut.Text.IsEmpty(strRetVal))
                    throw new Exception("Nastavení \"DomenaCZHeslo\" není definováno");
                return strRetVal;
            }
            set { DomenaCZHesloRaw = value; }
        }
        public static string DomenaCZHesloRaw
        {
            get { return GetRegistryKeyEncrypt("DCZH"); }
            set { SetRegistryKeyEncrypt("DCZH", value); }
        }
        public static string DomenaCZHesloRaw_NE
        {
            get { return GetRegistryKeyEncryptNoException("DCZH"); }
        }

        /// <summary>
        /// Unlike the DomenaCZ pair, no empty check is made here; a missing value gives null.
        /// </summary>
        public static string ServerUcet
        {
            get { return GetRegistryKeyEncrypt("SVU"); }
            set { SetRegistryKeyEncrypt("SVU", value); }
        }
        public static string ServerUcet_NE
        {
            get { return GetRegistryKeyEncryptNoException("SVU"); }
        }

        public static string ServerHeslo
        {
            get { return GetRegistryKeyEncrypt("SVH"); }
            set { SetRegistryKeyEncrypt("SVH", value); }
        }
        public static string ServerHeslo_NE
        {
            get { return GetRegistryKeyEncryptNoException("SVH"); }
        }

        public static bool UsePaths
        {
            get { return bUsePaths; }
            set { bUsePaths = value; }
        }

        /// <summary>
        /// Built by plain concatenation, so PathDatabase must end with a backslash. For example,
        /// "C:\data\" gives "C:\data\internet-cache\". A null PathDatabase concatenates as empty
        /// and yields just "internet-cache\".
        /// </summary>
        public static string PathInternetCache
        {
            get { return PathDatabase + @"internet-cache\"; }
        }

        /// <summary>
        /// Stored under its own value name and not read by PathInternetCache.
        /// </summary>
        public static string PathInternetCacheRaw
        {
            get { return GetRegistryKey("PathInternetCache"); }
            set { SetRegistryKey("PathInternetCache", value); }
        }

        public static string PathInternetCacheRaw_NE
        {
            get { return GetRegistryKeyNoException("PathInternetCache"); }
        }

        public static string PathExport
        {
            get { return GetRegistryKey("PathExport"); }
            set { SetRegistryKey("PathExport", value); }
        }
        public static string PathExport_NE
        {
            get { return GetRegistryKeyNoException("PathExport"); }
        }

        public static string PathDatabase
        {
            get { return GetRegistryKey("PathDatabase"); }
            set { SetRegistryKey("PathDatabase", value); }
        }
        public static string PathDatabase_NE
        {
            get { return GetRegistryKeyNoException("PathDatabase"); }
        }

        public static string PathWebLoad
        {
            get
            {
                string strRetVal = PathWebLoadRaw;
                if (ME.Ut.Text.IsEmpty(strRetVal))
                    throw new Exception("Nastavení \"PathWebLoad\" není definováno");
                return strRetVal;
            }
            set { PathWebLoadRaw = value; }
        }
        public static string PathWebLoadRaw
        {
            get { return GetRegistryKey("PathWebLoad"); }
            set { SetRegistryKey("PathWebLoad", value); }
        }
        public static string PathWebLoadRaw_NE
        {
            get { return GetRegistryKeyNoException("PathWebLoad"); }
        }

        /// <summary>
        /// Uses the same exact "True" match as LogFileWrite, under the value name "UseProxy".
        /// </summary>
        public static bool ProxyUse
        {
            get
            {
                string strSetting = GetRegistryKeyNoException("UseProxy");

                if (strSetting == true.ToString())
                    return true;
                return false;
            }
            set { SetRegistryKey("UseProxy", value.ToString()); }
        }

        public static string ProxyURI
        {
            get { return GetRegistryKeyNoException("ProxyURI"); }
            set { SetRegistryKey("ProxyURI", value); }
        }

        /// <summary>
        /// A missing or empty value gives 0. Any other text goes to Convert.ToInt32, so "8080"
        /// gives 8080, while non-numeric or out-of-range text throws.
        /// </summary>
        public static int ProxyPort
        {
            get
            {
                string strPort = GetRegistryKeyNoException("ProxyPort");
                if (strPort == null || strPort == "")
                    return 0;
                else
                    return Convert.ToInt32(strPort);
            }
            set { SetRegistryKey("ProxyPort", value.ToString()); }
        }

        /// <summary>
        /// Both proxy credentials are read without the missing-value message; absent values give
        /// null.
        /// </summary>
        public static string ProxyUserName
        {
            get { return GetRegistryKeyEncryptNoException("PXA"); }
            set { SetRegistryKeyEncrypt("PXA", value); }
        }
        public static string ProxyPassword
        {
            get { return GetRegistryKeyEncryptNoException("PXB"); }
            set { SetRegistryKeyEncrypt("PXB", value); }
        }

        /// <summary>
        /// Connector: base address (Default.aspx, utility/utility.asp) and the admin connector page.
        /// A missing or empty value gives the server's own address.
        /// </summary>
        public static string ConnectorURL
        {
            get { return GetRegistryKeyNoException("ConnectorURL", "https://203.0.113.10/connector/"); }
            set { SetRegistryKey("ConnectorURL", value); }
        }
        public static string ConnectorAdminURL
        {
            get { return GetRegistryKeyNoException("ConnectorAdminURL", "https://www.shop-admin.example/connector/admin.aspx"); }
            set { SetRegistryKey("ConnectorAdminURL", value); }
        }

        /// <summary>
        /// The DNS server ME.DNS.Manager asks (port 53); missing or empty gives 192.168.20.20.
        /// </summary>
        public static string DNSServer
        {
            get { return GetRegistryKeyNoException("DNSServer", "192.168.20.20"); }
            set { SetRegistryKey("DNSServer", value); }
        }

        #region Constructor

        /// <summary>
        /// Private, so no instance can be made and every member is used statically.
        /// </summary>
        Manager()
        { }
        #endregion //Constructor

        /// <summary>
        /// Returns null when paths are off or the settings key cannot be opened. A missing value,
        /// or one stored as a non-string type (the "as string" cast), shows Ut.Message.Error and
        /// then returns null rather than throwing.
        /// </summary>
        public static string GetRegistryKey(string strName)
        {
            if (false == bUsePaths)
                return null;

            RegistryKey rkUserAppData = GetUserAppDataRegistryKey();
            if (null == rkUserAppData)
                return null;

            string strRetVal = rkUserAppData.GetValue(strName) as string;
            if (null == strRetVal)
                ME.Ut.Message.Error("Klíč \"" + strName + "\" nenalezen v registry " + rkUserAppData.Name);

            return strRetVal;
        }

        public static string GetRegistryKeyNoException(string strName)
        {
            if (false == bUsePaths)
                return null;

            RegistryKey rkUserAppData = GetUserAppDataRegistryKey();
            if (null == rkUserAppData)
                return null;
            return rkUserAppData.GetValue(strName) as string;
        }

        /// <summary>
        /// A missing or empty value gives strDefault.
        /// </summary>
        static string GetRegistryKeyNoException(string strName, string strDefault)
        {
            // An empty string is treated like a missing value and also yields strDefault.
            string strVal = GetRegistryKeyNoException(strName);
            if (strVal == null || strVal == "")
                return strDefault;
            return strVal;
        }

        /// <summary>
        /// Encrypt applied on read undoes the same mask applied on write. For example, 'A' (0x41)
        /// is stored as 0xE4 and read back as 0x41.
        /// </summary>
        public static string GetRegistryKeyEncrypt(string strName)
        { return Encrypt(GetRegistryKey(strName)); }
        public static string GetRegistryKeyEncryptNoException(string strName)
        { return Encrypt(GetRegistryKeyNoException(strName)); }

        /// <summary>
        /// If the settings key cannot be opened, the write is dropped without error. A null value
        /// deletes the name, and the false argument keeps DeleteValue from throwing when the name
        /// is absent.
        /// </summary>
        public static void SetRegistryKey(string strName, string strValue)
        {
            RegistryKey saveTo;
            saveTo = GetUserAppDataRegistryKey();
            if (null == saveTo) return;
            if (null == strValue)
                saveTo.DeleteValue(strName, false);
            else
                saveTo.SetValue(strName, strValue);
        }
        public static void SetRegistryKeyEncrypt(string strName, string strValue)
        { SetRegistryKey(strName, Encrypt(strValue)); }

        /// <summary>
        /// Stores "1" or "0", the format GetRegistryKeyBool reads. This differs from the
        /// "True"/"False" text that LogFileWrite and ProxyUse compare against.
        /// </summary>
        public static void SetRegistryKeyBool(string strName, bool bValue)
        {
            SetRegistryKeyInt(strName, bValue ? 1 : 0);
        }
        
        public static void SetRegistryKeyInt(string strName, int nValue)
        {
            SetRegistryKey(strName, nValue.ToString());
        }
        
        /// <summary>
        /// Any non-zero stored integer reads as true; a missing value gives bDefault.
        /// </summary>
        public static bool GetRegistryKeyBool(string strName, bool bDefault)
        {
            int nDefault = bDefault ? 1 : 0;
            int nRetVal = GetRegistryKeyInt(strName, nDefault);
            return nRetVal != 0;
        }

        /// <summary>
        /// Only a missing value falls back to nDefault. An empty string still reaches
        /// Convert.ToInt32 and throws.
        /// </summary>
        public static int GetRegistryKeyInt(string strName, int nDefault)
        {
            string strVal = GetRegistryKeyNoException(strName);
            if (null == strVal)
                return nDefault;
            return Convert.ToInt32(strVal);
        }

        /// <summary>
        /// LogFilePath and LogFileWrite each read the registry on every call. Each entry starts
        /// with CRLF, then the current-culture timestamp and a tab, so "x" appends
        /// "\r\n&lt;time&gt;\tx".
        /// </summary>
        public static void WriteToLog(string strText)
        {
            if (null != LogFilePath
                && LogFileWrite)
            {
                string strTimeStamp = DateTime.Now.ToString() + "\t";
                strText = "\r\n" + strTimeStamp + strText;
                Ut.File.AppendToFile(LogFilePath, strText);
            }
        }

        /// <summary>
        /// The value name comes from GetExtrasKeyName, and a null path deletes that name.
        /// </summary>
        public static void SetWebExtrasPath(string strWeb, string strExtrasPath)
        {
            Manager.SetRegistryKey(GetExtrasKeyName(strWeb), strExtrasPath);
        }

        /// <summary>
        /// An empty web name throws; "abc" maps to the value name "PathForWeb abc".
        /// </summary>
        private static string GetExtrasKeyName(string strWeb)
        {
            if (Ut.Text.IsEmpty(strWeb))
                throw new ArgumentException("SetWebExtras");
            return "PathForWeb " + strWeb;
        }

        #region Baliky Cest
        /// <summary>
        /// Each UTF-16 char is XORed with 0xA5, which changes only its low byte and keeps the
        /// length. Applying it twice returns the input, so one method serves for both writing and
        /// reading.
        /// </summary>
        static string Encrypt(string strVal)
        {
            if (null == strVal)
                return null;

            char[] strTmp = new char[strVal.Length];

            for (int i = 0; i < strVal.Length; i++)
            {
                strTmp[i] = (char)(strVal[i] ^ 0xA5);
            }

            return new string(strTmp);
        }

        /// <summary>
        /// Same as GetRegistryKeyNoException, but reads even when UsePaths is false.
        /// </summary>
        static string GetRegistryKeyNoThrow(string strName)
        {
            RegistryKey rkUserAppData = GetUserAppDataRegistryKey();
            if (null == rkUserAppData)
                return null;
            return rkUserAppData.GetValue(strName) as string;
        }

        /// <summary>
        /// Maps the first path section to a hive; other hive names, such as HKEY_USERS, leave the
        /// key null. Every later section is opened with the same bWritable flag, and a missing
        /// subkey makes OpenSubKey return null, which ends the walk with null.
        /// </summary>
        static RegistryKey GetRegistryKey(string strPath, bool bWritable)
        {
            string strFirstSection = GetFirstPathSection(strPath);
            RegistryKey rkStartKey = null;

            switch (strFirstSection.ToUpper())
            {
                case "HKEY_CURRENT_USER":
                    rkStartKey = Registry.CurrentUser;
                    break;
                case "HKEY_CLASSES_ROOT":
                    rkStartKey = Registry.ClassesRoot;
                    break;
                case "HKEY_CURRENT_CONFIG":
                    rkStartKey = Registry.CurrentConfig;
                    break;
                case "HKEY_LOCAL_MACHINE":
                    rkStartKey = Registry.LocalMachine;
                    break;
            }

            // Descend until all sections of the path are handled.
            while (rkStartKey != null && strFirstSection.Length + 1 < strPath.Length)
            {
                // For "HKEY_CURRENT_USER\Software\A" (28 chars): 18 < 28 opens "Software" from
                // "Software\A", then 9 < 10 opens "A", then 2 < 1 stops. A trailing separator adds
                // no extra step.
                strPath = strPath.Substring(strFirstSection.Length + 1);
                strFirstSection = GetFirstPathSection(strPath);
                rkStartKey = rkStartKey.OpenSubKey(strFirstSection, bWritable);
            }

            return rkStartKey;
        }

        /// <summary>
        /// Path.GetDirectoryName removes the last backslash-separated section of the full key name,
        /// giving the parent path that GetRegistryKey walks writable.
        /// </summary>
        static RegistryKey GetUserAppDataRegistryKey()
        {
            RegistryKey rkUserAppDataRegistryKey = Application.UserAppDataRegistry;
            string strUserAppDataRegistryKeyParent = System.IO.Path.GetDirectoryName(rkUserAppDataRegistryKey.Name);
            return GetRegistryKey(strUserAppDataRegistryKeyParent, true);
        }

        /// <summary>
        /// Returns the text before the first '/' or '\', or the whole string when there is none.
        /// "Software\A" gives "Software", and a leading separator gives an empty section.
        /// </summary>
        static string GetFirstPathSection(string strPath)
        {
            char[] separators = new char[] { '/', '\\' };
            int iSeparator = strPath.IndexOfAny(separators);
            if (iSeparator < 0) return strPath;
            return strPath.Substring(0, iSeparator);
        }

        #endregion //Baliky cest
    }
}
