/*
 * Reads the RSA modulus from a certificate given as raw bytes, implementing IRsaKey by loading an
 * X.509 certificate and exporting only its public parameters.
 */
namespace IXVEVO.Server.LANRAVAN.SDK.Helper.Rsa
{
    class PublicKeyFromCertBin: IRsaKey
    {
        byte[] content;

        public PublicKeyFromCertBin(byte[] content)
        {
            this.content = content;
        }

        public byte[] modulus()
        {
            byte[] szModulus = null;

            try
            {
                var x509 = new System.Security.Cryptography.X509Certificates.X509Certificate2(content);

                // make sure we are reading the PublicKey
                byte[] szKey = x509.GetPublicKey();

                // The cast gives null when the key is not an RSACryptoServiceProvider, and such
                // keys fall through to the null return.
                System.Security.Cryptography.RSACryptoServiceProvider rsaCsp = x509.PublicKey.Key as System.Security.Cryptography.RSACryptoServiceProvider;
                if (rsaCsp != null)
                {
                    return rsaCsp.ExportParameters(false).Modulus;
                }
            }
            catch (System.Exception e)
            {
                // Load or export failures are only traced, not thrown, so callers get null and
                // must check for it.
                System.Diagnostics.Trace.TraceError("Failed to read modulus from certificate: " + e);
            }
            
            return szModulus;
        }
    }
}
