namespace ME.WinForm
{
	/// <summary>
	/// Spolecny predek formularu knihovny. Konstruktor nemeni velikost formulare: obsluhy
	/// OnSizeChanged podtrid bezi driv, nez vzniknou jejich ovladaci prvky.
	/// </summary>
	public class FormBase : System.Windows.Forms.Form
	{
		public FormBase()
		{
		}
	}
}
