using System;
using System.Collections;
using System.Net;

using ME.DNS.Record;

namespace ME.DNS
{
	/// <summary>
	/// Provádí práci s DNS
	/// </summary>
	public class Manager
	{
		/// <summary>
		/// Privátní DNS služba (nastavení DNSServer)
		/// </summary>
		static IPAddress ipDNS { get { return IPAddress.Parse(ME.Settings.Manager.DNSServer); } }

        /// <summary>
        /// DNS server, který je dotazován, když ukazatel 
        /// NS příslušelé domény ukazuje na stejnou doménu
        /// </summary>
        static IPAddress ipDnsServer { get { return IPAddress.Parse(ME.Settings.Manager.DNSServer); } }
		
		/// <summary>
		/// Konstruktor
		/// </summary>
		public Manager()
		{
		}

		/// <summary>
		/// Zjistí a vrací jména Nameserverů domény
		/// </summary>
		public static string[] GetNameServers(string strDomain)
		{
			AllRecords arec = new AllRecords(ipDNS, strDomain);
			ArrayList list = new ArrayList();

			foreach (NS ns in arec.ArrNS) 
			{
				list.Add(ns.DomainName);
			}

		    return list.ToArray(typeof(string)) as string[];
		}

		/// <summary>
		/// Zjistí a vrací IP adresu domény dotazem na její primární nameserver
		/// </summary>
		public static IPAddress GetIP(string strDomain)
		{
			IPAddress ipPrimaryNS = GetPrimaryNameServerIP(strDomain);

			return GetIP(ipPrimaryNS, strDomain);
		}

		/// <summary>
		/// Zjistí a vrací IP adresu domény
		/// </summary>
		public static IPAddress GetIP(IPAddress ipPrimaryNS, string strDomain)
		{
			try
			{
				AllRecords arec = new AllRecords(ipPrimaryNS, strDomain);

				if (arec.ArrAName.Length == 0) 
					return new IPAddress(0);

				return arec.ArrAName[0].IPAddress;
			}
			catch (Exception) 
			{
				return new IPAddress(0);
			}
		}


		/// <summary>
		/// Zjistí, jestli doména je registrována a existuje
		/// </summary>
		public static bool CheckIP(string strDomain)
		{
			// A lookup failure here throws instead of returning false.
			AllRecords arec = new AllRecords(ipDNS, strDomain);

			if (arec.ArrAName.Length == 0) 
				return false;

			return true;
		}

		/// <summary>
		/// Zjistí IP adresu Primary NameServer pro danou doménu
		/// </summary>
		public static IPAddress GetPrimaryNameServerIP(string strDomain)
		{
			string strPrimaryNS = GetPrimaryNameServer(strDomain);
            if (strPrimaryNS == null)
                return null;

			string[] arrANames = GetANAME(strPrimaryNS);
			// This gives up unless the name server resolves to exactly one address, so multi-homed
			// servers yield null.
			if (arrANames.Length != 1)
				return null;
			return IPAddress.Parse(arrANames[0]);
		}

		/// <summary>
		/// Zjistí Primary NameServer pro danou doménu.
		/// </summary>
		public static string GetPrimaryNameServer(string strDomain)
		{
			Response resp = AllRecords.Query(ipDnsServer, strDomain, EDnsType.SOA);
			if (resp == null) return null;

			foreach (ResourceRecord.Answer answer in resp.Answers)
			{
				if (answer.Type == EDnsType.SOA)
				{
					if (answer.Record is SOA)
					{
						return (answer.Record as SOA).PrimaryNameServer;
					}
				}
			}

			// If no SOA is in the answers, the authority section is tried. Negative replies often
			// carry the zone SOA there.
			foreach (ResourceRecord.NameServer ns in resp.NameServers)
			{
				if (ns.Record is SOA)
				{
					return (ns.Record as SOA).PrimaryNameServer;
				}
			}

			return null;
		}

		/// <summary>
		/// Zjišťuje Mail servery pro danou doménu
		/// </summary>
		public static string[] GetMailServers(string strDomain)
		{
			IPAddress ipNS = GetPrimaryNameServerIP(strDomain);

            if (ipNS == null) return new string[] {};

			Response resp = AllRecords.Query(ipNS, strDomain, EDnsType.MX);
			if (resp == null) return new string[] {};

			// The keys are the MX records, which compare by preference and then by name, so the
			// result is sorted from most to least preferred and servers of the same preference all stay.
			SortedList list = new SortedList();
			for (int i = 0; i < resp.Answers.Length; i++)
			{
				if (resp.Answers[i].Record is MX)
				{
					MX mx = resp.Answers[i].Record as MX;
					list[mx] = mx.DomainName;
				}
			}

			string[] arr = new string[list.Count];
			int j = 0;
			foreach (DictionaryEntry di in list)
			{
				arr[j++] = di.Value as string;
			}

			return arr;
		}

		/// <summary>
		/// Provede kompletní DNS dotaz pro konkrétní domény.
		/// </summary>
		public static string[] GetANAME(string strDomain)
		{
			return GetANAME(ipDnsServer, strDomain);
		}

        /// <summary>
        /// Provede kompletní DNS dotaz pro konkrétní domény na daném DNS serveru.
        /// </summary>
        public static string[] GetANAME(IPAddress ipDns, string strDomain)
        {
			Response resp = AllRecords.Query(ipDns, strDomain, EDnsType.ANAME);
			if (resp != null)
			{
				ArrayList list = new ArrayList();
				for (int i = 0; i < resp.Answers.Length; i++)
				{
					// Each record is returned through its ToString text. Answers without a parsed
					// record are skipped.
					if (resp.Answers[i].Record != null)
						list.Add(resp.Answers[i].Record.ToString());
				}

				return list.ToArray(typeof(string)) as string[];
			}
			else
			{
				return new string[] {};
			}
		}
	}
}
