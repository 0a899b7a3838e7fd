// Stand-in for the client program (MarketKlient.exe) that the installer downloads and starts:
// it only says that it started, on standard output and in started.txt beside itself.
using System;
using System.IO;

namespace Stubs.Klient
{
	public static class Program
	{
		public static void Main()
		{
			string strMessage = "Market Klient (stand-in) started";
			Console.WriteLine(strMessage);
			string strDir = Path.GetDirectoryName(typeof(Program).Assembly.Location);
			File.WriteAllText(Path.Combine(strDir, "started.txt"), strMessage + " " + DateTime.Now.ToString("s"));
		}
	}
}
