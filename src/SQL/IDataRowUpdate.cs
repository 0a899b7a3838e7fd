namespace ME.SQL
{
	/// <summary>
	/// Zaznam tabulky, ktery se uklada zpet (Insert/Update); ID 0 znamena dosud neulozeny zaznam.
	/// </summary>
	public interface IDataRowUpdate
	{
		int ID { get; }
	}
}
