/*
 * Plain data holder for one server login account, with public fields and default values but no
 * behaviour.
 */
namespace ME.MarketServer.Data
{
	public class ServerLogin
	{
		public int nLoginID=0;
		public string strAgentNo=null;
		public string strUserName=null;
		public string strPassword=null;
		public string strFullName=null;
		public string strEmail=null;
		public string strCodeEmail=null;
		public string strCreated=null;
		public string strLastAccess=null;

		public ServerLogin()
		{
		}

	}
}
