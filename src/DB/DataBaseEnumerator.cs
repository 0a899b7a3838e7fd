/*
 * Presents the rows of the DataBase's readerSelect reader as a one-pass foreach sequence: MoveNext
 * advances that reader, and Current asks the database to read the object at the current row.
 */
using System.Diagnostics;
using System.Data.SqlClient;
using System.Collections;

namespace ME.DB
{
	public class DataBaseEnumerator : IEnumerable , IEnumerator
	{
		DataBase	database;
		bool		bClosed=false;

		public DataBaseEnumerator(DataBase database)
		{
			this.database = database;
		}

		#region IEnumerable Members

		public System.Collections.IEnumerator GetEnumerator()
		{
			return this;
		}

		#endregion

		#region IEnumerator Members

		public void Reset()
		{
			Debug.Assert(false);
		}

		public object Current
		{
			get
			{
				return this.database.ReadCurrentObject();
			}
		}

		public bool MoveNext()
		{
			// Once Close has run, enumeration ends without the reader being read again.
			if(bClosed) return false;

			return database.readerSelect.Read();	
		}

		public void Close()
		{
			bClosed = true;
		}

		#endregion
	}
}
