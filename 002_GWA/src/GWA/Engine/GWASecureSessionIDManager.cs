/*
 * Session ID manager that appends a keyed hash to each ASP.NET session ID, binding it to the
 * client's IP address and the instance GUID. CreateSessionID returns "baseID_hash". Validate
 * recomputes the hash and also runs the base check, so an ID sent from another address or after
 * the GUID changes is rejected.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.SessionState;
namespace GWA.Engine
{
	public class GWASecureSessionIDManager : SessionIDManager
	{
        private static readonly string instanceguid = GWAApp.InstanceGuid;

		public string GetClientsFingerprint()
		{
			string fingerprint = HttpContext.Current.Request.UserHostAddress + GWAApp.InstanceGuid;
			return fingerprint;
		}

		public string ComputeSecurityCode (string id) {
			using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(GWAApp.InstanceGuid))) {
				// HMAC-SHA256 keyed with the instance GUID; only the first 16 of the 32 hash bytes
				// are kept, which gives 32 hex digits without dashes.
				string verificationHash = BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(id + GetClientsFingerprint())), 0, 16).Replace("-", "");
				return verificationHash;
			}
		}

		public override string CreateSessionID (HttpContext context) {
			string baseID = base.CreateSessionID (context);
			
			string verificationHash = ComputeSecurityCode (baseID);
			string result =  baseID + "_" + verificationHash;
			return result;
		}

		public override bool Validate(string id) {
			if (id == null) return true; // Mono validates a missing id too (no cookie yet)
			bool ret = false;
			bool hashOK = true;
			try {
                string baseID = id.Split('_')[0];
                // An ID without '_' throws here, ends in the catch and returns false.
                string clientHash = id.Split('_')[1];
				string serverHash = ComputeSecurityCode(baseID);
				ret = base.Validate(baseID);
				hashOK = serverHash == clientHash;
				if (hashOK) {
					if (ret) {
						return ret;
					}
				}
			} catch {

			}
			return false;
		}
	}
}
