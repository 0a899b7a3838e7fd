using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

using ME.DNS.Record;

namespace ME.DNS
{
	/// <summary>
	/// Záznamy NS a A domény zjištěné dotazem na daný DNS server
	/// </summary>
	public class AllRecords
	{
		/// <summary>
		/// Port DNS služby
		/// </summary>
		const int nDnsPort = 53;

		/// <summary>
		/// Jak dlouho se čeká na odpověď na jeden pokus (ms)
		/// </summary>
		const int nTimeout = 1000;

		/// <summary>
		/// Počet pokusů, než se dotaz vzdá
		/// </summary>
		const int nAttempts = 2;

		static System.Random random = new System.Random();

		private readonly NS[] arrNS;
		private readonly AName[] arrAName;

		/// <summary>
		/// Nameservery domény
		/// </summary>
		public NS[] ArrNS
		{
			get { return arrNS; }
		}

		/// <summary>
		/// IP adresy domény (záznamy A)
		/// </summary>
		public AName[] ArrAName
		{
			get { return arrAName; }
		}

		/// <summary>
		/// Zeptá se na NS a A záznamy domény. Když server neodpoví, vyhodí ExceptionNoResponse.
		/// </summary>
		public AllRecords(IPAddress ipDns, string strDomain)
		{
			arrNS = GetRecords(Request(ipDns, strDomain, EDnsType.NS), typeof(NS)) as NS[];
			arrAName = GetRecords(Request(ipDns, strDomain, EDnsType.ANAME), typeof(AName)) as AName[];
		}

		/// <summary>
		/// Provede dotaz a vrací odpověď, nebo null, když server neodpoví.
		/// </summary>
		public static Response Query(IPAddress ipDns, string strDomain, EDnsType eDnsType)
		{
			try
			{
				return Request(ipDns, strDomain, eDnsType);
			}
			catch (ExceptionNoResponse)
			{
				return null;
			}
		}

		/// <summary>
		/// Záznamy daného typu z oddílu odpovědí
		/// </summary>
		static Array GetRecords(Response resp, Type type)
		{
			ArrayList list = new ArrayList();
			foreach (ResourceRecord.Answer answer in resp.Answers)
			{
				if (type.IsInstanceOfType(answer.Record))
					list.Add(answer.Record);
			}
			return list.ToArray(type);
		}

		/// <summary>
		/// Pošle dotaz UDP (hlavička s ID a žádostí o rekurzi, jedna otázka) a čeká na odpověď se
		/// stejným ID; po vypršení čekání to zkusí znovu. Když odpověď nepřijde, vyhodí
		/// ExceptionNoResponse.
		/// </summary>
		static Response Request(IPAddress ipDns, string strDomain, EDnsType eDnsType)
		{
			Question question = new Question(strDomain, eDnsType, EDnsClass.IN);
			int nID;
			lock (random)
				nID = random.Next(0x10000);

			MemoryStream ms = new MemoryStream();
			// Hlavička: ID, příznaky (jen RD), 1 otázka, 0 odpovědí, 0 NS, 0 doplňujících
			WriteShort(ms, nID);
			WriteShort(ms, 0x0100);
			WriteShort(ms, 1);
			WriteShort(ms, 0);
			WriteShort(ms, 0);
			WriteShort(ms, 0);
			// Otázka: jméno po návěštích s délkou, nulový bajt, typ, třída
			foreach (string strLabel in question.Domain.Split('.'))
			{
				if (strLabel.Length == 0)
					continue;
				byte[] arrLabel = Encoding.ASCII.GetBytes(strLabel);
				ms.WriteByte((byte)arrLabel.Length);
				ms.Write(arrLabel, 0, arrLabel.Length);
			}
			ms.WriteByte(0);
			WriteShort(ms, (int)question.Type);
			WriteShort(ms, (int)question.Class);
			byte[] arrRequest = ms.ToArray();

			Exception exLast = null;
			using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
			{
				socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, nTimeout);
				socket.Connect(new IPEndPoint(ipDns, nDnsPort));

				for (int nAttempt = 0; nAttempt < nAttempts; nAttempt++)
				{
					try
					{
						socket.Send(arrRequest);
						byte[] arrReply = new byte[512];
						// Odpovědi s jiným ID (na dřívější pokus) se přeskočí
						while (true)
						{
							int nRead = socket.Receive(arrReply);
							if (nRead >= 12 && ((arrReply[0] << 8) | arrReply[1]) == nID)
								return new Response(arrReply);
						}
					}
					catch (SocketException ex)
					{
						exLast = ex;
					}
				}
			}

			throw new ExceptionNoResponse("DNS server " + ipDns + " neodpověděl na dotaz " + strDomain, exLast);
		}

		static void WriteShort(Stream stream, int nValue)
		{
			stream.WriteByte((byte)(nValue >> 8));
			stream.WriteByte((byte)nValue);
		}
	}
}
