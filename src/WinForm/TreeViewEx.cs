/*
 * A TreeView that lets an optional provider see key presses first; when NotifyOnKeyPress returns
 * true, the default handling is skipped.
 */
namespace ME.WinForm
{
	public class TreeViewEx : System.Windows.Forms.TreeView
	{
		public ITreeViewNotify Provider
		{
			get
			{
				return provider;
			}
			set
			{
				provider = value;
			}
		}

		private ITreeViewNotify provider = null;

		public TreeViewEx () : base ()
		{
		}

		protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
		{
			if (provider != null)
			{
				if (provider.NotifyOnKeyPress (e))
					return;
			}

			base.OnKeyPress (e);
		}
	}
}
