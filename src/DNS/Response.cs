using System;

using ME.DNS.ResourceRecord;

namespace ME.DNS
{
	/// <summary>
	/// Odpověď DNS serveru přečtená z přijatých bajtů.
	/// </summary>
	[Serializable]
	public class Response
	{
		private readonly Answer[] arrAnswers;
		private readonly NameServer[] arrNameServers;
		private readonly AdditionalRecord[] arrAdditionalRecords;

		public Answer[] Answers
		{
			get { return arrAnswers; }
		}

		public NameServer[] NameServers
		{
			get { return arrNameServers; }
		}

		public AdditionalRecord[] AdditionalRecords
		{
			get { return arrAdditionalRecords; }
		}

		/// <summary>
		/// Čte z hlavičky čtyři počty, pak oddíly v pořadí otázky, odpovědi,
		/// autoritativní servery a doplňující záznamy, počínaje bajtem 12.
		/// </summary>
		internal Response(byte[] arrMessage)
		{
			int nQuestions = GetShort(arrMessage, 4);
			arrAnswers = new Answer[GetShort(arrMessage, 6)];
			arrNameServers = new NameServer[GetShort(arrMessage, 8)];
			arrAdditionalRecords = new AdditionalRecord[GetShort(arrMessage, 10)];

			Pointer pointer = new Pointer(arrMessage, 12);

			// Otázky se čtou jen kvůli posunu ukazatele
			for (int i = 0; i < nQuestions; i++)
				new Question(pointer);
			for (int i = 0; i < arrAnswers.Length; i++)
				arrAnswers[i] = new Answer(pointer);
			for (int i = 0; i < arrNameServers.Length; i++)
				arrNameServers[i] = new NameServer(pointer);
			for (int i = 0; i < arrAdditionalRecords.Length; i++)
				arrAdditionalRecords[i] = new AdditionalRecord(pointer);
		}

		/// <summary>
		/// Čte 16bitové číslo bez znaménka v síťovém pořadí.
		/// </summary>
		private static int GetShort(byte[] arrMessage, int nOffset)
		{
			return (arrMessage[nOffset] << 8) | arrMessage[nOffset + 1];
		}
	}
}
