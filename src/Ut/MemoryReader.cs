using System;
using System.IO;

namespace ME.Ut
{
	/// <summary>
	/// Reads characters from a string in memory; Peek and Read return -1 once the position passes
	/// the end.
	/// </summary>
	public class MemoryReader : TextReader
	{
		private string strData;
		private int nPosition;

		public MemoryReader(string strNewData)
		{
			this.strData = strNewData;
			nPosition = 0;
		}

		/// <summary>
		/// After Close the string is null, so every later member call throws
		/// NullReferenceException.
		/// </summary>
		public override void Close()
		{
			this.strData = null;
			this.nPosition = 0;
			base.Close();
		}

		/// <summary>
		/// Compares the wrapped string with obj, so a reader equals itself and a plain string with
		/// the same text, but not another reader.
		/// </summary>
		public override bool Equals(object obj)
		{
			return ReferenceEquals(this, obj) || strData.Equals(obj);
		}

		public override int GetHashCode()
		{
            return strData.GetHashCode();
		}

		public override int Peek()
		{
			return ((nPosition >=strData.Length) ? -1 : (int)strData[nPosition]);
		}

		public override int Read()
		{
			return ((nPosition >= strData.Length) ? -1 : (int)strData[nPosition++]);
		}

		public override string ToString()
		{
			return strData.ToString();
		}
	}
}
