using System;
using System.Runtime.InteropServices;

namespace ShellLib
{
	/// <summary>
	/// Shell structures, flags and functions (shobjidl.h, shlobj.h, shlwapi.h).
	/// </summary>
	public class ShellApi
	{
		#region Structures

		/// <summary>
		/// Name returned by IShellFolder.GetDisplayNameOf; StrRetToBSTR turns it into a string and
		/// frees what it holds.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct STRRET
		{
			public UInt32 uType;
			public STRRETUNION data;
		}

		// pOleStr, uOffset and cStr[MAX_PATH] share the same memory.
		[StructLayout(LayoutKind.Explicit, Size = 260)]
		public struct STRRETUNION
		{
			[FieldOffset(0)]
			public IntPtr pOleStr;
			[FieldOffset(0)]
			public UInt32 uOffset;
		}

		#endregion

		#region Flags

		/// <summary>
		/// SHGDNF: the kind of display name IShellFolder.GetDisplayNameOf returns.
		/// </summary>
		[Flags]
		public enum SHGNO : uint
		{
			SHGDN_NORMAL = 0x0000,
			SHGDN_INFOLDER = 0x0001,
			SHGDN_FOREDITING = 0x1000,
			SHGDN_FORADDRESSBAR = 0x4000,
			SHGDN_FORPARSING = 0x8000
		}

		/// <summary>
		/// SFGAOF: attributes of items, asked for with IShellFolder.GetAttributesOf.
		/// </summary>
		[Flags]
		public enum SFGAO : uint
		{
			SFGAO_CANCOPY = 0x00000001,
			SFGAO_CANMOVE = 0x00000002,
			SFGAO_CANLINK = 0x00000004,
			SFGAO_STORAGE = 0x00000008,
			SFGAO_CANRENAME = 0x00000010,
			SFGAO_CANDELETE = 0x00000020,
			SFGAO_HASPROPSHEET = 0x00000040,
			SFGAO_DROPTARGET = 0x00000100,
			SFGAO_CAPABILITYMASK = 0x00000177,
			SFGAO_PLACEHOLDER = 0x00000800,
			SFGAO_SYSTEM = 0x00001000,
			SFGAO_ENCRYPTED = 0x00002000,
			SFGAO_ISSLOW = 0x00004000,
			SFGAO_GHOSTED = 0x00008000,
			SFGAO_LINK = 0x00010000,
			SFGAO_SHARE = 0x00020000,
			SFGAO_READONLY = 0x00040000,
			SFGAO_HIDDEN = 0x00080000,
			SFGAO_DISPLAYATTRMASK = 0x000FC000,
			SFGAO_NONENUMERATED = 0x00100000,
			SFGAO_NEWCONTENT = 0x00200000,
			SFGAO_CANMONIKER = 0x00400000,
			SFGAO_HASSTORAGE = 0x00400000,
			SFGAO_STREAM = 0x00400000,
			SFGAO_STORAGEANCESTOR = 0x00800000,
			SFGAO_VALIDATE = 0x01000000,
			SFGAO_REMOVABLE = 0x02000000,
			SFGAO_COMPRESSED = 0x04000000,
			SFGAO_BROWSABLE = 0x08000000,
			SFGAO_FILESYSANCESTOR = 0x10000000,
			SFGAO_FOLDER = 0x20000000,
			SFGAO_FILESYSTEM = 0x40000000,
			SFGAO_HASSUBFOLDER = 0x80000000,
			SFGAO_CONTENTSMASK = 0x80000000,
			SFGAO_STORAGECAPMASK = 0x70C50008,
			SFGAO_PKEYSFGAOMASK = 0x81044000
		}

		/// <summary>
		/// The kinds of items a folder enumeration includes.
		/// </summary>
		[Flags]
		public enum SHCONTF : uint
		{
			SHCONTF_CHECKING_FOR_CHILDREN = 0x00010,
			SHCONTF_FOLDERS = 0x00020,
			SHCONTF_NONFOLDERS = 0x00040,
			SHCONTF_INCLUDEHIDDEN = 0x00080,
			SHCONTF_INIT_ON_FIRST_NEXT = 0x00100,
			SHCONTF_NETPRINTERSRCH = 0x00200,
			SHCONTF_SHAREABLE = 0x00400,
			SHCONTF_STORAGE = 0x00800,
			SHCONTF_NAVIGATION_ENUM = 0x01000,
			SHCONTF_FASTITEMS = 0x02000,
			SHCONTF_FLATLIST = 0x04000,
			SHCONTF_ENABLE_ASYNC = 0x08000,
			SHCONTF_INCLUDESUPERHIDDEN = 0x10000
		}

		#endregion

		#region Functions

		/// <summary>
		/// Turns a STRRET into a string; pidl is needed only for a STRRET of type STRRET_OFFSET.
		/// </summary>
		[DllImport("shlwapi.dll")]
		public static extern Int32 StrRetToBSTR(ref STRRET pstr, IntPtr pidl, [MarshalAs(UnmanagedType.BStr)] out string pbstr);

		/// <summary>
		/// Adds an item given by its PIDL (SHARD_PIDL) to the recent documents; IntPtr.Zero clears
		/// the list.
		/// </summary>
		[DllImport("shell32.dll")]
		public static extern void SHAddToRecentDocs(UInt32 uFlags, IntPtr pv);

		/// <summary>
		/// Adds a file given by its path (SHARD_PATHW) to the recent documents.
		/// </summary>
		[DllImport("shell32.dll")]
		public static extern void SHAddToRecentDocs(UInt32 uFlags, [MarshalAs(UnmanagedType.LPWStr)] string pv);

		#endregion
	}
}
