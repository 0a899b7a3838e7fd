/*
 * Queries ME.DNS.Manager and AllRecords against a local name server, which the BindServer fixture
 * provides to all tests of the class. Calls without a server argument read the DNSServer setting,
 * so AtServer sets that setting around them, while overloads taking an IPAddress ask that server
 * directly. The expected names and addresses are those of the test zone.
 */
using System;
using System.Linq;
using System.Net;
using ME.DNS;
using ME.DNS.Record;
using Xunit;

namespace ME.Tests.DNS
{
	/// <summary>
	/// ME.DNS.Manager against BIND on 127.0.0.1 serving me.test (see me.test.zone).
	/// </summary>
	public class ManagerTests : IClassFixture<BindServer>
	{
		/// <summary>Runs the action with the DNSServer setting at the given address, then restores it.</summary>
		static void AtServer(string strServer, Action action)
		{
			// The raw stored value is kept so that the finally block can write back exactly what
			// was there, even when the action throws.
			string strOld = ME.Settings.Manager.GetRegistryKeyNoException("DNSServer");
			try
			{
				ME.Settings.Manager.DNSServer = strServer;
				action();
			}
			finally
			{
				ME.Settings.Manager.SetRegistryKey("DNSServer", strOld);
			}
		}

		[Fact]
		public void GetANAME_FollowsCnameAndAsksGivenServer()
		{
			AtServer("127.0.0.1", delegate
			{
				Assert.Equal(new[] { "127.0.0.10" }, Manager.GetANAME("www.me.test"));
			});
			// The explicit-server overload does not read the setting, so it runs outside AtServer.
			Assert.Equal(new[] { "127.0.0.11" }, Manager.GetANAME(IPAddress.Loopback, "mail1.me.test"));
		}

		[Fact]
		public void GetIP_ThroughPrimaryNameServerAndAtGivenServer()
		{
			AtServer("127.0.0.1", delegate
			{
				Assert.Equal(IPAddress.Parse("127.0.0.10"), Manager.GetIP("me.test"));
			});
			Assert.Equal(IPAddress.Parse("127.0.0.12"), Manager.GetIP(IPAddress.Loopback, "mail2.me.test"));
		}

		[Fact]
		public void CheckIP_TrueOnlyForNameWithAddress()
		{
			AtServer("127.0.0.1", delegate
			{
				Assert.True(Manager.CheckIP("me.test"));
				// A name with no address gives false rather than an exception.
				Assert.False(Manager.CheckIP("nosuch.me.test"));
			});
		}

		[Fact]
		public void GetNameServers_BothNS()
		{
			AtServer("127.0.0.1", delegate
			{
				string[] arrNS = Manager.GetNameServers("me.test");
				// Name servers come back in no fixed order, hence the sort.
				Array.Sort(arrNS);
				Assert.Equal(new[] { "ns1.me.test", "ns2.me.test" }, arrNS);
			});
		}

		[Fact]
		public void GetMailServers_ByPreference()
		{
			// The zone lists mail2 (20) before mail1 (10); shop has both at 10.
			AtServer("127.0.0.1", delegate
			{
				// Results are ordered by preference value, lowest first; for equal preferences the
				// test expects mail1 before mail2.
				Assert.Equal(new[] { "mail1.me.test", "mail2.me.test" }, Manager.GetMailServers("me.test"));
				Assert.Equal(new[] { "mail1.me.test", "mail2.me.test" }, Manager.GetMailServers("shop.me.test"));
			});
		}

		[Fact]
		public void Query_AAAAInAdditionalSection_KeepsTheARecordsAfterIt()
		{
			// named.conf puts ns1's AAAA glue first, before the A records of ns1 and ns2.
			Response resp = AllRecords.Query(IPAddress.Loopback, "me.test", EDnsType.NS);
			// The parser must read past the AAAA record and still decode the A records that follow
			// it.
			Assert.Equal(EDnsType.AAAA, resp.AdditionalRecords[0].Type);
			string[] arrA = resp.AdditionalRecords.Where(r => r.Record is AName).Select(r => r.Domain + "=" + r.Record).ToArray();
			Assert.Equal(new[] { "ns1.me.test=127.0.0.1", "ns2.me.test=127.0.0.2" }, arrA);
		}

		[Fact]
		public void NothingAnswers_EmptyOrNull()
		{
			// Nothing listens on 127.0.0.2:53.
			Assert.Empty(Manager.GetANAME(IPAddress.Parse("127.0.0.2"), "me.test"));
			AtServer("127.0.0.2", delegate
			{
				// With the setting pointed at an address where nothing answers, the lookup yields
				// null instead of throwing.
				Assert.Null(Manager.GetPrimaryNameServer("me.test"));
			});
		}
	}
}
