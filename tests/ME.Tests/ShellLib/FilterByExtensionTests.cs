using System;
using ShellLib;
using Xunit;

namespace ME.Tests.ShellLib
{
	/// <summary>
	/// The Windows shell can't be had here: ShouldShow (shlwapi) and ShellAddRecent (shell32) are
	/// followed through the code.
	/// </summary>
	public class FilterByExtensionTests
	{
		[Fact]
		public void GetEnumFlagsAsksForFoldersAndFiles()
		{
			FilterByExtension filter = new FilterByExtension();
			filter.ValidExtension = new string[] { "txt" };
			// The shell calls the filter through its COM interface.
			IFolderFilter folderFilter = filter;
			UInt32 nFlags;
			Assert.Equal(0, folderFilter.GetEnumFlags(null, IntPtr.Zero, IntPtr.Zero, out nFlags));
			// SHCONTF_FOLDERS (0x20) | SHCONTF_NONFOLDERS (0x40)
			Assert.Equal(0x60u, nFlags);
		}
	}
}
