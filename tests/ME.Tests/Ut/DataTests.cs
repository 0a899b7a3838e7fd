/*
 * Tests the unit, conversion, XML, list, array, random and temp-file helpers on fixed inputs with
 * known outputs; each test stands alone.
 */
using System;
using System.Collections;
using System.Xml;
using ME.Ut;
using Xunit;

namespace ME.Tests.Ut
{
	public class DataTests
	{
		[Fact]
		public void UnitsConvert()
		{
			// 12 pt is 16 px at 96 px and 72 pt per inch: 12 × 96 / 72 = 16.
			Assert.Equal(16m, Units.GetNumberInUnits("12pt", "px"));
			Assert.Equal(72m, Units.ConvertToUnit(25.4m, "mm", "pt"));
			// The width name "thin" is taken as 2 px.
			Assert.Equal(2m, Units.GetNumberInUnits("thin", "px"));
		}

		[Fact]
		public void UnitsIntoPointsAndMetric()
		{
			Assert.Equal(72m, Units.ConvertToUnit(96m, "px", "pt"));
			Assert.Equal(72m, Units.ConvertToUnit(1m, "in", "pt"));
			Assert.Equal(25.4m, Units.ConvertToUnit(1m, "in", "mm"));
			// 96 px is one inch, which is 2.54 cm.
			Assert.Equal(2.54m, Units.ConvertToUnit(96m, "px", "cm"));
			Assert.Equal(100m, Units.ConvertToUnit(10m, "cm", "mm"));
		}

		[Fact]
		public void ConversionsAndObj()
		{
			Assert.Equal(new byte[] { 0x0A, 0xFF }, DataConversion.HexToBytes("0AFF"));
			Assert.Equal("00FF", DataConversion.IntToHex(255, 4));
			Assert.Equal(1.54m, DataConversion.ToDecimal("1.54"));
			// 16 px gives 12 pt, the same 96 to 72 ratio that Units uses.
			Assert.Equal(12m, DataConversion.ConvertToPoints("16px", 0));
			Assert.Equal(7, Obj.GetInt(DBNull.Value, 7));
			// The space in "1 234" is skipped as a thousands separator.
			Assert.Equal(1234, Obj.ParseInt("1 234"));
			// 65 minutes is 1 hour and 5 minutes; the hour gets no leading zero.
			Assert.Equal("1:05", Obj.MinutesToHHMM(65));
			Assert.False(Obj.IsInt("-"));
		}

		[Fact]
		public void SpanFromMinutesUsesWorkingDays()
		{
			// 600 minutes give one day and two hours, so a day here counts 480 minutes, 8 hours:
			// 600 − 480 leaves 120 minutes.
			Assert.Equal(new TimeSpan(1, 2, 0, 0), Obj.GetSpanFromMinutes(600));
		}

		[Fact]
		public void XmlHelpersFindCreateAndSelect()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<root><item id=\"1\">a</item><item id=\"2\">b</item><cfg/></root>");
			Assert.Equal("a", Xml.GetFirstElementText(doc, "item"));
			Assert.Equal(2, Xml.GetIntAttribute(Xml.GetAllElements(doc, "item")[1], "id", 0));
			// The value is stored as CDATA, so "<" stays unescaped in OuterXml.
			Xml.SetCDATAToNode(doc, "cfg", "x<y");
			Assert.Equal("<cfg><![CDATA[x<y]]></cfg>", Xml.GetFirstElement(doc, "cfg").OuterXml);
			// cfg has no name child yet, so one is created, and the path "cfg/name" then finds it.
			Xml.FindOrCreateChild(doc, "cfg", "name", XmlNodeType.Element).InnerText = "n";
			Assert.Equal("n", Xml.GetFirstElementText(doc, "cfg/name"));
			ArrayList arrTexts = new ArrayList();
			foreach (XmlElement elem in Xml.SelectNodes(doc, "item"))
				arrTexts.Add(elem.InnerText);
			Assert.Equal(new object[] { "a", "b" }, arrTexts.ToArray());
		}

		[Fact]
		public void ArraysAndLists()
		{
			string[] arrA = { "a", "b", "c" }, arrB = { "b", "c", "d" };
			Assert.Equal(new object[] { "b", "c" }, List.GetInBoth(arrA, arrB).ToArray());
			Assert.Equal(new object[] { "a" }, List.JustInTheFirst(arrA, arrB).ToArray());
			SortedList sl = List.ArrayToSortedList(new[] { "y", "x" });
			// The values become keys, so they come back sorted: x, then y.
			Assert.Equal(new[] { "x", "y" }, (string[])List.KeysToArray(sl, typeof(string)));
			Assert.True(Arrays.Equal(new[] { 1, 2 }, new[] { 1, 2 }));
			// The first two chars match before x and y differ.
			Assert.Equal(2, Arrays.GetBeginningEqualLength("abx".ToCharArray(), "aby".ToCharArray()));
			object[] arrObj = { "ccc", "a", "bb" };
			// Sorting by the string property Length gives lengths 1, 2, 3.
			Arrays.Sort(arrObj, typeof(string), "Length");
			Assert.Equal(new object[] { "a", "bb", "ccc" }, arrObj);
		}

		[Fact]
		public void RandomValuesAndIds()
		{
			for (int i = 0; i < 50; i++)
				Assert.InRange(ME.Ut.Random.RandomInt(1, 6), 1, 6);
			string strId = ME.Ut.Random.GenerateUniqueID();
			// The ID is 22 chars drawn from letters, digits, + and _.
			Assert.Matches("^[A-Za-z0-9+_]{22}$", strId);
			Assert.NotEqual(strId, ME.Ut.Random.GenerateUniqueID());
		}

		[Fact]
		public void TempFileWriteReadAndDelete()
		{
			string strPath;
			using (TempFile file = TempFile.Create("me-ut", ".tmp"))
			{
				strPath = file.FilePath;
				Assert.StartsWith(TempFile.TempDir, strPath);
				file.Write(new byte[] { 1, 2, 3 });
				Assert.Equal(new byte[] { 1, 2, 3 }, file.ReadAllData());
				// ArrayList.Contains uses Equals, so a TempFile must equal itself.
				Assert.True(new ArrayList { file }.Contains(file));
			}
			// Disposing the TempFile deletes its file.
			Assert.False(System.IO.File.Exists(strPath));
		}
	}
}
