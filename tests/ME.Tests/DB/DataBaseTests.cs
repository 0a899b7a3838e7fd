using System;
using System.Globalization;
using System.Threading;
using ME.Ut;
using Xunit;

namespace ME.Tests.DB
{
	/// <summary>
	/// Jet can't be had here (Mono's OleDb is not implemented), so no test opens a connection:
	/// these check the SQL values DataBase writes.
	/// </summary>
	public class DataBaseTests
	{
		public enum Kind { Small, Large }

		public class RecordBase
		{
			public int ID { get; set; }
			public string Name { get; set; }
		}

		public class Record : RecordBase
		{
			public DateTime Created { get; set; }
			public bool Active { get; set; }
			public decimal Price { get; set; }
			public string Note { get; set; }
			public Kind Kind { get; set; }
		}

		[Fact]
		public void InsertValuesAreJetLiteralsForEachType()
		{
			Record rec = new Record();
			rec.ID = 7;
			rec.Name = "Jan \"Honza\"";
			rec.Created = new DateTime(2020, 3, 5, 14, 7, 9);
			rec.Active = true;
			rec.Price = 12.5m;
			rec.Kind = Kind.Large;
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			string[] arrValues;
			try
			{
				// Czech decimal comma: the SQL text still gets a dot.
				Thread.CurrentThread.CurrentCulture = new CultureInfo("cs-CZ");
				// DataBase.Insert and Update write each mapped column as Obj.GetPropertyDB does.
				arrValues = Array.ConvertAll(new string[] { "ID", "Name", "Created", "Active", "Price", "Note", "Kind" },
					s => Obj.GetPropertyDB(rec, s));
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
			Assert.Equal(new string[] { "7", "'Jan \"Honza\"'", "\"5/3/2020 14:7:9\"", "True", "12.5", "null", "\"Large\"" }, arrValues);
			// GetByKey: a midnight date is written as the date alone.
			Assert.Equal("\"5/3/2020\"", Obj.GetDataString(new DateTime(2020, 3, 5), true));
		}
	}
}
