using System;
using System.IO;
using System.Runtime.Remoting;
using ME.Ut;

namespace ME.Ut
{
	//<summary>
	///<para language="cs">
	/// Dostane dočasný soubor, který po uzavření streamu (zavolání metody Close, Dispose
	/// nebo předání null do reference) se vymaže.
	///</para>
	//</summary>
	public class TempFile: System.IO.Stream, System.IDisposable
	{
		//<summary>
		///<para language="cs">
		/// Zavře stream a vyvolá smazání souboru. Pokud již bylo voláno Close, nebo FileStream.Close,
		/// je tato metoda idle
		///</para>
		//</summary>
		public void Dispose()
		{
			Close();
			System.GC.SuppressFinalize(this);
		}
  
		//<summary>
		///<para language="cs">
		/// Zapíše data do streamu
		///</para>
		//</summary>
		public void Write ( byte[] buffer )
		{
			file.Write(buffer, 0, buffer.Length);
		}
  
		//<summary>
		///<para language="cs">
		/// Vrátí cestu souboru
		///</para>
		//</summary>
		public string	FilePath
		{
			get
			{
				return this.strFilePath;
			}
		}

		#region Overrides of Stream
		
		///<internalExclude/>
		public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
		{
			return file.BeginRead(buffer, offset, count, callback, state);
		}

		///<internalExclude/>
		public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
		{
			return file.BeginWrite(buffer, offset, count, callback, state);
		}

		///<internalExclude/>
		public override bool CanRead { get { return file.CanRead; } }

		///<internalExclude/>
		public override bool CanSeek { get { return file.CanSeek; } }

		///<internalExclude/>
		public override bool CanWrite { get { return file.CanWrite; } }

		///<internalExclude/>
		public override void Close()
		{
			if(file != null)
			{
				file.Close();
				file = null;
			}		

			// Close and SoftClose both null the stream, so Close still deletes the file after
			// SoftClose, and a second Close does nothing.
			if(strFilePath != null)
			{
				File.Delete(strFilePath);
				strFilePath = null;
			}
		}

		///<internalExclude/>
		public override ObjRef CreateObjRef(Type requestedType)
		{
			return file.CreateObjRef(requestedType);
		}

		///<internalExclude/>
		public override int EndRead(IAsyncResult asyncResult)
		{
			return file.EndRead(asyncResult);
		}

		///<internalExclude/>
		public override void EndWrite(IAsyncResult asyncResult)
		{
			file.EndWrite(asyncResult);
		}

		///<internalExclude/>
		public override bool Equals(object obj)
		{
			// A TempFile equals only itself. Hash and text come from the inner FileStream, so these
			// throw after Close or SoftClose, as do all forwarded members.
			return base.Equals(obj);
		}

		///<internalExclude/>
		public override int GetHashCode()
		{
			return file.GetHashCode();
		}

		///<internalExclude/>
		public override object InitializeLifetimeService()
		{
			return file.InitializeLifetimeService();
		}

		///<internalExclude/>
		public override int ReadByte()
		{
			return file.ReadByte();
		}

		///<internalExclude/>
		public override string ToString()
		{
			return file.ToString();
		}

		///<internalExclude/>
		public override void Write(byte[] buffer, int offset, int count)
		{
			file.Write(buffer, offset, count);
		}

		///<internalExclude/>
		public override void WriteByte(byte value)
		{
			file.WriteByte(value);
		}
  
		///<internalExclude/>
		public override long Length { get { return file.Length; } }

		///<internalExclude/>
		public override long Position { get { return file.Position; } set { file.Position = value; } }

		///<internalExclude/>
		public override int Read(byte[] buffer, int offset, int count)
		{
			return file.Read(buffer, offset, count);
		}

		///<internalExclude/>
		public override long Seek(long offset, SeekOrigin origin)
		{
			return file.Seek(offset, origin);
		}

		///<internalExclude/>
		public override void SetLength(long value)
		{
			file.SetLength(value);
		}

		///<internalExclude/>
		public override void Flush()
		{
			file.Flush();
		}

		#endregion
		//<summary>
		///<para language="cs">
		/// Zjistí temp adresář k použití pro vytvoření TempFile
		///</para>
		//</summary>
		public static string			TempDir
		{
			get
			{
				if(strTempDir == null)
				{
					// GetTempFileName creates a real empty file, so it is deleted once only its
					// folder is known. The folder is cached in a static field without locking, so
					// concurrent first calls may each do this.
					string strTempFile = System.IO.Path.GetTempFileName();
					strTempDir = System.IO.Path.GetDirectoryName(strTempFile);
					System.IO.File.Delete(strTempFile);
				}

				return strTempDir;
			}
		}

		System.IO.FileStream file = null;
		string strFilePath = null;

		/// <summary>
		/// The finalizer still deletes the file if the caller never closes it; Dispose suppresses
		/// this after closing.
		/// </summary>
		~TempFile()
		{
			Close();
		}

		///<internalExclude/>
		private TempFile() {}
		///<internalExclude/>
		static string		strTempDir = null;

		//<summary>
		///<para language="cs">
		/// Vytvoří temporary soubor.
		///</para>
		///<para language="en">
		/// Create file in temporary catalog
		///</para>
		//</summary>
		public static TempFile	Create(string strSubDir, string strExt)
		{
			TempFile result = new TempFile();

			string strDir = ME.Ut.File.MakeAbsolutePath(TempDir, strSubDir);
			File.CreateDirectoryIfNotExists(strDir);

			string strFile= null;
			// Loops until a random name is unused, but another process could take the name between
			// the check and the open; CreateNew then throws instead of overwriting.
			do
			{
				strFile = ME.Ut.File.MakeAbsolutePath(strDir, ME.Ut.Random.GenerateUniqueID());
				if(strExt != null)
					strFile += strExt;
			}
			while(System.IO.File.Exists(strFile));
			System.IO.FileStream file = System.IO.File.Open(strFile, System.IO.FileMode.CreateNew);
			file.Close();

			result.strFilePath = strFile;
			System.IO.File.SetAttributes(strFile, System.IO.FileAttributes.Temporary);
			// The file is created and closed first so the name is reserved, then reopened by
			// File.Create, which truncates it; the Temporary attribute set just before stays on
			// the existing file.
			result.file = System.IO.File.Create(strFile);
			return result;
		}

		#pragma warning disable 108

		//<summary>
		///<para language="cs">
		/// Lze použít pouze pro čtený soubor. Nelze volat po zavolání této funkce Write
		///</para>
		//</summary>
		public byte[] ReadAllData()
		{
			if(file != null)
			{
				// The cast to int limits ReadAllData to files under 2 GB; the read assumes one
				// Read call returns everything, otherwise it throws.
				int len = (int)file.Length;
				byte[] result = new byte[len];
				// Rewinds so the whole file is read even after writing; the position stays at the
				// end afterwards.
				file.Seek(0, SeekOrigin.Begin);

				int nCnt = file.Read(result, 0, len);
				if(nCnt != len)
					throw new System.Exception("Nepodařilo se načíst soubor \"" + strFilePath + "\"");
				return result;
			}
			else
				return File.ReadWholeFileToMemory(strFilePath);
		}

		#pragma warning restore 108

		//<summary>
		///<para language="cs">
		/// Uzavře soubor, ale neznici ho.
		///</para>
		//</summary>
		public void SoftClose()
		{
			if(file != null)
			{
				file.Close();
				file = null;
			}
		}
	}
}
