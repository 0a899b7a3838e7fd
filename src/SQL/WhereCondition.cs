namespace ME.SQL
{
	/// <summary>
	/// Podminka vyberu, kterou seznamovy formular predava beze zmeny sve podtride (GetDataSource,
	/// LoadDataGrid); jeji obsah urcuje podtrida.
	/// </summary>
	public class WhereCondition
	{
	}
}
