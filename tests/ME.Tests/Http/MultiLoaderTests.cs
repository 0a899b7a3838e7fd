/*
 * Tests MultiLoader. Addresses go in through Prefetch together with a tag object, and finished
 * downloads come back one at a time from GetNextFinished until it returns false. The tag returns
 * as WorkingObject, so each result can be matched to its request whatever order they finish in.
 */
using System.Collections.Generic;
using System.Net;
using System.Text;
using ME.Http;
using Xunit;

namespace ME.Tests.Http
{
	public class MultiLoaderTests
	{
		[Fact]
		public void MultiLoaderLoadsAllPrefetchedUrls()
		{
			using (TestSite site = new TestSite())
			{
				for (int i = 0; i < 5; i++)
					site.Pages["/p" + i] = "<p>" + i + "</p>";

				MultiLoader loader = new MultiLoader(2);
				for (int i = 0; i < 5; i++)
					loader.Prefetch(site.Root + "p" + i, false, i);

				// Results are keyed by the tag i because completion order is not fixed; the sorted
				// dictionary puts the values in order 0 to 4 for the comparison.
				SortedDictionary<int, string> found = new SortedDictionary<int, string>();
				UrlContent content;
				while (loader.GetNextFinished(out content))
				{
					Assert.Equal(HttpStatusCode.OK, content.StatusCode);
					found[(int)content.WorkingObject] = Encoding.UTF8.GetString(content.GetByteData());
					content.Close();
				}
				Assert.Equal(new[] { "<p>0</p>", "<p>1</p>", "<p>2</p>", "<p>3</p>", "<p>4</p>" }, found.Values);
			}
		}

		[Fact]
		public void RefusedUrlGivesItsRequestBack()
		{
			MultiLoader loader = new MultiLoader(1);
			// A malformed address still yields one finished item that carries the exception, its
			// tag 7 and the address, so the request is not lost.
			loader.Prefetch("htp:/spatna adresa", false, 7);
			UrlContent content;
			Assert.True(loader.GetNextFinished(out content));
			Assert.NotNull(content.Exception);
			Assert.Equal(7, content.WorkingObject);
			Assert.Contains("spatna", content.URL);
		}
	}
}
