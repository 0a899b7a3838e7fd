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
		private readonly EReturnCode eReturnCode;
		private readonly bool bAuthoritativeAnswer;
		private readonly bool bRecursionAvailable;
		private readonly bool bTruncated;

		private readonly Question[] arrQuestions;
		private readonly Answer[] arrAnswers;
		private readonly NameServer[] arrNameServers;
		private readonly AdditionalRecord[] arrAdditionalRecords;

		/// <summary>
		/// Návratový kód serveru
		/// </summary>
		public EReturnCode ReturnCode
		{
			get { return eReturnCode; }
		}

		public Question[] Questions
		{
			get { return arrQuestions; }
		}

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
		/// Čte hlavičku (ID, příznaky, čtyři počty), pak oddíly v pořadí otázky, odpovědi,
		/// autoritativní servery a doplňující záznamy, počínaje bajtem 12.
		/// </summary>
		internal Response(byte[] arrMessage)
		{
			byte bFlags1 = arrMessage[2];
			byte bFlags2 = arrMessage[3];

			eReturnCode = (EReturnCode)(bFlags2 & 0x0F);
			// Kódy nad 6 nemají vlastní člen
			if (eReturnCode > EReturnCode.Other)
				eReturnCode = EReturnCode.Other;

			bAuthoritativeAnswer = (bFlags1 & 0x04) != 0;
			bTruncated = (bFlags1 & 0x02) != 0;
			bRecursionAvailable = (bFlags2 & 0x80) != 0;

			arrQuestions = new Question[GetShort(arrMessage, 4)];
			arrAnswers = new Answer[GetShort(arrMessage, 6)];
			arrNameServers = new NameServer[GetShort(arrMessage, 8)];
			arrAdditionalRecords = new AdditionalRecord[GetShort(arrMessage, 10)];

			Pointer pointer = new Pointer(arrMessage, 12);

			for (int i = 0; i < arrQuestions.Length; i++)
				arrQuestions[i] = new Question(pointer);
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
