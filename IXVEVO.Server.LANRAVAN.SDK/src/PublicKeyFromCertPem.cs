/*
 * Pulls the RSA modulus out of a PEM certificate string. The Base64 text between the first
 * certificate header and footer is decoded and loaded as an X509 certificate, and its public
 * parameters are exported. A missing or misordered marker pair gives null, and so does a key that
 * is not an RSACryptoServiceProvider. Certificate parsing errors are rethrown as
 * CryptographicException.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    class PublicKeyFromCertPem : IRsaKey
    {
        public static readonly string certHeader = "-----BEGIN CERTIFICATE-----";
        public static readonly string certFooter = "-----END CERTIFICATE-----";

        private String content;

        public PublicKeyFromCertPem(String content)
        {
            this.content = content;
        }

        public Byte[] modulus()
        {
            byte[] result = null;

            int certHeaderIndex = content.IndexOf(certHeader);
            int certFooterIndex = content.IndexOf(certFooter);
            if (certHeaderIndex != -1 && certFooterIndex != -1 && certHeaderIndex < certFooterIndex)
            {
                // The substring starts just after the header and stops at the footer; Trim removes
                // the line breaks that sit next to the markers.
                String cert = content.Substring(certHeaderIndex + certHeader.Length, certFooterIndex - certHeaderIndex - certHeader.Length).Trim();
                // Decoding happens outside the try, so malformed Base64 escapes as a
                // FormatException rather than being wrapped in a CryptographicException.
                byte[] certBytes = Convert.FromBase64String(cert);
                try
                {
                    X509Certificate2 certificate = new X509Certificate2(certBytes);
                    byte[] publicKey = certificate.GetPublicKey();
                    RSACryptoServiceProvider rsaKey = certificate.PublicKey.Key as RSACryptoServiceProvider;
                    if (rsaKey != null)
                    {
                        RSAParameters rsaParameters = rsaKey.ExportParameters(false);
                        byte[] module = rsaParameters.Modulus;
                        return module;
                    }
                }
                catch (Exception e)
                {
                    throw new CryptographicException("Failed to parse PEM certificate.", e);
                }
            }
            return result;
        }

    }
}
