using System;
using System.Security.Cryptography;
using IXVEVO.Server.LANRAVAN.Logger;
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    public class P21Utils
    {
        protected static ILogger log = null; 
        MIKSCCM m_MIKSCCM;

        public P21Utils(MIKSCCM lanravanSCCM)
        {
            log = LogService.GetInstance();
            m_MIKSCCM = lanravanSCCM;
        }

        /*  
          Stores .pfx certificates required for P21 Certificate processing.
          @Param - propertyKey - key value with respect to the what certificate is store. Ex - signing certificate or KE certificate
          @Param - filePath - Pfx certificate path
          */
        public LANRAVANResult StoreP21Certificate(string propertyKey, string filePath, System.Security.SecureString password)
        {
            /* Store the certificate in the SCCM. Encode it */
            LANRAVANSiteControlFile lanravanSiteControlFile = new LANRAVANSiteControlFile(m_MIKSCCM);

            try
            {
                return lanravanSiteControlFile.StorePfxCertificateInSCCM(propertyKey, filePath, password);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_STORE_CERTIFICATE;                
            }            
        }


        /*  
          Fetches the .pfx certificates from SCCM.
          @Param - propertyKey - key value with respect to the what certificate is store. Ex - signing certificate or KE certificate
          */
        public LANRAVANResult RetrieveP21Certificate(string propertyKey, out byte[] storedCertificateBytes)
        {
            storedCertificateBytes = null;

            try
            {
                LANRAVANSiteControlFile lanravanSiteControlFile = new LANRAVANSiteControlFile(m_MIKSCCM);
                lanravanSiteControlFile.RetrievePfxCertificateFromSCCM(propertyKey, out storedCertificateBytes);
                return LANRAVANResult.SUCCESS;
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED;
            }            
        }

        /* Retrieves the public key's modulus value from .pfx. This will be used in OS recovery section of the request packet */
        public LANRAVANResult GetPublicKeyModulus(string propertyKey, out byte[] modulus)
        {
            modulus = null;
            try
            {
                byte[] storedCertificateBytes;
                LANRAVANResult result = RetrieveP21Certificate(propertyKey, out storedCertificateBytes);
                if (result != LANRAVANResult.SUCCESS)
                {
                    return result;
                }

                //Import the certificate into a new X509Certificate2 object
                var base64Cert = new X509Certificate2(storedCertificateBytes);

                //Get the byte array of the public key
                byte[] publicKey = base64Cert.GetPublicKey();                

                //Extract the RSACryptoServiceProvider from the public key
                RSACryptoServiceProvider rsaCryptoServiceProvider = base64Cert.PublicKey.Key as RSACryptoServiceProvider;
                if (rsaCryptoServiceProvider != null)
                {
                    //The parameters object has a modulus.  This is required to create an OS recovery command.
                    RSAParameters parameters = rsaCryptoServiceProvider.ExportParameters(false);
                    modulus = parameters.Modulus;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED;
            }

            if (modulus == null)
            {
                return LANRAVANResult.FAILED;
            }

            ReverseByteArray(ref modulus);
            return LANRAVANResult.SUCCESS;
        }

        /* 
         Signing the data with the private key stored in the PFX.         
        */
        public LANRAVANResult SignP21Data(string propertyKey, byte[] inputData, out byte[] signature)
        {
            signature = null;
            byte[] storedCertificateBytes;
            LANRAVANResult result = RetrieveP21Certificate(propertyKey, out storedCertificateBytes);
            if (result != LANRAVANResult.SUCCESS)
            {
                return result;
            }

            if (storedCertificateBytes == null)
            {
                throw new LANRAVANCertificateFetchException();
            }

            try
            {
                /* From the stored certificate, construct the certificate object for Signing purpose */
                var base64Cert = new X509Certificate2(storedCertificateBytes, (string)null, X509KeyStorageFlags.Exportable);

                /* Construct the RSCCryptoServiceProvider and import the private key from the .pfx file */
                var privateKey = new RSACryptoServiceProvider();
                privateKey.FromXmlString(base64Cert.PrivateKey.ToXmlString(true));

                //have to generate SHA-256 sign, so hashAlgorithm = CryptoConfig.MapNameToOID("SHA256")       
                signature = privateKey.SignData(inputData, CryptoConfig.MapNameToOID("SHA256"));
                ReverseByteArray(ref signature);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED;
            }
            return LANRAVANResult.SUCCESS;
        }

        /* 
         Stores P21Command's counter. This will be used in each command type            
        */
        public LANRAVANResult StoreP21CommandCounter(string p21CommandCounter)
        {
            try
            {
                LANRAVANSiteControlFile lanravanSiteControlFile = new LANRAVANSiteControlFile(m_MIKSCCM);
                return lanravanSiteControlFile.StorePropertyInSCCM(P21Data.sP21CommandCounterKey, p21CommandCounter);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_STORE_PROPERTY;                
            }
        }

        /* 
         Update P21Command's counter.           
        */
        public LANRAVANResult UpdateP21CommandCounter(out string p21CommandCounter)
        {
            p21CommandCounter = "0";
            try
            {
                LANRAVANSiteControlFile lanravanSiteControlFile = new LANRAVANSiteControlFile(m_MIKSCCM);
                LANRAVANResult result = lanravanSiteControlFile.UpdatePropertyInSCCM(P21Data.sP21CommandCounterKey);
                if (result != LANRAVANResult.SUCCESS)
                {
                    return result;
                }

                return lanravanSiteControlFile.RetrievePropertyFromSCCM(P21Data.sP21CommandCounterKey, out p21CommandCounter);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_STORE_PROPERTY;
            }
        }

        /* 
         Retrieves P21 Command's counter.           
        */
        public LANRAVANResult RetrieveP21CommandCounter(out string p21CommandCounter)
        {
            try
            {
                LANRAVANSiteControlFile lanravanSiteControlFile = new LANRAVANSiteControlFile(m_MIKSCCM);
                return lanravanSiteControlFile.RetrievePropertyFromSCCM(P21Data.sP21CommandCounterKey, out p21CommandCounter);
            }
            catch (Exception ex)
            {
                p21CommandCounter = "0";
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_RETRIEVE_PROPERTY;
            }
        }

        /////////////////////////////////////////////////////////////////////////
        // P r i v a t e   F u n c t i o n s
        /////////////////////////////////////////////////////////////////////////
        void ReverseByteArray(ref byte[] data)
        {
            int i = 0;
            int j = data.Length-1;
            while (i < j)
            {
                byte tempValue = data[i];
                data[i] = data[j];
                data[j] = tempValue;
                i++;
                j--;
            }
        }
    }
}
