/*
 * Opens the settings dialog through Dialog.RunSettings and first checks that it shows the current
 * Manager values. It then types new values, presses OK and checks what Manager returns. The
 * registry values under the listed names are read before the test and written back in finally.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;
using ME.Settings;

namespace ME.Tests.WinForm
{
	public class SettingsTests
	{
		[Fact]
		public void Dialog_ShowsAndSavesManagerValues()
		{
			// the stored values are copied back as they were (scrambled ones too)
			string[] arrNames = { "PathDatabase", "PathExport", "PathWebLoad", "DCZU", "DCZH", "SVU", "SVH" };
			string[] arrOld = new string[arrNames.Length];
			for (int i = 0; i < arrNames.Length; i++) arrOld[i] = Manager.GetRegistryKeyNoException(arrNames[i]);
			string strDir = Path.Combine(Path.GetTempPath(), "me-settings-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(strDir);
			try
			{
				Manager.ServerUcet = "jan";
				Manager.PathExport = strDir + "/";
				Assert.Equal("jan", Manager.ServerUcet);

				string strShown = null;
				using (new Ui<Dialog>(f =>
				{
					Func<string, TextBox> box = strName => (TextBox)f.Controls.Find(strName, true)[0];
					strShown = box("textBox_ServerJmeno").Text + "|" + box("textBox_PathExport").Text;
					box("textBox_PathDatabase").Text = strDir;
					box("textBox_PathWebLoad").Text = strDir + "/";
					// Spaces around the name are trimmed on save, and a path typed without a final
					// slash is stored with one.
					box("textBox_ServerJmeno").Text = " petr ";
					box("textBox_IgnumJmeno").Text = "ucet";
					box("textBox_IgnumHeslo").Text = "heslo";
					((Button)f.Controls.Find("button_OK", true)[0]).PerformClick();
				}))
					Dialog.RunSettings();

				Assert.Equal("jan|" + strDir + "/", strShown);
				Assert.Equal(strDir + "/", Manager.PathDatabase);
				Assert.Equal(strDir + "/", Manager.PathWebLoad);
				Assert.Equal("petr", Manager.ServerUcet);
				Assert.Equal("ucet", Manager.DomenaCZUcet);
				Assert.Equal("heslo", Manager.DomenaCZHeslo);
			}
			finally
			{
				for (int i = 0; i < arrNames.Length; i++) Manager.SetRegistryKey(arrNames[i], arrOld[i]);
				// Directory.Delete without recursion throws if the folder is not empty.
				Directory.Delete(strDir);
			}
		}
	}
}
