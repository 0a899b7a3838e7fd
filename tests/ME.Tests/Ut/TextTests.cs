/*
 * Tests the string, line and search helpers of Text on small fixed inputs, including their
 * StringBuilder and byte-array overloads.
 */
using System.Text;
using ME.Ut;
using Xunit;

namespace ME.Tests.Ut
{
	public class TextTests
	{
		[Fact]
		public void TextHelpersSplitParseAndClean()
		{
			// Each line keeps its own ending, "\r\n" or "\n".
			Assert.Equal(new[] { "a\r\n", "b\n" }, Text.SplitToLines("a\r\nb\n"));
			Assert.Equal(new[] { "a", "b" }, Text.SplitToLinesNonEmpty(" a \r\n\r\n b"));
			Assert.Equal("Prilis zlutoucky kun", Text.RemoveDiacritics("Příliš žluťoučký kůň"));
			Assert.Equal("42", Text.ParseStringBetween("<b>42</b>", "<b>", "</b>"));
			Assert.Equal("-a-b", Text.ArrayToText(new[] { "", "a", "b" }, "-"));
			// Two spaces in a row still count as one gap, giving 3 words.
			Assert.Equal(3, Text.CountWords("jedna dva  tri"));
			// The search starts at index 2, so the "bc" at 1 is skipped and the one at 4 is found.
			Assert.Equal(4, Text.IndexOf(new StringBuilder("abcdbc"), "bc", 2));
		}

		[Fact]
		public void IntAndUniqueAndNonEmptyLines()
		{
			Assert.False(Text.IsPureInt("-"));
			Assert.True(Text.IsPureInt("-12"));
			// Empty and null entries are dropped, duplicates are merged, and the result is sorted.
			Assert.Equal(new[] { "a", "b" }, Text.GetUniqueNonEmpty(new[] { "b", "", "a", null, "b" }));
			// Lines keep their spaces and endings; the "\n" and "\r\n" lines that hold nothing are
			// dropped.
			Assert.Equal(new[] { " a\n", "b" }, Text.SplitToLinesNonEmptyNoTrim(" a\n\n\r\nb"));
		}

		[Fact]
		public void LastIndexOfReturnsPosition()
		{
			// The last match of {1, 2} starts at 4, not at 0.
			Assert.Equal(4, Text.LastIndexOf(new byte[] { 1, 2, 3, 0, 1, 2, 9 }, new byte[] { 1, 2 }));
			Assert.Equal(4, Text.LastIndexOf(new StringBuilder("abcdabx"), "ab"));
		}

		[Fact]
		public void StringBuilderCompareAndEqualNoCase()
		{
			Assert.True(Text.Compare(new StringBuilder("a"), new StringBuilder("b")) < 0);
			Assert.True(Text.Compare(new StringBuilder("ab"), new StringBuilder("a")) > 0);
			Assert.True(Text.EqualNoCase(new StringBuilder("A"), 'a'));
		}

		[Fact]
		public void MemoryReaderEqualsItself()
		{
			MemoryReader reader = new MemoryReader("ab");
			Assert.True(new System.Collections.ArrayList { reader }.Contains(reader));
		}
	}
}
