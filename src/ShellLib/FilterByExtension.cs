/*
 * A COM-visible shell IFolderFilter whose ShouldShow returns 0 (show) for items the folder marks
 * slow or whose parsing name ends in one of ValidExtension, and 1 (hide) otherwise. GetEnumFlags
 * requests both folders and non-folders.
 */
using System;
using System.Runtime.InteropServices;

namespace ShellLib
{
	[Guid("3766C955-DA6F-4fbc-AD36-311E342EF180")]
	[ComVisible(true)]
	public class FilterByExtension : IFolderFilter
	{
		/// <summary>
		/// Entries have no leading dot and match case-insensitively: "txt" matches "C:\A\B.TXT".
		/// </summary>
		public string[] ValidExtension;
		
		public int ShouldShow(object psf,IntPtr pidlFolder,IntPtr pidlItem)
		{
			IShellFolder isf = (IShellFolder)psf;
			ShellApi.STRRET ret;
#pragma warning disable 168
			int hrName = isf.GetDisplayNameOf(pidlItem,ShellApi.SHGNO.SHGDN_FORPARSING,out ret);
#pragma warning restore 168
			string pszName;
			ShellApi.StrRetToBSTR(ref ret,IntPtr.Zero,out pszName);
			IntPtr[] pidl = new IntPtr[1];
			pidl[0] = pidlItem;
			// On input this selects the attribute to query; on return it holds whether the item
			// has it.
			UInt32 rgflnOut = (uint)ShellApi.SFGAO.SFGAO_ISSLOW;
			int hrAttributes = isf.GetAttributesOf(1,pidl,ref rgflnOut);
			if((rgflnOut&(uint)ShellApi.SFGAO.SFGAO_ISSLOW)==(uint)ShellApi.SFGAO.SFGAO_ISSLOW)
				return 0;
			for(int i=0;i<ValidExtension.Length;i++)
			{
				if(pszName.ToUpper().EndsWith("."+ValidExtension[i].ToUpper()))
					return 0;
			}
			return 1;
		}

		public int GetEnumFlags(object psf , IntPtr pidlFolder ,IntPtr phwnd,out UInt32 pgrfFlags)
		{
			//These flags specify what items to include in the enumeration. 
			//We want SHCONTF_FOLDERS and  SHCONTF_NONFOLDERS 
			pgrfFlags = (uint)ShellApi.SHCONTF.SHCONTF_FOLDERS | (uint)ShellApi.SHCONTF.SHCONTF_NONFOLDERS;
			return 0;
		}
	}
}
