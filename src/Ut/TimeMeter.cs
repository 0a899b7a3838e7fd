using System.Diagnostics;

namespace ME.Ut
{
	/// <summary>
	/// Meri celkovy cas stravany v usecich Start() - End().
	/// </summary>
	public class TimeMeter
	{
		private Stopwatch swTotal = new Stopwatch();

		public TimeMeter(string strName)
		{
		}

		public void Start()
		{
			swTotal.Start();
		}

		public void End()
		{
			swTotal.Stop();
		}
	}
}
