/*
 * Keeps certificates and string properties in the site control file through the MIKSCCM instance
 * passed to the constructor. A certificate is loaded from a .pfx file, exported again as PFX bytes
 * and stored as Base64 text, and retrieval decodes that text back to bytes. UpdatePropertyInSCCM
 * treats a stored property as an integer counter: it reads the value through
 * RetrievePropertyFromSCCM and writes back that value plus one. Results come back as
 * LANRAVANResult codes.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

using IXVEVO.Server.LANRAVAN.Logger;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    /* Defines the class which will store the configuration in the SCCM */
    public class LANRAVANSiteControlFile
    {        
        /// <summary>
        /// Static, so each constructor call replaces the logger used by every instance.
        /// </summary>
        private static ILogger log = null;
        MIKSCCM m_MIKSCCM;

        public LANRAVANSiteControlFile(MIKSCCM lanravanSCCM)
        {
            log = LogService.GetInstance();
            m_MIKSCCM = lanravanSCCM;
        }

        public LANRAVANResult StorePfxCertificateInSCCM(string propertyKey, string pfxPath, System.Security.SecureString password)
        {
            try
            {
                // Exportable is needed so the Export call below can include the private key.
                var fxCert = new X509Certificate2(pfxPath, password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);

                // The PFX bytes are Base64-encoded so they can be stored as a string property.
                byte[] certData = fxCert.Export(X509ContentType.Pfx, "");
                string certificateStoreContext = Convert.ToBase64String(certData);

                if(m_MIKSCCM.StorePropertyInSiteControlFile(propertyKey, certificateStoreContext) != LANRAVANResult.SUCCESS)
                {
                    return LANRAVANResult.FAILED_TO_STORE_CERTIFICATE;
                }
                else
                    return LANRAVANResult.SUCCESS;
            }
            catch(System.Exception ex)
            {
                log.Error("Exception occurred while retrieving the private key from pfx file", ex);
                return LANRAVANResult.FAILED_TO_STORE_CERTIFICATE;
            }
        }

        public LANRAVANResult RetrievePfxCertificateFromSCCM(string key, out byte[] certBytes)
        { 
            string certificateStoredContext = "";
            certBytes = null;

            LANRAVANResult res = m_MIKSCCM.RetrievePropertyInSiteControlFile(key, ref certificateStoredContext);
            // Only FAILED returns early; any other code still goes on to decoding and is returned
            // unchanged if decoding succeeds.
            if (res == LANRAVANResult.FAILED)
            {                
                return res;
            }
            else
            {
                try
                {
                    // Malformed Base64 throws here, so certBytes is reset to null and FAILED is
                    // returned.
                    certBytes = Convert.FromBase64String(certificateStoredContext);
                }
                catch (Exception ex)
                {
                    certBytes = null;
                    log.Error("Exception occurred", ex);
                    return LANRAVANResult.FAILED;
                }
                return res;               
            }
        }

        public LANRAVANResult StorePropertyInSCCM(string propertyKey, string propertyValue)
        {
            if (m_MIKSCCM.StorePropertyInSiteControlFile(propertyKey, propertyValue) != LANRAVANResult.SUCCESS)
            {
                return LANRAVANResult.FAILED_TO_STORE_PROPERTY;
            }
            else
                return LANRAVANResult.SUCCESS;
        }

        public LANRAVANResult UpdatePropertyInSCCM(string propertyKey)
        {
            string propertyValue;
            // The result code is ignored; the counter comes only from the returned text, which is
            // "" when nothing was filled in.
            RetrievePropertyFromSCCM(propertyKey, out propertyValue);
            if (propertyValue.Equals(""))
            {
                propertyValue = "0";
            }

            int nPropertyValue = 0;
            try
            {
                // Text that is not a number, or is out of Int32 range, throws and counts as 0. For
                // example, "7" is stored back as "8", and "abc" is stored back as "1".
                nPropertyValue = Convert.ToInt32(propertyValue);
            }
            catch (Exception)
            {
                nPropertyValue = 0;
            }
            nPropertyValue += 1;                      

            if (m_MIKSCCM.StorePropertyInSiteControlFile(propertyKey, nPropertyValue.ToString()) != LANRAVANResult.SUCCESS)
            {
                return LANRAVANResult.FAILED_TO_STORE_PROPERTY;
            }
            else
                return LANRAVANResult.SUCCESS;
        }

        public LANRAVANResult RetrievePropertyFromSCCM(string propertyKey, out string propertyValue)
        {
            // Passed by ref, so the caller gets "" rather than null if the lookup leaves it
            // unchanged.
            propertyValue = "";
            return m_MIKSCCM.RetrievePropertyInSiteControlFile(propertyKey, ref propertyValue);           
        }
    }    
}
