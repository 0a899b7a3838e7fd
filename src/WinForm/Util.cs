/*
 * Static helpers that write named column values through an IDataRecordWriter and read them back
 * from an IDataRecord, with one overload per type. Loading of bool, int and decimal goes through
 * the ME.Ut.Obj converters.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using ME.SQL;

namespace ME.WinForm
{
	public class Util
	{
		public Util(){}
		public static void Save(IDataRecordWriter writer, string strName, string strValue)
		{
			writer[strName] = strValue;
		}

		public static void SaveZeroAsNull(IDataRecordWriter writer, string strName, int nValue)
		{
			// Zero is stored as DBNull, so a stored null and a stored zero cannot be told apart.
			if (nValue != 0) writer[strName] = nValue;
			else writer[strName] = System.DBNull.Value;
		}
		public static void Save(IDataRecordWriter writer, string strName, int nValue)
		{
			writer[strName] = nValue;
		}
		public static void Save(IDataRecordWriter writer, string strName, bool bValue)
		{
			writer[strName] = bValue;
		}
		public static void Save(IDataRecordWriter writer, string strName, decimal decValue)
		{
			writer[strName] = decValue;
		}
		public static void Load(IDataRecord record, string strName, out string strValue)
		{
			// Through "as", a DBNull or any value that is not a string comes back as null.
			strValue = record[strName] as string;
		}
		public static void Load(IDataRecord record, string strName, out bool bValue)
		{
			bValue = ME.Ut.Obj.GetBool(record[strName]);
		}
		public static void Load(IDataRecord record, string strName, out int nValue)
		{
			nValue = ME.Ut.Obj.GetInt(record[strName]);
		}
		public static void Load(IDataRecord record, string strName, out decimal decValue)
		{
			decValue = ME.Ut.Obj.GetDecimal(record[strName]);
		}
	}
}
