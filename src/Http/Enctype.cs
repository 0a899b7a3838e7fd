namespace ME.Http
{
	/// <summary>
	/// Kodovani odesilaneho formulare.
	/// </summary>
	public enum Enctype
	{
		application_x_www_form_urlencoded,
		multipart_form_data
	}
}
