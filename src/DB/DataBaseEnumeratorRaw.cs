/*
 * Wraps an open select reader of a DataBase as a one-pass enumeration. The object is its own
 * enumerator. MoveNext advances database.readerSelect until Close is called, and Current asks the
 * database to build the object at the reader's current row.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Collections;

namespace ME.DB
{
    public class DataBaseEnumeratorRaw : IEnumerable, IEnumerator, IDisposable
    {
		private DataBase database;
		public DataBaseEnumeratorRaw (DataBase database)
		{
            this.database = database;
		}
		#region IEnumerable Members
		public IEnumerator GetEnumerator ()
		{
			return this;
		}
		#endregion
		#region IEnumerator Members
		public void Reset ()
		{
			Debug.Assert (false);
		}
		public object Current
		{
			get { return database.ReadCurrentObject (); }
		}
		private bool bClosed = false;
		public bool MoveNext ()
		{
            if (bClosed)
                return false;
			return database.readerSelect.Read ();
		}
		public void Close ()
		{
			bClosed = true;
		}
		#endregion
		#region IDisposable Members
		public void Dispose ()
		{
		}
		#endregion
    }
}
