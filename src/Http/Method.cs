namespace ME.Http
{
	/// <summary>
	/// Metoda HTTP pozadavku; jmeno se posila jako HTTP sloveso.
	/// </summary>
	public enum Method
	{
		GET,
		POST
	}
}
