/*
 * Tests the file helpers and FileTicket inside a temp folder with a new name for each test
 * instance. Dispose deletes that folder with all its contents after the test.
 */
using System;
using System.IO;
using ME.Ut;
using Xunit;
using UtFile = ME.Ut.File;

namespace ME.Tests.Ut
{
	public class FileTests : IDisposable
	{
		string strDir = Path.Combine(Path.GetTempPath(), "me-ut-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			Directory.Delete(strDir, true);
		}

		[Fact]
		public void FilesAndTicketCopy()
		{
			string strSrc = Path.Combine(strDir, "a", "src.txt");
			// Neither a nor b/c exists yet; CreateDirForFile makes a, and CopyToFile has to create
			// b/c itself.
			UtFile.CreateDirForFile(strSrc);
			UtFile.WriteToFile(strSrc, "obsah");
			FileTicket ticket = new FileTicket();
			ticket.InitFromLocalFile(strSrc, "web/src.txt");
			string strCopy = Path.Combine(strDir, "b", "c", "copy.txt");
			ticket.CopyToFile(strCopy);
			Assert.Equal(8, ticket.Size); // UTF-8 with BOM
			Assert.Equal("obsah", UtFile.ReadWholeFileToString(strCopy));
			Assert.True(UtFile.CompareFiles(strSrc, strCopy));
			// Only the copy is found, because the search looks in the copy's folder and not in the
			// source's.
			Assert.Equal(new[] { strCopy }, UtFile.FindFilesByContents(strSrc, Path.GetDirectoryName(strCopy)));
			DateTime dt = new DateTime(2010, 5, 6, 7, 8, 9, DateTimeKind.Utc);
			ticket.LastModified = dt;
			// Setting LastModified on a ticket made from a local file writes the time to that
			// source file.
			Assert.Equal(dt, System.IO.File.GetLastWriteTimeUtc(strSrc));
			Assert.True(ticket.HaveIdenticalAttributes(strSrc));
		}

		[Fact]
		public void TicketLastModifiedIsStored()
		{
			string strSrc = Path.Combine(strDir, "src.txt");
			UtFile.WriteToFile(strSrc, "x");
			FileInfo fi = new FileInfo(strSrc);
			FileTicket ticket = new FileTicket();
			// The ticket starts with MinValue as its last write time and takes the file's real
			// time on the next line; only then must its attributes match the file.
			ticket.InitByExternalFileName("src.txt", fi.Length, fi.CreationTimeUtc, DateTime.MinValue, fi.Attributes);
			ticket.LastModified = fi.LastWriteTimeUtc;
			Assert.Equal(fi.LastWriteTimeUtc, ticket.LastModified);
			Assert.True(ticket.HaveIdenticalAttributes(strSrc));
		}

		[Fact]
		public void WriteToFileTakesBareName()
		{
			Directory.CreateDirectory(strDir);
			string strOldDir = Environment.CurrentDirectory;
			Environment.CurrentDirectory = strDir;
			try
			{
				// A bare name has no folder part, so the file goes to the current directory, which
				// is set to strDir here and restored in finally.
				UtFile.WriteToFile("bare.txt", "x");
			}
			finally
			{
				Environment.CurrentDirectory = strOldDir;
			}
			Assert.True(System.IO.File.Exists(Path.Combine(strDir, "bare.txt")));
		}

		[Fact]
		public void CheckDBSizeRejectsTooBigDatabase()
		{
			string strDb = Path.Combine(strDir, "big.mdb");
			Directory.CreateDirectory(strDir);
			using (FileStream fs = System.IO.File.Create(strDb))
				fs.SetLength(1501L * 1024 * 1024);
			ExceptionMessage ex = Assert.Throws<ExceptionMessage>(() => UtFile.CheckDBSize(strDb));
			Assert.Contains("1501 MB", ex.Message);
		}
	}
}
