using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace ShellLib
{
	/// <summary>
	/// The shell's folder object (shobjidl.h). The methods are declared in the order of its vtable.
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("000214E6-0000-0000-C000-000000000046")]
	public interface IShellFolder
	{
		[PreserveSig]
		int ParseDisplayName(IntPtr hwnd, IBindCtx pbc, [MarshalAs(UnmanagedType.LPWStr)] string pszDisplayName,
			ref UInt32 pchEaten, out IntPtr ppidl, ref UInt32 pdwAttributes);

		[PreserveSig]
		int EnumObjects(IntPtr hwnd, ShellApi.SHCONTF grfFlags, out IntPtr ppenumIDList);

		[PreserveSig]
		int BindToObject(IntPtr pidl, IBindCtx pbc, ref Guid riid, out IntPtr ppv);

		[PreserveSig]
		int BindToStorage(IntPtr pidl, IBindCtx pbc, ref Guid riid, out IntPtr ppv);

		[PreserveSig]
		int CompareIDs(IntPtr lParam, IntPtr pidl1, IntPtr pidl2);

		[PreserveSig]
		int CreateViewObject(IntPtr hwndOwner, ref Guid riid, out IntPtr ppv);

		// rgfInOut: the SFGAO attributes asked for on input, those all items have on return.
		[PreserveSig]
		int GetAttributesOf(UInt32 cidl, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IntPtr[] apidl, ref UInt32 rgfInOut);

		[PreserveSig]
		int GetUIObjectOf(IntPtr hwndOwner, UInt32 cidl, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] IntPtr[] apidl,
			ref Guid riid, IntPtr rgfReserved, out IntPtr ppv);

		[PreserveSig]
		int GetDisplayNameOf(IntPtr pidl, ShellApi.SHGNO uFlags, out ShellApi.STRRET pName);
	}
}
