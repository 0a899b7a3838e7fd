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
			Assert.True(Message.Question("Pokračovat?"));
			Stand.AnswerNextDialog(DialogResult.Cancel);
			Assert.Equal(DialogResult.Cancel, Message.QuestionYNC("Uložit?"));
		}

		[Fact]
		public void ClipboardText()
		{
			System.Windows.Forms.Clipboard.SetText("schránka");
			Assert.True(ME.Ut.Clipboard.IsTextInClipboard());
			Assert.False(ME.Ut.Clipboard.IsClipboardEmpty());
			Assert.Equal("schránka", ME.Ut.Clipboard.GetTextFromClipboard());
		}
	}
}
