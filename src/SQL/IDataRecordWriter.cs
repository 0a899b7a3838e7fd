namespace ME.SQL
{
	/// <summary>
	/// Zapis hodnot zaznamu podle jmena sloupce, protejsek System.Data.IDataRecord.
	/// </summary>
	public interface IDataRecordWriter
	{
		object this[string strName] { set; }
	}
}
