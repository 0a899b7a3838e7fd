/*
 * Maps rows of one table, read through an OLE DB connection, onto instances of a given type by
 * matching column names to public property names, and builds SELECT, INSERT, UPDATE and DELETE
 * text from those properties. Init must run first: it opens the connection, reads the schema once
 * to fill the column list and find the primary key, and for Archive types it sets up a second
 * instance on the table named with "_Archived" appended. Every statement goes through ProcessSQL,
 * which first closes the previous command, reader and enumerator, so only one result set is live
 * at a time. All methods lock on the instance, and the lock is re-entrant, so public methods
 * freely call each other.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Data.OleDb;

using ME.Ut;



namespace ME.DB
{
	public class DataBase : IDisposable
	{
		/// <summary>
		/// Name of the primary key column; null until Init, and with a composite key the last
		/// column marked IsKey wins.
		/// </summary>
		private string strPrimaryKey;
		private Type typeObject;
		private OleDbConnection connSelect = null;
		private string strDatabasePath = null;
		private string strTable = null;
		/// <summary>
		/// Second instance bound to the archive table; only initialized when bIsArchived, and kept
		/// across Restart so it is re-initialized rather than recreated.
		/// </summary>
		private DataBase dbArchive = null;
		private bool bIsArchived = false;
		/// <summary>
		/// ColumnInfo entries, in reader ordinal order, only for columns that have a property of
		/// the same name.
		/// </summary>
		private ArrayList arrColInfo = null;
		/// <summary>
		/// Internal; the enumerator returned by Select is built over this instance, and
		/// ReadCurrentObject reads the current row from readerSelect.
		/// </summary>
		internal OleDbCommand commandSelect = null;
		internal OleDbDataReader readerSelect = null;
		/// <summary>
		/// Enumerator last returned by Select; CloseCommandReader closes it, so starting any new
		/// statement ends an enumeration still in progress.
		/// </summary>
		private DataBaseEnumerator activeEnumerator = null;

		private class ColumnInfo
		{
			public string strName;
			public int nDataBaseOrdinal;
			public bool bIsKey;
			public bool bIsAutoIncrement;
			public Type type;
		}

		/// <summary>
		/// ArchiveAutodetect creates an instance of the mapped type and treats the table as
		/// archived when that instance is an Archive.
		/// </summary>
		public enum ArchiveType
		{
			ArchiveNO,
			ArchiveYES,
			ArchiveAutodetect
		}

		public DataBase()
		{
		}

		/// <summary>
		/// Only drops the connection reference; the connection is closed by Close or Dispose.
		/// </summary>
		~DataBase()
		{
			lock(this)
			{
				try
				{
					if (connSelect != null)
					{
						connSelect = null;
					}
				}
				catch (Exception e)
				{
					System.Diagnostics.Debug.WriteLine("Exception closing database: " + e.Message);
				}
			}
		}

		/// <summary>
		/// Used for queries and non-query statements alike; the resulting reader stays open until
		/// the next CloseCommandReader, and exceptions reach the caller unchanged.
		/// </summary>
		private void ProcessSQL(string strSQL)
		{
			lock(this)
			{
				try
				{
					CloseCommandReader();
					commandSelect = new OleDbCommand(strSQL, connSelect);
					readerSelect = commandSelect.ExecuteReader();
				}
				catch (Exception)
				{
					throw;
				}
			}
		}
                
        /// <summary>
        /// Each field is nulled after closing, so repeated calls are harmless.
        /// </summary>
        private void CloseCommandReader()
        {
			lock (this)
			{
				if (commandSelect != null)
				{
					commandSelect.Dispose();
					commandSelect = null;
				}

				if (readerSelect != null)
				{
					readerSelect.Close();
					readerSelect = null;
				}

				if (activeEnumerator != null)
				{
					activeEnumerator.Close();
					activeEnumerator = null;
				}
			}
        }

		/// <summary>
		/// Autodetects archiving from the type, then passes the database path to File.CheckDBSize.
		/// </summary>
		public void Init(string strDatabasePath, string strTable, Type typeObject)
		{
			lock(this)
			{
				Init(strDatabasePath, strTable, typeObject, ArchiveType.ArchiveAutodetect);

				ME.Ut.File.CheckDBSize(strDatabasePath);

			}
		}
		
		/// <summary>
		/// Forces finalizers to run between closing and reopening, and reopens with the archive
		/// flag fixed to its current value instead of autodetecting again.
		/// </summary>
		public void Restart()
		{
			lock(this)
			{
				Close();
				GC.Collect();
				GC.WaitForPendingFinalizers();
				ArchiveType archive = bIsArchived ? ArchiveType.ArchiveYES : ArchiveType.ArchiveNO;
				Init(strDatabasePath, strTable, typeObject, archive);
			}
		}

        /// <summary>
        /// Precondition: connSelect is null, so Close must run before a second Init. The connection
        /// stays open afterwards; only the schema command and reader are closed in the finally
        /// block.
        /// </summary>
        public void Init(string strDatabasePath, string strTable, Type typeObject, ArchiveType archive)
        {
			lock(this)
			{
				this.strDatabasePath = strDatabasePath;
				this.strTable = strTable;
				this.strPrimaryKey = null;
				this.typeObject = typeObject;

				switch (archive)
				{
					case ArchiveType.ArchiveYES:
						bIsArchived = true;
						break;

					case ArchiveType.ArchiveNO:
						bIsArchived = false;
						break;

					case ArchiveType.ArchiveAutodetect:
						object o = Obj.CreateObject(typeObject);
						bIsArchived = o is Archive;
						break;
				}


				//DataBase select
				System.Diagnostics.Debug.Assert(connSelect == null);
				connSelect = new OleDbConnection();
				try
				{
					connSelect.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data source= " + strDatabasePath;
					connSelect.Open();
					commandSelect = new OleDbCommand("SELECT * FROM " + strTable, connSelect);
					// KeyInfo makes GetSchemaTable include the IsKey and IsAutoIncrement columns
					// read below.
					readerSelect = commandSelect.ExecuteReader(System.Data.CommandBehavior.KeyInfo);

					//Zname data v databázi

					arrColInfo = new ArrayList();
					PropertyInfo[] infos = typeObject.GetProperties();
					// Lookup by column name uses the SortedList default comparer, so a column
					// matches a property only when the names are equal under that comparison.
					SortedList sortProps = new SortedList();
					foreach (PropertyInfo p in infos)
					{
						sortProps.Add(p.Name, p.PropertyType);
					}
					System.Data.DataTable schemaTable = readerSelect.GetSchemaTable();
					// Example: columns ID, Name, Note with properties ID and Name give entries ID
					// (ordinal 0) and Name (ordinal 1); Note is never read or written.
					for (int i = 0; i < readerSelect.FieldCount; i++)
					{
						string strColumnName = readerSelect.GetName(i);
						Type type = sortProps[strColumnName] as Type;
						if (type != null)
						{
							System.Data.DataRow row = schemaTable.Rows[i];

							ColumnInfo info = new ColumnInfo();
							info.strName = strColumnName;
							info.type = type;
							info.nDataBaseOrdinal = i;
							info.bIsAutoIncrement = (bool)row["IsAutoIncrement"];
							info.bIsKey = (bool)row["IsKey"];
							if (info.bIsKey)
							{
								strPrimaryKey = strColumnName;
							}

							arrColInfo.Add(info);
						}
						else
						{
						}
					}

					//assert primary key != null

					if (strPrimaryKey == null)
						throw new Exception("Tabulka " + strTable + " v databázi " + strDatabasePath + " nemá definován primární klíč");

					//Pokud je Archive, tak se tím implicitně vytvoří DataBase třída typ  ArchiveNo, která je prostředníkem
					//k volání jinak chráněných metod Insert a GetProperty. Samotným datovým objektem je AccessArchive. Ta
					//sama si vytvoří prostředníka objektu DataBase, který je pojmenován stejně jako tabulka a označuje se Archived
					
					if (bIsArchived)
					{
						if (dbArchive == null) dbArchive = new DataBase();
						string strArchiveTable = strTable + "_Archived";
						dbArchive.Init(strDatabasePath, strArchiveTable, typeObject, ArchiveType.ArchiveNO);
					}


				}
				finally
				{
					// Runs even when the key check throws, so no schema reader is left open.
					CloseCommandReader();
				}
			}
        }

        /// <summary>
        /// Also closes the archive instance; can be called repeatedly, and Init may be called again
        /// afterwards.
        /// </summary>
        public void Close()
        {
			lock(this)
			{
				{
					//Zavření výsledné množiny
					CloseCommandReader();
					if (dbArchive != null) dbArchive.Close();

					if (connSelect != null)
					{
						connSelect.Close();
						connSelect.Dispose();
						connSelect = null;
					}
				}
			}
		}

		public object SelectFirst(string strWhere, string strOrderBy)
		{
			lock(this)
			{
				// Returns the first row or null on an empty result.
				foreach (object o in Select(strWhere, strOrderBy)) return o;
				return null;
			}
		}

        public Array SelectAll(string strWhere, string strOrderBy)
        {
			lock(this)
			{
				ArrayList arrReturn = new ArrayList();
				foreach (object o in Select(strWhere, strOrderBy)) arrReturn.Add(o);
				// Yields an array typed as the mapped type; no rows give a zero-length array.
				return arrReturn.ToArray(typeObject);
			}
        }

		public object GetByKey(string strKey, object objValue)
		{
			lock(this)
			{
				// The value is formatted by Obj.GetDataString before it is placed in the WHERE
				// text.
				string strWhere = strKey + " = " + Obj.GetDataString(objValue, true);
				IEnumerable enm = Select(strWhere, null);
				IEnumerator ide = enm.GetEnumerator();
				if (ide.MoveNext()) return ide.Current;
				return null;
			}
		}

		public object GetByID(int nID)
		{
			lock(this)
			{
				// Example: key column ID and nID 5 give "ID = 5".
				string strWhere = strPrimaryKey + " = " + nID;
				IEnumerable enm = Select(strWhere, null);
				IEnumerator ide = enm.GetEnumerator();
				if (ide.MoveNext()) return ide.Current;
				return null;
			}
		}

        /// <summary>
        /// Example: "A &gt; 1" and "A" give "SELECT * FROM T WHERE A &gt; 1 ORDER BY A ". The
        /// result reads from the live reader, so it must be consumed before any other call on this
        /// instance starts a new statement.
        /// </summary>
        public IEnumerable Select(string strWhere, string strOrderBy)
        {
			lock(this)
			{
				{
					CloseCommandReader();

					string strSQL = "SELECT * FROM " + strTable + " ";
					if (ME.Ut.Text.IsNotEmpty(strWhere))
					{
						strSQL = strSQL + "WHERE " + strWhere + " ";
					}

					if (ME.Ut.Text.IsNotEmpty(strOrderBy))
					{
						strSQL = strSQL + "ORDER BY " + strOrderBy + " ";
					}

					ProcessSQL(strSQL);
					
					activeEnumerator = new DataBaseEnumerator(this);
					return activeEnumerator;

				}
			}
        }

        /// <summary>
        /// Creates the object through its parameterless constructor, public or not; the reader must
        /// already be positioned on a row.
        /// </summary>
        internal object ReadCurrentObject()
        {
			lock(this)
			{
				object objCurrent = typeObject.InvokeMember(null, BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance, null, null, null);

				//DataReader::Read must be called...

				foreach (ColumnInfo info in arrColInfo)
				{
					object o = readerSelect.GetValue(info.nDataBaseOrdinal);
					// DBNull values become null before they are assigned.
					if (o.GetType().Name == "DBNull") o = null;

					PropertyInfo member = typeObject.GetProperty(info.strName);
					// Enum properties are filled by converting the column's text form with
					// Obj.StringToEnum.
					if (o != null && info.type.IsEnum) o = Obj.StringToEnum(info.type, o.ToString());

					if (info.type.Name == "Decimal")
					{
						// Convert.ToDecimal turns any numeric column value into decimal, and a
						// null value into 0.
						o = Convert.ToDecimal(o);
					}

					typeObject.InvokeMember(info.strName, BindingFlags.SetProperty | BindingFlags.Public
						| BindingFlags.NonPublic | BindingFlags.Instance, null, objCurrent, new object[] { o });
				}

				return objCurrent;
			}
        }

        public bool Exists(object newObject, string strKeyName)
        {
			lock(this)
			{
				{
					try
					{
						//získat člena objektu podle strKeyName z newObject
						object value = typeObject.InvokeMember(strKeyName, BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, newObject, null);

						//Sestavit where podle typu hodnoty
						string strWhere = strKeyName;
						// Example for strings: O"Neil becomes "O""Neil"; other types are appended
						// through their ToString form.
						string strValueType = value.GetType().Name;
						switch (strValueType)
						{
							case "String":
								strWhere = strWhere + " = \"" + Convert.ToString(value).Replace("\"", "\"\"") + "\"";
								break;

							default:
								strWhere = strWhere + " = " + value;
								break;
						}

						//spustit select na hodnotu
						Select(strWhere, null);

						// HasRows is read before the finally block closes the reader.
						return readerSelect.HasRows;
					}
					finally
					{
						CloseCommandReader();
					}
				}
			}
        }

		/// <summary>
		/// Returns false without inserting when a row with the same key value exists; errors are
		/// written to debug output and rethrown.
		/// </summary>
		public bool InsertIfNotExists(object newObject, string strKeyName)
		{
			lock(this)
			{
				try
				{
					if (Exists(newObject, strKeyName)) return false;
					Insert(newObject);
					return true;
				}
				catch (Exception e)
				{
					System.Diagnostics.Debug.WriteLine("ERROR InsertIfNotExists: " + e.Message);
					throw;
				}
			}
		}

		public void InsertOrUpdate(object newObject)
		{
			lock (this)
			{
				try
				{
					// Decides by the primary key; errors go to Message.Error and are not rethrown.
					if (Exists(newObject, strPrimaryKey))
					{
						Update(newObject);
					}
					else
					{
						Insert(newObject);
					}
				}
				catch (Exception e)
				{
					Message.Error(e);
				}
			}
		}

        public void Update(object obj)
        {
            Update(obj, false);
        }

		/// <summary>
		/// For archived tables, when EqualsForArchive reports a match only the stored row's
		/// DateLast is refreshed; otherwise the stored row is copied to the archive table and then
		/// overwritten with obj.
		/// </summary>
		public void Update(object obj, bool bVolatile)
		{
			lock(this)
			{
				if (bIsArchived)
				{
					object objKey = Obj.GetProperty(obj, strPrimaryKey);
					object objStored = GetByKey(strPrimaryKey, objKey);
					// A missing stored row is rejected before anything is written.
					if (objStored == null) throw new ArgumentException("DataBase.Update(): Aktualizovaný objekt v databázi neexistuje");
					Archive archive = objStored as Archive;
					bool bUpdate = archive.EqualsForArchive(obj);

					if (bUpdate)
					{
						//Aktualizace časového zámku posledního použití
						archive.DateLast = System.DateTime.Today;
						UpdateInternal(objStored, bVolatile);
					}
					else
					{
						//Vložení dat do nového archivního záznamu
						archive.DateArchived = System.DateTime.Today;
						// The stored copy gets key 0 before it is inserted into the archive table.
						Obj.SetProperty(archive, strPrimaryKey, 0);
						dbArchive.Insert(archive);
						//v databázi uložím (update in place) aktuální objekt
						UpdateInternal(obj, bVolatile);
					}
				}
				else
				{
					UpdateInternal(obj, bVolatile);
				}
			}
		}

		/// <summary>
		/// With bVolatile, each column is compared with the stored row and only changed ones are
		/// written; with no stored row every column is written. Example: only Name changed gives
		/// "UPDATE T SET Name = ... WHERE ID = 5", and no change sends no statement.
		/// </summary>
		private void UpdateInternal(object obj, bool bVolatile)
		{
			lock(this)
			{
				object objPrev = null;
				if (bVolatile)
				{
					objPrev = GetByKey(strPrimaryKey, ME.Ut.Obj.GetProperty(obj, strPrimaryKey));
					if (objPrev == null) bVolatile = false;
				}

				string strSQL = "UPDATE " + strTable + " SET ";
				bool bFirst = true;
				bool bDirty = false;

				foreach (ColumnInfo info in arrColInfo)
				{
					// Autoincrement columns are never written.
					if (info.bIsAutoIncrement) continue;

					string strValueNew = Obj.GetPropertyDB(obj, info.strName);

					bool bFieldValueChanged = true;
					if (bVolatile)
					{
						string strValuePrev = Obj.GetPropertyDB(objPrev, info.strName);
						bFieldValueChanged = strValuePrev != strValueNew;
					}

					if (bFieldValueChanged)
					{
						if (bFirst)
						{
							strSQL = strSQL + info.strName + " = " + Obj.GetPropertyDB(obj, info.strName);
							bFirst = false;
						}
						else
						{
							strSQL = strSQL + ", " + info.strName + " = " + Obj.GetPropertyDB(obj, info.strName);
						}
						bDirty = true;
					}

				}
				if (!bDirty) return;
				strSQL = strSQL + " WHERE " + strPrimaryKey + " = " + Obj.GetPropertyDB(obj, strPrimaryKey);
				ProcessSQL(strSQL);
			}
		}

        /// <summary>
        /// Each element is inserted by its own statement, one after another.
        /// </summary>
        public void Insert(Array arrData)
        {
			lock(this)
			{
				foreach (object o in arrData) Insert(o);
			}
        }
                
        /// <summary>
        /// Column names and values come from the same arrColInfo order with the same skips, so they
        /// line up. Example: ID (autoincrement), Name, Age give "INSERT INTO T ( Name, Age ) VALUES
        /// ( v1, v2)".
        /// </summary>
        public void Insert(object obj)
        {
			lock(this)
			{
				string strSQL = "INSERT INTO " + strTable + " ( ";
				bool bFirst = true;

				foreach (ColumnInfo info in arrColInfo)
				{
					if (info.bIsAutoIncrement) continue;

					if (bFirst) bFirst = false; else strSQL = strSQL + ", ";
					strSQL = strSQL + info.strName;
				}
				strSQL = strSQL + " ) VALUES ( ";
				bFirst = true;


				foreach (ColumnInfo info in arrColInfo)
				{
					if (info.bIsAutoIncrement) continue;

					if (bFirst)
					{
						strSQL = strSQL + Obj.GetPropertyDB(obj, info.strName);
						bFirst = false;
					}
					else
					{
						strSQL = strSQL + ", " + Obj.GetPropertyDB(obj, info.strName);
					}
				}
				strSQL = strSQL + ")";
				ProcessSQL(strSQL);
			}
		}

		public void Delete(object obj)
		{
			lock(this)
			{
				// Delete(string) rejects an empty condition, so a call with no condition never
				// reaches the table.
				string strPk = ME.Ut.Obj.GetPropertyDB(obj, strPrimaryKey);
				Delete(strPrimaryKey + " = " + strPk);
			}
		}

		public void Delete(string strWhere)
		{
			lock(this)
			{
				if (ME.Ut.Text.IsEmpty(strWhere)) throw new Exception("Pokud o smazání celé tabulky");
				string strSQL = "DELETE FROM " + strTable + " WHERE " + strWhere;
				ProcessSQL(strSQL);
			}
		}

        /// <summary>
        /// Only calls Close; the finalizer still runs afterwards.
        /// </summary>
        public void Dispose()
        {
			Close();
        }

    }
}
