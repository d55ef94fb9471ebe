using System.Security;
using IXVEVO.Server.LANRAVAN.SDKCore;
using IXVEVO.Server.LANRAVAN.SDK;

namespace IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces
{
    /// <summary>
    /// IntelAuthenticateHelper
    /// </summary>
    public static class IntelAuthenticateHelper
    {
        private static LANRAVANCore _lanravanCore = null;

        /// <summary>
        /// Init the helper with the LANRAVANCore class
        /// </summary>
        public static void Init(LANRAVANCore lanravanCore)
        {
            if (_lanravanCore == null)
                _lanravanCore = lanravanCore;
        }

        /// <summary>
        /// Store the IA Certificate to the host. The certificate should be a pfx format file.
        /// </summary>
        /// <param name="pfxPath">Path of the certificate</param>
        /// <param name="password">The password to decrypt the PFX format file.</param>
        public static LANRAVANResult StoreIACertificate(string pfxPath, SecureString password)
        {
            if (_lanravanCore != null)
            {
                return _lanravanCore.StoreIACertificate(pfxPath, password);
            }
            return LANRAVANResult.FAILED;
        }

        /// <summary>
        /// Retrieve the next IA Policy version. (For verify the IA certificate) 
        /// </summary>
        public static LANRAVANResult RetrieveNextIAPolicyVersion(out string policyVersion)
        {
            if (_lanravanCore != null)
            {
                return _lanravanCore.RetrieveNextIAPolicyVersion(out policyVersion);
            }

            policyVersion = "";
            return LANRAVANResult.FAILED;
        }

        /// <summary>
        /// Update the IA Policy version if the next policy version is newer. (For verify the IA certiciate)
        /// </summary>
        public static LANRAVANResult UpdateIAPolicyVersion()
        {
            if (_lanravanCore != null)
            {
                return _lanravanCore.UpdateIAPolicyVersion();
            }
            return LANRAVANResult.FAILED;
        }

        /// <summary>
        /// Retrieve the stored IA Certificate to check is it Vail. (For verify the IA certificate)
        /// </summary>
        public static LANRAVANResult RetrieveIACertificate()
        {
            if (_lanravanCore != null)
            {
                return _lanravanCore.RetrieveIACertificate();
            }
            return LANRAVANResult.FAILED;
        }
    }
}
