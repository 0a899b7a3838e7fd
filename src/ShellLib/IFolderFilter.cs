using System;
using System.Runtime.InteropServices;

namespace ShellLib
{
	/// <summary>
	/// Callback of the shell's folder browsing (shobjidl.h): which items to enumerate and which of
	/// them to show.
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("9CC22886-DC8E-11d2-B1D0-00C04F8EEB3E")]
	public interface IFolderFilter
	{
		// S_OK shows the item, S_FALSE hides it.
		[PreserveSig]
		int ShouldShow([MarshalAs(UnmanagedType.Interface)] object psf, IntPtr pidlFolder, IntPtr pidlItem);

		// pgrfFlags gets the SHCONTF values of the items to enumerate.
		[PreserveSig]
		int GetEnumFlags([MarshalAs(UnmanagedType.Interface)] object psf, IntPtr pidlFolder, IntPtr phwnd, out UInt32 pgrfFlags);
	}
}
