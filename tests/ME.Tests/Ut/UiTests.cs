/*
 * Tests the message-box and clipboard helpers. Stand.AnswerNextDialog sets the answer for the next
 * dialog that opens and can also pass that dialog's form to a callback for inspection.
 */
using System.Windows.Forms;
using Message = ME.Ut.Message;
using Xunit;

namespace ME.Tests.Ut
{
	public class UiTests
	{
		[Fact]
		public void MessageBoxesReturnTheAnswer()
		{
			Stand.AnswerNextDialog(DialogResult.OK);
			// An OK answer counts as yes for Question.
			Assert.True(Message.Question("Pokračovat?"));
			Stand.AnswerNextDialog(DialogResult.Cancel);
			Assert.Equal(DialogResult.Cancel, Message.QuestionYNC("Uložit?"));
			// A Yes/No warning offers no Cancel that would answer like No.
			int nButtons = 0;
			Stand.AnswerNextDialog(DialogResult.Yes, delegate(Form form)
			{
				foreach (Control control in form.Controls)
					if (control is Button) nButtons++;
			});
			Assert.True(Message.QuestionWarn("Smazat?"));
			Assert.Equal(2, nButtons);
		}

		[Fact]
		public void ClipboardText()
		{
			System.Windows.Forms.Clipboard.SetText("schránka");
			Assert.True(ME.Ut.Clipboard.IsTextInClipboard());
			Assert.False(ME.Ut.Clipboard.IsClipboardEmpty());
			// Text written through the framework's Clipboard is read back unchanged through the
			// helper.
			Assert.Equal("schránka", ME.Ut.Clipboard.GetTextFromClipboard());
		}
	}
}
