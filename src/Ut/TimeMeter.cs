using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;

namespace ME.Ut
{
	/// <summary>
	/// Meri celkovy cas stravany v useku Start() - End(). Instance jsou sdilene
	/// a volane z vice vlaken i vnorene; meri se jen vnejsi usek kazdeho vlakna a nikdy nevyhazuje vyjimku.
	/// </summary>
	public class TimeMeter
	{
		private string strName;
		private long nTotalTicks = 0;
		private int nCount = 0;
		private Hashtable htDepths = new Hashtable();	// vlakno -> long[] { hloubka, zacatek }

		public TimeMeter(string strName)
		{
			this.strName = strName;
		}

		public void Start()
		{
			lock (htDepths)
			{
				int nThread = Thread.CurrentThread.ManagedThreadId;
				long[] arrState = htDepths[nThread] as long[];
				if (arrState == null)
					htDepths[nThread] = new long[] { 1, Stopwatch.GetTimestamp() };
				else
					++arrState[0];
			}
		}

		public void End()
		{
			lock (htDepths)
			{
				int nThread = Thread.CurrentThread.ManagedThreadId;
				long[] arrState = htDepths[nThread] as long[];
				if (arrState == null) return;
				if (--arrState[0] > 0) return;
				htDepths.Remove(nThread);
				nTotalTicks += Stopwatch.GetTimestamp() - arrState[1];
				++nCount;
			}
		}

		public override string ToString()
		{
			lock (htDepths)
				return strName + ": " + nCount + "x, " + (nTotalTicks * 1000 / Stopwatch.Frequency) + " ms";
		}
	}
}
