/*
 * Wraps HTTP calls to a remote connector server that stores webs, designs, logins and domains.
 * File operations go to the ConnectorURL page ("Default.aspx"), and administrative operations go
 * to ConnectorAdminURL. Every call carries a user name and password as the "u" and "p" query
 * parameters. Responses are XML, loaded through ME.Http.Loader. A status of "0" counts as success;
 * any other status is raised as ExceptionMessage or Exception carrying the server's text. Check
 * and create calls for domains and webs share one builder, Universal, which turns the subject and
 * action enums into request parameters. Lookups by agent number, full name or web code download
 * the whole list on every call and search it locally.
 */
using System;
using System.IO;
using System.Xml;
using System.Net;
using System.Text;
using System.Diagnostics;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using ME.MarketServer.Interface;
using ME.Html;
using ME.Misc;
using ME.Http;
using ME.Ut;

namespace ME.MarketServer
{
	///////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Connector
	/// </summary>
	public class Connector
	{
		/// <summary>
		/// ActionType
		/// </summary>
		private enum ActionType { create, check, list };

		/// <summary>
		/// SubjectType
		/// </summary>
		private enum SubjectType { web_db, web_disk, domain_db, domain_email_primary, domain_email_secondary, domain_email_mailbox, domain_dns_primary, domain_dns_secondary } ;

		/// <summary>
		/// strConnectorURL
		/// </summary>
		private static string strConnectorURL
		{
			// Built from settings on each access, so a changed ConnectorURL takes effect on the
			// next request.
			get { return ME.Settings.Manager.ConnectorURL + "Default.aspx"; }
		}

		/// <summary>
		/// nBufferSize
		/// </summary>
		private const int nBufferSize = 65536;

		/// <summary>
		/// Connector
		/// </summary>
		private Connector()
		{
		}
		#region Directly call to connector
		/// <summary>
		/// DownloadXml
		/// </summary>
		/// <param name="security"></param>
		/// <param name="strWebCode"></param>
		/// <param name="strRemoteFilePath"></param>
		/// <returns></returns>
		public static System.Xml.XmlDocument DownloadXml( Security security, string strWebCode, string strRemoteFilePath )
		{
			string strXML = Connector.DownloadFileUTF8( security, strWebCode, strRemoteFilePath );

			if ( strXML == null )
				throw new ExceptionMessage("Chyba při stahování souboru: www."+strWebCode+"\\"+strRemoteFilePath);

			// An error reply starts with a <result> element. The exact reply "<result>6</result>"
			// yields null instead of a document; any other <result> text is thrown as the message.
			// The prefix test is case-sensitive and ordinal-free of trimming, so leading
			// whitespace skips it.
			if ( strXML.StartsWith("<result>") )
			{
				if ( strXML.StartsWith("<result>6</result>") )
					return null;
				else
					throw new ExceptionMessage ( strXML );
			}

			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml( strXML );
			return xmlDoc;
		}


		/// <summary>
		/// DownloadFileUTF8
		/// </summary>
		/// <param name="security"></param>
		/// <param name="strWebCode"></param>
		/// <param name="strRemoteFilePath"></param>
		/// <returns></returns>
		public static string DownloadFileUTF8( Security security, string strWebCode, string strRemoteFilePath )
		{
			byte[] arrData = Connector.DownloadFileRaw( security, strWebCode, strRemoteFilePath );
			return System.Text.Encoding.UTF8.GetString(arrData);
		}


		/// <summary>
		/// DownloadAndStoreWebFile
		/// </summary>
		/// <param name="security"></param>
		/// <param name="strWebCode"></param>
		/// <param name="strRemoteFilePath"></param>
		/// <param name="strLocalFilePath"></param>
		/// <param name="progress"></param>
		public static void DownloadAndStoreWebFile( Security security, string strWebCode, string strRemoteFilePath, string strLocalFilePath, ProgressReport progress )
		{
			// Local paths of 260 characters or more, the classic Windows MAX_PATH limit, are
			// skipped silently: nothing is downloaded and progress is not set.
			if(  strLocalFilePath.Length >= 260 )
				return;
			// Only the remote path is URL-encoded; the web code and the credentials from
			// SecurityParams are appended as they stand.
			string strCMD = strConnectorURL+"?fun=downloadfile&webcode="+strWebCode+"&file="+System.Web.HttpUtility.UrlEncode(strRemoteFilePath)+ SecurityParams(security);
			byte[] arrData = ME.Http.Loader.LoadByteData(strCMD);
			// An existing local file is deleted before the new bytes are written.
			ME.Ut.File.Delete(strLocalFilePath);
			ME.Ut.File.WriteToFile(strLocalFilePath, arrData);
			// Progress jumps straight to 100 after the write; nothing is reported in between.
			progress.RelProgress = 100;
		}


		/// <summary>
		/// DownloadAndStoreDesignFile
		/// </summary>
		/// <param name="security"></param>
		/// <param name="strDesignCode"></param>
		/// <param name="strRemoteFilePath"></param>
		/// <param name="strLocalFilePath"></param>
		/// <param name="progress"></param>
		public static void DownloadAndStoreDesignFile( Security security, string strDesignCode, string strRemoteFilePath, string strLocalFilePath, ProgressReport progress )
		{
			// UrlBuilder adds the same "u" and "p" credentials that SecurityParams appends. Unlike
			// the web variant, this method has no path-length check and reports no progress.
			UrlBuilder url = new UrlBuilder( strConnectorURL );
			url.AddParam("fun", "downloadfile");
			url.AddParam("DesignCode", strDesignCode);
			url.AddParam("file", strRemoteFilePath);
			url.AddParam("u", security.UserName);
			url.AddParam("p", security.Password);
			
			byte[] arrData = ME.Http.Loader.LoadByteData( url.URL );
			
			ME.Ut.File.Delete(strLocalFilePath);
			ME.Ut.File.WriteToFile(strLocalFilePath, arrData);
		}


		/// <summary>
		/// DownloadFileRaw
		/// </summary>
		/// <param name="security"></param>
		/// <param name="strWebCode"></param>
		/// <param name="strRemoteFilePath"></param>
		/// <returns></returns>
		public static byte[] DownloadFileRaw( Security security, string strWebCode, string strRemoteFilePath )
		{
			// Builds the same request as DownloadAndStoreWebFile but returns the bytes instead of
			// writing them.
			string strCMD = strConnectorURL+"?fun=downloadfile&webcode="+strWebCode+"&file="+System.Web.HttpUtility.UrlEncode(strRemoteFilePath) + SecurityParams( security );
			byte[] arrData = ME.Http.Loader.LoadByteData(strCMD);
			return arrData;
		}


		/// <summary>
		/// GetWebList
		/// </summary>
		/// <returns></returns>
		public static string[] GetWebList( Security security )
		{
			// Stáhnout XML
			XmlDocument xmlDoc = Connector.GetWebListXML( security );
			// Web codes are read from the "webcode" attribute of each web element under
			// /data/serverwebs, in document order.
			XmlNode nodeParent = ME.Ut.Xml.GetFirstNode( xmlDoc, "/data/serverwebs" );
			
			System.Xml.XPath.XPathNodeIterator iterNodes = ME.Ut.Xml.GetNodes(nodeParent, "web");
			ArrayList alstrWebs = new ArrayList();
			while ( iterNodes.MoveNext() )
			{
				XmlElement xmlInstance = ME.Ut.Xml.GetElementFromIter( iterNodes );
				string strWebCode = xmlInstance.GetAttribute("webcode");
				alstrWebs.Add( strWebCode );
			}

			// ToArray with typeof(string) builds a typed string[], so the "as" cast always
			// succeeds.
			return alstrWebs.ToArray( typeof( string ) ) as string[];
		}


		/// <summary>
		/// GetWebListXML
		/// </summary>
		/// <returns></returns>
		public static XmlDocument GetWebListXML( Security security )
		{
			// Uses the "listwebs" function; GetWebList does the parsing.
			string strIDParams = SecurityParams( security );
			string strURL = strConnectorURL+"?fun=listwebs" + strIDParams;
			XmlDocument xmlDoc = Loader.LoadXML( strURL );
			return xmlDoc;
		}


		/// <summary>
		/// GetWebFileListXML
		/// </summary>
		/// <param name="security"></param>
		/// <param name="strWebCode"></param>
		/// <returns></returns>
		public static XmlDocument GetWebFileListXML( Security security, string strWebCode )
		{
			// Lists the files of one web; the XML is returned unparsed.
			UrlBuilder url = new UrlBuilder( strConnectorURL );
			url.AddParam("fun", "listfiles");
			url.AddParam("webcode", strWebCode);
			url.AddParam("u", security.UserName);
			url.AddParam("p", security.Password);
			return ME.Http.Loader.LoadXML( url.URL );
		}


		/// <summary>
		/// GetDesignListXML
		/// </summary>
		/// <param name="security"></param>
		/// <returns></returns>
		public static XmlDocument GetDesignListXML( Security security )
		{
			// Lists the designs visible to the given account.
			UrlBuilder url = new UrlBuilder( strConnectorURL );
			url.AddParam("fun", "listdesigns");
			url.AddParam("u", security.UserName);
			url.AddParam("p", security.Password);
			return ME.Http.Loader.LoadXML( url.URL );
		}


		/// <summary>
		/// GetDesignFileListXML
		/// </summary>
		/// <param name="security"></param>
		/// <param name="strDesignCode"></param>
		/// <returns></returns>
		public static XmlDocument GetDesignFileListXML( Security security, string strDesignCode )
		{
			// Same as GetWebFileListXML, but keyed by "DesignCode" and using the "listdesignfiles"
			// function.
			UrlBuilder url = new UrlBuilder( strConnectorURL );
			url.AddParam("fun", "listdesignfiles");
			url.AddParam("DesignCode", strDesignCode);
			url.AddParam("u", security.UserName);
			url.AddParam("p", security.Password);
			return ME.Http.Loader.LoadXML( url.URL );
		}


		/// <summary>
		/// CreateLogin
		/// </summary>
		/// <returns></returns>
		public static bool CreateLogin( ME.MarketServer.Data.ServerLogin loginNew, string strUserName, string strPassword )
		{
			// The new login's fields go in as parameters, and the caller's own credentials
			// authorize the request.
			UrlBuilder url = new UrlBuilder(ME.Settings.Manager.ConnectorAdminURL);
			url.AddParam("fun", "xml");
			url.AddParam("sfun", "logins");
			url.AddParam("a", "create");
			url.AddParam("username", loginNew.strUserName);
			url.AddParam("Password", loginNew.strPassword);
			url.AddParam("FullName", loginNew.strFullName);
			url.AddParam("email",loginNew.strEmail);
			url.AddParam("AgentNo",loginNew.strAgentNo);
			url.AddParam("u", strUserName);
			url.AddParam("p", strPassword);

			XmlDocument xmlResult = ME.Http.Loader.LoadXML(url.URL);

			string strStatus = ME.Ut.Xml.GetFirstElementText(xmlResult, "/result/status");

			// Any status other than "0" throws with the full response XML, so the method either
			// returns true or throws; it never returns false.
			if ( strStatus != "0" )
				throw new ExceptionMessage("Nelze vytvořit login. Chyba:\n"+xmlResult.OuterXml);

			return ( strStatus == "0" );
		}

		/// <summary>
		/// GetAllLogins
		/// </summary>
		/// <returns></returns>
		public static ME.MarketServer.Data.ServerLogin[] GetAllLogins( string strUserName, string strPassword )
		{
			UrlBuilder url = new UrlBuilder(ME.Settings.Manager.ConnectorAdminURL);
			url.AddParam("fun", "xml");
			url.AddParam("sfun", "logins");
			url.AddParam("u", strUserName);
			url.AddParam("p", strPassword);
			XmlDocument xmlResult = ME.Http.Loader.LoadXML(url.URL);
			
			ArrayList alLogins = new ArrayList();
			// Every /result/login element becomes one ServerLogin. A LoginID attribute that is
			// missing or not numeric makes Convert.ToInt32 throw, which fails the whole list.
			foreach ( XmlElement xmlLogin in ME.Ut.Xml.SelectNodes(xmlResult, "/result/login") )
			{
				ME.MarketServer.Data.ServerLogin login = new ME.MarketServer.Data.ServerLogin();
				login.nLoginID = Convert.ToInt32( xmlLogin.GetAttribute("LoginID") );
				login.strAgentNo = xmlLogin.GetAttribute("AgentNo");
				login.strUserName = xmlLogin.GetAttribute("UserName");
				login.strPassword = xmlLogin.GetAttribute("Password");
				login.strFullName = xmlLogin.GetAttribute("FullName");
				login.strEmail = xmlLogin.GetAttribute("email");
				login.strCodeEmail = xmlLogin.GetAttribute("CodeEmail");
				login.strCreated = xmlLogin.GetAttribute("Created");
				login.strLastAccess = xmlLogin.GetAttribute("LastAccess");
				alLogins.Add( login );
			}
			return alLogins.ToArray( typeof( ME.MarketServer.Data.ServerLogin ) ) as ME.MarketServer.Data.ServerLogin[];
		}


		/// <summary>
		/// CheckLoginExists
		/// </summary>
		/// <param name="strAgentNo"></param>
		/// <param name="strUserName"></param>
		/// <param name="strPassword"></param>
		/// <returns></returns>
		public static bool CheckLoginExists( string strAgentNo, string strUserName, string strPassword )
		{
			// A login counts as existing when the agent-number lookup gives a positive ID; that
			// lookup returns -1 when nothing matches.
			int nLoginID = GetLoginIDFromAgentNo( strAgentNo );
			return ( nLoginID > 0 );
		}


		/// <summary>
		/// CheckLoginExistsInternal
		/// </summary>
		/// <param name="strLoginID"></param>
		/// <param name="strUserName"></param>
		/// <param name="strPassword"></param>
		/// <returns></returns>
		public static bool CheckLoginExistsInternal( string strLoginID, string strUserName, string strPassword )
		{
			// Uses the "check" action with a login ID. The result is true only when the reply
			// contains a /result/login element.
			UrlBuilder url = new UrlBuilder(ME.Settings.Manager.ConnectorAdminURL);
			url.AddParam("fun", "xml");
			url.AddParam("sfun", "logins");
			url.AddParam("a", "check");
			url.AddParam("loginid", strLoginID);
			url.AddParam("u", strUserName);
			url.AddParam("p", strPassword);
			XmlDocument xmlResult = ME.Http.Loader.LoadXML(url.URL);
			
			XmlElement xmlLogin = ME.Ut.Xml.GetFirstElement(xmlResult, "/result/login");

			return ( xmlLogin != null );
		}


		/// <summary>
		/// GetLoginIDFromAgentNo
		/// </summary>
		/// <param name="strAgentNo"></param>
		/// <returns></returns>
		public static int GetLoginIDFromAgentNo( string strAgentNo )
		{
			// Agent number "77" returns 421 directly, without a server request.
			switch( strAgentNo )
			{
				case "77":
					return 421;
			}

			// Every other agent number downloads all logins with the configured server account and
			// returns the first exact match, or -1 if none matches.
			ME.MarketServer.Data.ServerLogin[] arrLogins = GetAllLogins( ME.Settings.Manager.ServerUcet, ME.Settings.Manager.ServerHeslo );
			foreach(  ME.MarketServer.Data.ServerLogin login in arrLogins )
			{
				if ( login.strAgentNo == strAgentNo )
					return login.nLoginID;
			}
			return -1;
		}

		/// <summary>
		/// GetLoginIDFromFullName
		/// </summary>
		/// <param name="strLoginName"></param>
		/// <returns></returns>
		public static int GetLoginIDFromFullName( string strLoginName )
		{
			// Matching is exact and case-sensitive. Unlike the agent-number lookup, an unknown
			// name throws instead of returning -1.
			ME.MarketServer.Data.ServerLogin[] arrLogins = GetAllLogins( ME.Settings.Manager.ServerUcet, ME.Settings.Manager.ServerHeslo );
			foreach(  ME.MarketServer.Data.ServerLogin login in arrLogins )
			{
				if ( login.strFullName == strLoginName )
					return login.nLoginID;
			}
			
			throw new System.Exception("Uživatel "+strLoginName+" není na serveru nalezen");
		}


		/// <summary>
		/// SetRightsForWeb
		/// </summary>
		/// <param name="strFullName"></param>
		/// <returns></returns>
		public static bool SetRightsForWeb( string strUserName, string strPassword, string strWebCode, string strFullName )
		{
			// The login is resolved first, so an unknown full name throws before any rights
			// request is sent.
			int nLoginID = GetLoginIDFromFullName( strFullName );
			
			UrlBuilder url = new UrlBuilder(ME.Settings.Manager.ConnectorAdminURL);
			url.AddParam("fun", "xml");
			url.AddParam("sfun", "web-rights");
			url.AddParam("code", strWebCode);
			url.AddParam("a", "create");
			url.AddParam("LoginID", nLoginID.ToString() );
			url.AddParam("u", strUserName);
			url.AddParam("p", strPassword);
			XmlDocument xmlResult = ME.Http.Loader.LoadXML(url.URL);
			
			string strStatus = ME.Ut.Xml.GetFirstElementText(xmlResult, "/result/status");
			// Only the status value is thrown, not the server's text.
			if ( strStatus != "0" )
				throw new ExceptionMessage( strStatus );
			return ( strStatus == "0" );
		}


		/// <summary>
		/// GetAllWebDB
		/// </summary>
		/// <returns></returns>
		public static ME.MarketServer.Data.WebDBInfo[] GetAllWebDB( string strUserName, string strPassword )
		{
			// web_db with the list action becomes sfun "web-db" and a "list", with no code
			// parameter.
			XmlDocument xmlDoc = UniversalList( SubjectType.web_db, strUserName, strPassword );
			
			ArrayList alReturn = new ArrayList();
			foreach ( XmlElement xmlWeb in ME.Ut.Xml.SelectNodes(xmlDoc, "/result/web") )
				alReturn.Add( new ME.MarketServer.Data.WebDBInfo(xmlWeb) );
			
			return alReturn.ToArray( typeof( ME.MarketServer.Data.WebDBInfo ) ) as ME.MarketServer.Data.WebDBInfo[];
		}


		/// <summary>
		/// CheckDomainInDB
		/// </summary>
		/// <param name="strCode"></param>
		/// <param name="security"></param>
		/// <returns></returns>
		public static bool CheckDomainInDB( string strCode, Security security )
		{
			// Existence is decided by GetDomainDB finding a /result/domain element.
			return ( GetDomainDB( strCode, security ) != null );
		}
		
		
		/// <summary>
		/// GetDomainDB
		/// </summary>
		/// <param name="strCode"></param>
		/// <param name="security"></param>
		/// <returns></returns>
		public static ME.MarketServer.Data.DomainDBInfo GetDomainDB( string strCode, Security security )
		{
			// Only the first /result/domain element is used; a reply without one gives null.
			XmlDocument xmlDoc = Universal( SubjectType.domain_db, ActionType.check, strCode, security.UserName, security.Password );
			foreach ( XmlElement xmlDomain in ME.Ut.Xml.SelectNodes(xmlDoc, "/result/domain") )
				return new ME.MarketServer.Data.DomainDBInfo(xmlDomain);
			
			return null;
		}


		/// <summary>
		/// CheckResult
		/// </summary>
		/// <param name="xmlDoc"></param>
		public static void CheckResult( XmlDocument xmlDoc )
		{
			// Every status element is checked, and the first one that is not "0" after trimming
			// throws with the reply's text. A reply with no status element passes.
			foreach ( XmlElement xmlStatus in ME.Ut.Xml.SelectNodes(xmlDoc, "/result/status") )
			{
				if ( xmlStatus.InnerText.Trim() != "0" )
				{
					XmlElement xmlResultText = ME.Ut.Xml.GetFirstElement(xmlStatus, "/result/text");
					throw new ExceptionMessage( xmlResultText.InnerText );
				}
			}
		}


		/// <summary>
		/// CreateDomainInDB
		/// </summary>
		/// <param name="strCode"></param>
		/// <param name="security"></param>
		/// <returns></returns>
		public static void CreateDomainInDB( string strCode, Security security )
		{
			// The create reply goes through CheckResult, so a failure surfaces as
			// ExceptionMessage.
			XmlDocument xmlDoc = Universal( SubjectType.domain_db, ActionType.create, strCode, security );
			Connector.CheckResult( xmlDoc );
		}


		/// <summary>
		/// CreateDomainOnPrimaryDNS
		/// </summary>
		/// <param name="strCode"></param>
		/// <param name="security"></param>
		/// <returns></returns>
		public static void CreateDomainOnPrimaryDNS( string strCode, Security security )
		{
			XmlDocument xmlDoc = Universal( SubjectType.domain_dns_primary, ActionType.create, strCode, security );
			Connector.CheckResult( xmlDoc );
		}


		/// <summary>
		/// CreateDomainOnSecondaryDNS
		/// </summary>
		/// <param name="strCode"></param>
		/// <param name="security"></param>
		/// <returns></returns>
		public static void CreateDomainOnSecondaryDNS( string strCode, Security security )
		{
			XmlDocument xmlDoc = Universal( SubjectType.domain_dns_secondary, ActionType.create, strCode, security );
			Connector.CheckResult( xmlDoc );
		}


		/// <summary>
		/// CreateWebInDB
		/// </summary>
		/// <param name="strCode"></param>
		/// <param name="security"></param>
		/// <returns></returns>
		public static void CreateWebInDB( string strCode, Security security )
		{
			XmlDocument xmlDoc = Universal( SubjectType.web_db, ActionType.create, strCode, security );
			Connector.CheckResult( xmlDoc );
		}

		/// <summary>
		/// CreateWebOnDisk
		/// </summary>
		/// <param name="strCode"></param>
		/// <returns></returns>
		public static void CreateWebOnDisk( string strCode, Security security )
		{
			XmlDocument xmlDoc = Universal( SubjectType.web_disk, ActionType.create, strCode, security );
			Connector.CheckResult( xmlDoc );
		}


		/// <summary>
		/// CheckDomainOnPrimaryDNS
		/// </summary>
		/// <param name="strCode"></param>
		/// <param name="security"></param>
		/// <returns></returns>
		public static bool CheckDomainOnPrimaryDNS(string strCode, Security security )
		{
			// Returns true as soon as one /result/font/INSTANCE element exists in the reply.
			XmlDocument xmlDoc = Universal( SubjectType.domain_dns_primary, ActionType.check, strCode, security );
			foreach ( XmlElement xmlInstance in ME.Ut.Xml.SelectNodes(xmlDoc, "/result/font/INSTANCE") )
			{
				bool bEmpty = xmlInstance.IsEmpty;
				bEmpty = !bEmpty;
				return true;
			}
			return false;
		}


		/// <summary>
		/// CheckDomainOnSecondaryDNS
		/// </summary>
		/// <param name="strCode"></param>
		/// <param name="security"></param>
		/// <returns></returns>
		public static bool CheckDomainOnSecondaryDNS(string strCode, Security security )
		{
			XmlDocument xmlDoc = Universal( SubjectType.domain_dns_secondary, ActionType.check, strCode, security );
			foreach ( XmlElement xmlInstance in ME.Ut.Xml.SelectNodes(xmlDoc, "/result/font/INSTANCE") )
			{
				bool bEmpty = xmlInstance.IsEmpty;
				bEmpty = !bEmpty;
				return true;
			}
			return false;
		}


		/// <summary>
		/// CheckWebInDB
		/// </summary>
		/// <param name="strCode"></param>
		/// <param name="security"></param>
		/// <returns></returns>
		public static bool CheckWebInDB( string strCode, Security security )
		{
			return ( GetWebInDB( strCode, security ) != null );
		}
		
		
		/// <summary>
		/// GetWebInDB
		/// </summary>
		/// <param name="strCode"></param>
		/// <param name="security"></param>
		/// <returns></returns>
		public static ME.MarketServer.Data.WebDBInfo GetWebInDB( string strCode, Security security )
		{
			// Only the first /result/web element is used; a reply without one gives null.
			XmlDocument xmlDoc = Universal( SubjectType.web_db, ActionType.check, strCode, security );
			
			foreach ( XmlElement xmlWeb in ME.Ut.Xml.SelectNodes(xmlDoc, "/result/web") )
				return new ME.MarketServer.Data.WebDBInfo(xmlWeb);
			
			return null;
		}


		/// <summary>
		/// CheckWebOnDisk
		/// </summary>
		/// <param name="strCode"></param>
		/// <param name="security"></param>
		/// <returns></returns>
		public static bool CheckWebOnDisk( string strCode, Security security )
		{
			return ( GetWebOnDisk( strCode, security ) != null );
		}


		/// <summary>
		/// GetWebOnDisk
		/// </summary>
		/// <param name="strCode"></param>
		/// <param name="security"></param>
		/// <returns></returns>
		public static ME.MarketServer.Data.WebDiskInfo GetWebOnDisk( string strCode, Security security )
		{
			// A web counts as present on disk when the reply holds at least one /result/row
			// element.
			XmlDocument xmlDoc = Universal( SubjectType.web_disk, ActionType.check, strCode, security );
			
			foreach ( XmlElement xmlRow in ME.Ut.Xml.SelectNodes(xmlDoc, "/result/row") )
				return new ME.MarketServer.Data.WebDiskInfo(xmlRow);
			
			return null;
		}
		
		
		/// <summary>
		/// UniversalList
		/// </summary>
		/// <param name="subj"></param>
		/// <returns></returns>
		private static XmlDocument UniversalList( SubjectType subj, string strUserName, string strPassword )
		{
			// The null code is never sent, because Universal omits "code" for the list action.
			return Universal( subj, ActionType.list, null, strUserName, strPassword );
		}


		/// <summary>
		/// Universal
		/// </summary>
		/// <param name="subj"></param>
		/// <param name="action"></param>
		/// <param name="strCode"></param>
		/// <param name="security"></param>
		/// <returns></returns>
		private static XmlDocument Universal( SubjectType subj, ActionType action, string strCode, Security security )
		{
			return Universal( subj, action, strCode, security.UserName, security.Password );
		}


		/// <summary>
		/// Universal
		/// </summary>
		/// <param name="subj"></param>
		/// <param name="action"></param>
		/// <param name="strCode"></param>
		/// <param name="strUserName"></param>
		/// <param name="strPassword"></param>
		/// <returns></returns>
		private static XmlDocument Universal( SubjectType subj, ActionType action, string strCode, string strUserName, string strPassword )
		{
			// Enum names become wire values, e.g. domain_dns_primary becomes "domain-dns-primary"
			// and check becomes "check". Renaming an enum member therefore changes the request
			// sent to the server.
			string strSubject = subj.ToString().Replace('_', '-');
			string strAction = action.ToString();

			UrlBuilder url = new UrlBuilder(ME.Settings.Manager.ConnectorAdminURL);
			url.AddParam("fun", "xml");
			url.AddParam("sfun", strSubject);
			url.AddParam("a", strAction);
			url.AddParam("u", strUserName);
			url.AddParam("p", strPassword);
			// List requests carry no code; check and create requests always add one, even when it
			// is null.
			if ( action != ActionType.list )
			{
				url.AddParam("code", strCode);
			}

			return ME.Http.Loader.LoadXML(url.URL);
		}
		
		
		/// <summary>
		/// CreateDomain
		/// </summary>
		/// <param name="strDomainName"></param>
		public static void CreateDomain( string strDomainName, string strUser, string strPassword )
		{
			// Collects each step's server text for the debug output at the end.
			ArrayList alstrResults = new ArrayList();

			// Check domain name
			Connector.CheckDomainName( strDomainName );
			
			// Count points in domain name
			int nDomainRank = ME.Ut.Text.CountChars( strDomainName, '.' ) + 1;
			// CheckDomainName has already rejected rank below 2, so this throw is only reached if
			// that check changes.
			if ( nDomainRank < 2 )
				throw new Exception("Doména \""+strDomainName+"\" není druhého nebo vyššího řádu");

			// Domain rank 2 (e.g. myweb.CZ)
			if ( nDomainRank == 2 ) 
			{
				// Only second-level names such as "myweb.cz" are provisioned. A name like "a.b.cz"
				// (rank 3) passes validation, but no request is sent.
				string strResult;

				// Create login and password in domain database
				Connector.CreateDomainInDatabase( strDomainName, strUser, strPassword, out strResult );
				// The steps run in order: database, then primary DNS, then secondary DNS. Each
				// step throws on failure, so the later steps do not run and earlier ones are not
				// rolled back.
				alstrResults.Add( strResult );

				// Create domain on primary DNS
				Connector.CreateDomainInPrimaryDNS( strDomainName, strUser, strPassword, out strResult );
				alstrResults.Add( strResult );

				// Create domain on secondary DNS
				Connector.CreateDomainInSecodaryDNS( strDomainName, strUser, strPassword, out strResult );
				alstrResults.Add( strResult );
			}

			foreach ( string strLine in alstrResults )
			{
				// The collected texts are only written to debug output; the caller gets nothing
				// back.
				System.Diagnostics.Debug.WriteLine( strLine );
			}
		}

		
		/// <summary>
		/// CreateDomainInDatabase
		/// </summary>
		/// <param name="strDomainName"></param>
		/// <param name="strUserName"></param>
		/// <param name="strPassword"></param>
		public static void CreateDomainInDatabase( string strDomainName, string strUserName, string strPassword, out string strResult )
		{
			// Create login and password in domain database
			UrlBuilder url = new UrlBuilder(ME.Settings.Manager.ConnectorAdminURL);
			// Unlike Universal, these create calls put the action inside sfun, send no "a"
			// parameter, and use a capitalised "Code".
			url.AddParam("fun", "xml");
			url.AddParam("sfun", "domain-db-create");
			url.AddParam("Code", strDomainName);
			url.AddParam("u", strUserName);
			url.AddParam("p", strPassword);
			XmlDocument xmlDoc = ME.Http.Loader.LoadXML( url.URL );
			
			// strResult is filled before the status test, so the server text is included in the
			// thrown message.
			if ( Connector.AnalyzeResult_Text(xmlDoc, out strResult) != 0 )
				throw new System.Exception("Chyba zápisu domény \""+strDomainName+"\" do databáze: "+strResult);
		}
		
		
		/// <summary>
		/// CreateDomainInPrimaryDNS
		/// </summary>
		/// <param name="strDomainName"></param>
		/// <param name="strUserName"></param>
		/// <param name="strPassword"></param>
		public static void CreateDomainInPrimaryDNS( string strDomainName, string strUserName, string strPassword, out string strResult )
		{
			// Create domain on primary DNS
			UrlBuilder url = new UrlBuilder(ME.Settings.Manager.ConnectorAdminURL);
			url.AddParam("fun", "xml");
			url.AddParam("sfun", "domain-dns-primary-create");
			url.AddParam("Code", strDomainName);
			url.AddParam("u", strUserName);
			url.AddParam("p", strPassword);
			XmlDocument xmlDoc = ME.Http.Loader.LoadXML( url.URL );
			
			// Same pattern as the database step: a non-zero status throws with the server's text.
			if ( Connector.AnalyzeResult_Text(xmlDoc, out strResult) != 0 )
				throw new System.Exception("Chyba zápisu domény \""+strDomainName+"\" do primárního DNS: "+strResult);
		}
		
		
		/// <summary>
		/// CreateDomainInSecodaryDNS
		/// </summary>
		/// <param name="strDomainName"></param>
		/// <param name="strUserName"></param>
		/// <param name="strPassword"></param>
		public static void CreateDomainInSecodaryDNS( string strDomainName, string strUserName, string strPassword, out string strResult )
		{
			// Create domain on secondary DNS
			UrlBuilder url = new UrlBuilder(ME.Settings.Manager.ConnectorAdminURL);
			url.AddParam("fun", "xml");
			url.AddParam("sfun", "domain-dns-secondary-create");
			url.AddParam("Code", strDomainName);
			url.AddParam("u", strUserName);
			url.AddParam("p", strPassword);
			XmlDocument xmlDoc = ME.Http.Loader.LoadXML( url.URL );
			
			// Same pattern for the secondary DNS step.
			if ( Connector.AnalyzeResult_Text(xmlDoc, out strResult) != 0 )
				throw new System.Exception("Chyba zápisu domény \""+strDomainName+"\" do sekundárního DNS: "+strResult);
		}


		/// <summary>
		/// DeleteFile
		/// </summary>
		/// <param name="security"></param>
		/// <param name="strWebCode"></param>
		/// <param name="strPath"></param>
		/// <returns></returns>
		public static XmlDocument DeleteFile( Security security, string strWebCode, string strPath )
		{
			// Uses the file endpoint with a "FilePath" parameter instead of "file".
			UrlBuilder url = new UrlBuilder( strConnectorURL );
			url.AddParam("fun", "deletefile");
			url.AddParam("webcode", strWebCode);
			url.AddParam("FilePath", strPath);
			url.AddParam("u", security.UserName);
			url.AddParam("p", security.Password );
			try
			{
				// The reply is returned without a status check; any exception during the request
				// gives null instead.
				return ME.Http.Loader.LoadXML( url.URL );
			}
			catch( Exception )
			{
			}
			return null;
		}
		#endregion


		#region Support
		/// <summary>
		/// AddSecurityParams
		/// </summary>
		/// <param name="strURL"></param>
		/// <param name="security"></param>
		/// <returns></returns>
		private static string AddSecurityParams( string strURL, Security security )
		{
			// The URL must already contain "?", because SecurityParams starts with "&".
			strURL += SecurityParams( security );
			return strURL;
		}


		/// <summary>
		/// SecurityParams
		/// </summary>
		/// <param name="security"></param>
		/// <returns></returns>
		private static string SecurityParams( Security security )
		{
			// User name and password are concatenated without URL encoding.
			return "&u="+security.UserName+"&p="+security.Password;
		}


		/// <summary>
		/// SendFileToServer
		/// </summary>
		/// <param name="security"></param>
		/// <param name="strWebCode"></param>
		/// <param name="file"></param>
		/// <returns></returns>
		public static void SendFileToServer( Security security, string strWebCode, FileTicket file, ME.MarketServer.Interface.ProgressReport progress, int nProgressStart, int nProgressEnd )
		{
			// Test break
			if ( progress.CancelRequired )
				throw new ExceptionUserBreak();

			// Send to server
			progress.Label = "Posílám soubor \""+file.Path+"\"";
			// The cancel request is checked before the file data is read, so a cancelled upload
			// reads and sends nothing.
			byte[] arrData = file.GetData();
			SendFileToServer( security, strWebCode, arrData, file.Path, file.Attributes );
		}


		/// <summary>
		/// SendFileToServer
		/// </summary>
		/// <param name="security"></param>
		/// <param name="strWebCode"></param>
		/// <param name="arrData"></param>
		/// <param name="strFilePath"></param>
		/// <returns></returns>
		public static void SendFileToServer( Security security, string strWebCode, byte[] arrData, string strFilePath )
		{
			// Sends the file with FileAttributes.Normal.
			SendFileToServer( security, strWebCode, arrData, strFilePath, FileAttributes.Normal );
		}


		/// <summary>
		/// SendFileToServer
		/// </summary>
		/// <param name="security"></param>
		/// <param name="strWebCode"></param>
		/// <param name="arrData"></param>
		/// <param name="strFilePath"></param>
		/// <param name="attribs"></param>
		/// <returns></returns>
		public static void SendFileToServer( Security security, string strWebCode, byte[] arrData, string strFilePath, FileAttributes attribs )
		{
			// ServicePointManager is process-wide, so setting this policy before each upload
			// affects every later HTTPS request in the process.
			ServicePointManager.CertificatePolicy = new ME.Http.MyAcceptCertificatePolicy();
			
			// Send file to server
			string strURL = strConnectorURL+"?fun=sendfile&webcode={0}&FilePath={1}&attrib={2}";
			// Attributes are sent as their integer value, e.g. ReadOnly | Archive gives 1 + 32 =
			// 33.
			strURL = String.Format( strURL, strWebCode, System.Web.HttpUtility.UrlEncode(strFilePath), (int)attribs );
			strURL = AddSecurityParams( strURL, security );
			string strResult = Loader.Upload( strURL, arrData, Method.POST, true);

			// A null reply from Upload skips all checking, and the method returns normally.
			if ( strResult != null )
			{
				System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
				xmlDoc.LoadXml( strResult );

				string strMessage;
				// Upload replies use the /data/result and /data/message layout, so AnalyzeResult
				// is used here instead of AnalyzeResult_Text.
				int nResult = AnalyzeResult( xmlDoc, out strMessage );
				if ( nResult != 0 )
					throw new System.Exception("Chyba při posílání souboru\""+strFilePath+"\" na server: " + strMessage  );
			}
		}


		/// <summary>
		/// AnalyzeResult_Text
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <param name="strResult"></param>
		/// <returns></returns>
		public static int AnalyzeResult_Text( System.Xml.XmlDocument xmlDoc, out string strResult )
		{
			// Both /result/status and /result/text are read. A status that does not parse as an
			// integer makes Convert.ToInt32 throw FormatException.
			int nStatus = Convert.ToInt32( ME.Ut.Xml.GetFirstElement( xmlDoc, "/result/status" ).InnerText );
			strResult = ME.Ut.Xml.GetFirstElement( xmlDoc, "/result/text" ).InnerText;
			return nStatus;
		}


		/// <summary>
		/// AnalyzeResult
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <param name="strMessage"></param>
		/// <returns></returns>
		public static int AnalyzeResult( System.Xml.XmlDocument xmlDoc, out string strMessage )
		{
			// Reads the /data layout used by upload replies; the same parsing rule applies to the
			// result value.
			int nStatus = Convert.ToInt32( ME.Ut.Xml.GetFirstElement( xmlDoc, "/data/result" ).InnerText );
			strMessage = ME.Ut.Xml.GetFirstElement( xmlDoc, "/data/message" ).InnerText;
			return nStatus;
		}

		
		/// <summary>
		/// CheckDomainName
		/// </summary>
		/// <param name="strDomainName"></param>
		public static void CheckDomainName( string strDomainName )
		{
			if ( strDomainName.ToLower().IndexOf("www.") == 0 )
				throw new System.Exception("Doména \""+strDomainName+"\" nesmí obsahovat úvodní \"www\"");
			
			// Valid domain characters
			foreach ( char c in strDomainName )
			{
				// Every character must pass IsDomainChar, so underscores, spaces and accented
				// letters are rejected.
				if ( !Connector.IsDomainChar( c ) )
					throw new System.Exception("Doména \""+strDomainName+"\" obsahuje nepovolený znak \""+c+"\"");
			}
			
			// Count points in domain name
			int nDomainRank = GetDomainRank( strDomainName );
			// An empty name or "example" has rank 1 and throws; "myweb.cz" has rank 2 and passes.
			if ( nDomainRank < 2 )
				throw new System.Exception("Doména \""+strDomainName+"\" musí být druhého nebo vyššího řádu");
		}


		/// <summary>
		/// GetDomainRank
		/// </summary>
		/// <param name="strDomainName"></param>
		/// <returns></returns>
		public static int GetDomainRank( string strDomainName )
		{
			// Every dot counts, including a trailing dot or two dots in a row: "a..cz" gives 3.
			return ME.Ut.Text.CountChars( strDomainName, '.' ) + 1;
		}


		/// <summary>
		/// IsDomainChar
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		private static bool IsDomainChar( char c )
		{
			// Only ASCII letters, digits, dot and hyphen are allowed; the position of the dot or
			// hyphen is not checked.
			if ( ( 'a' <= c && c <= 'z' ) 
					|| ( 'A' <= c && c <= 'Z' ) 
					|| ( '0' <= c && c <= '9' ) 
					|| ( c == '.' ) 
					|| ( c == '-' ) )
				return true;
			else
				return false;
		}

		/// <summary>
		/// GetWebIDFromWebCode
		/// </summary>
		public static int GetWebIDFromWebCode( string strWebCode )
		{
			// Downloads the whole web list with the configured server account and returns the
			// first exact WebCode match, or -1 if none matches.
			ME.MarketServer.Data.WebDBInfo[] webs = GetAllWebDB( ME.Settings.Manager.ServerUcet, ME.Settings.Manager.ServerHeslo );
			foreach( ME.MarketServer.Data.WebDBInfo web in webs )
			{
				if ( web.WebCode == strWebCode )
					return web.WebID;
			}

			return -1;
		}


		/// <summary>
		/// SetAccessToWeb
		/// </summary>
		public static void SetAccessToWeb( string strDomena, int nCisloOZ )
		{
			// The number is turned into a string, so 77 becomes "77" and takes the shortcut in
			// GetLoginIDFromAgentNo.
			int nLoginID = Connector.GetLoginIDFromAgentNo( nCisloOZ.ToString() );
			if ( nLoginID <= 0 )
				throw new ExceptionMessage("Uživatel č. "+nCisloOZ+" nenalezen v databázi");

			int nWebID = Connector.GetWebIDFromWebCode( strDomena );
			if ( nWebID <= 0 )
				throw new ExceptionMessage("Web "+strDomena+" nenalezen v databázi");

			UrlBuilder url = new UrlBuilder(ME.Settings.Manager.ConnectorAdminURL);
			// Both IDs were resolved above, so a missing login or web throws before this request
			// is built.
			url.AddParam("fun", "mwebs");
			url.AddParam("sfun", "mwebaddrights");
			url.AddParam("WebID", nWebID.ToString());
			url.AddParam("LoginID",nLoginID.ToString());
			url.AddParam("Submit", "Přidat");
			url.AddParam("u", ME.Settings.Manager.ServerUcet);
			url.AddParam("p", ME.Settings.Manager.ServerHeslo);
			// The HTML reply is loaded but not examined; the method returns normally whenever the
			// request completes.
			Doc doc = ME.Http.Loader.LoadHTMLDoc( url.URL );
		}
		#endregion
	}
}
