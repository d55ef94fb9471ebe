/*
 * Extracts the RSA modulus from a binary certificate held in memory by loading it as an
 * X509Certificate2 and exporting only its public parameters. Errors are traced rather than thrown,
 * and the method returns null. It also returns null when the key is not an
 * RSACryptoServiceProvider.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    class PublicKeyFromCertBin : IRsaKey
    {
        private byte[] content = null;

        public PublicKeyFromCertBin(byte[] content)
        {
            this.content = content;
        }

        public Byte[] modulus()
        {
            byte[] result = null;
            try
            {
                X509Certificate2 certificate = new X509Certificate2(this.content);
                byte[] publicKey = certificate.GetPublicKey();
                // The `as` cast yields null for any key that is not an RSACryptoServiceProvider,
                // and execution then falls through to return null.
                RSACryptoServiceProvider rsaKey = certificate.PublicKey.Key as RSACryptoServiceProvider;
                if (rsaKey != null)
                {
                    // Passing false exports only the public parameters, so no private key is
                    // needed.
                    RSAParameters rsaParameters = rsaKey.ExportParameters(false);
                    byte[] module = rsaParameters.Modulus;
                    return module;
                }
            }
            catch (Exception e)
            {
                Trace.TraceError("Failed to read modulus from certificate: " + e);
            }
            return result;
        }

    }
}
