using System.Windows.Forms;

namespace ME.Ut
{
	public class WinForm
	{
		/// <summary>
		/// Dialog skoncil souhlasem (OK nebo Ano).
		/// </summary>
		public static bool Succeeded(DialogResult result)
		{
			return result == DialogResult.OK || result == DialogResult.Yes;
		}
	}
}
