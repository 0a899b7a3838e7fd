using System.Data.SqlClient;
using ME.SQL;

namespace ME.WinForm
{
    public interface IDataObjectBase : IDataRowUpdate
    {
	    /// <summary>
	    /// The copy is typed as this interface, so it still supports IDataRowUpdate.
	    /// </summary>
	    IDataObjectBase Clone();

	    /// <summary>
	    /// Text zobrazený v comboboxu v dialogovém okně datové struktury 
	    /// </summary>
	    string NazevDoComba { get; }
    }
}
