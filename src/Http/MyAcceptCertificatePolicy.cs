/*
 * Decides whether a server certificate is accepted for HTTPS requests; Loader installs an instance
 * process-wide before each request.
 */
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace ME.Http
{
	/// <summary>
	/// Přijme jen certifikát bez problému, běžné ověření certifikátu tedy platí
	/// </summary>
	public class MyAcceptCertificatePolicy : ICertificatePolicy
	{
		#region Enumy
		private enum eCertificateProblem : uint
		{
			CertNone								= 0x00000000,
			CertEXPIRED								= 0x800B0101,
			CertVALIDITYPERIODNESTING				= 0x800B0102,
			CertROLE								= 0x800B0103,
			CertPATHLENCONST						= 0x800B0104,
			CertCRITICAL							= 0x800B0105,
			CertPURPOSE								= 0x800B0106,
			CertISSUERCHAINING						= 0x800B0107,
			CertMALFORMED							= 0x800B0108,
			CertUNTRUSTEDROOT						= 0x800B0109,
			CertCHAINING							= 0x800B010A,
			CertREVOKED								= 0x800B010C,
			CertUNTRUSTEDTESTROOT					= 0x800B010D,
			CertREVOCATION_FAILURE				    = 0x800B010E,
			CertCN_NO_MATCH							= 0x800B010F,
			CertWRONG_USAGE							= 0x800B0110,
			CertUNTRUSTEDCA							= 0x800B0112		
		}
		#endregion
		public virtual bool CheckValidationResult (ServicePoint srvPoint, X509Certificate certificate, WebRequest request, int certificateProblem)
		{
			// The int problem code is reinterpreted bit for bit as the enum, so any code, named or
			// not, can be tested.
			eCertificateProblem eProb = (eCertificateProblem)(uint)(certificateProblem);

			// Only the zero code, meaning no problem was reported, accepts the certificate. Every
			// other code, including ones the enum does not list, returns false.
			switch(eProb)
			{
				case eCertificateProblem.CertNone:
					return true;
			}
			
			return false;
		}
	}
}
