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
			SHGDN_FORPARSING = 0x8000
		}

		/// <summary>
		/// SFGAOF: attributes of items, asked for with IShellFolder.GetAttributesOf.
		/// </summary>
		[Flags]
		public enum SFGAO : uint
		{
			SFGAO_ISSLOW = 0x00004000
		}

		/// <summary>
		/// The kinds of items a folder enumeration includes.
		/// </summary>
		[Flags]
		public enum SHCONTF : uint
		{
			SHCONTF_FOLDERS = 0x00020,
			SHCONTF_NONFOLDERS = 0x00040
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
