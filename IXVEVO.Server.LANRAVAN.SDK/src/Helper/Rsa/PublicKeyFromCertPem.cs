/*
 * Pulls the RSA modulus out of a PEM certificate string by base64-decoding the text between the
 * BEGIN and END markers and loading it as an X.509 certificate.
 */
using System;
using System.Linq;

namespace IXVEVO.Server.LANRAVAN.SDK.Helper.Rsa
{
    public class PublicKeyFromCertPem: IRsaKey
    {
        string content;

        public PublicKeyFromCertPem(string content)
        {
            this.content = content;
        }

        public static readonly String certHeader = "-----BEGIN CERTIFICATE-----";
        public static readonly String certFooter = "-----END CERTIFICATE-----";

        public byte[] modulus()
        {
            byte[] szModulus = null;

            int certStartIndex = content.IndexOf(certHeader);
            int certEndIndex = content.IndexOf(certFooter);

            // Both markers must be present with the header first, otherwise null is returned; the
            // decoded text runs from just past the header to the footer, trimmed of surrounding
            // whitespace, and bad base64 throws FormatException outside the try.
            if (certStartIndex != -1 && certEndIndex != -1 && certStartIndex < certEndIndex)
            {
                //extract the actual certificate from the key string
                byte[] certBuffer = Convert.FromBase64String(content.Substring(certStartIndex + certHeader.Length,
                    certEndIndex - certStartIndex - certHeader.Length).Trim());

                try
                {
                    var x509 = new System.Security.Cryptography.X509Certificates.X509Certificate2(certBuffer);
                    // make sure we are reading the PublicKey
                    byte[] szKey = x509.GetPublicKey();

                    System.Security.Cryptography.RSACryptoServiceProvider rsaCsp = x509.PublicKey.Key as System.Security.Cryptography.RSACryptoServiceProvider;
                    // A key that is not an RSACryptoServiceProvider skips this return and yields
                    // null.
                    if (rsaCsp != null)
                    {
                        return rsaCsp.ExportParameters(false).Modulus;
                    }
                }
                catch (System.Exception e)
                {
                    // Certificate load or export errors are rethrown wrapped, unlike the binary
                    // reader, which returns null.
                    throw new System.Security.Cryptography.CryptographicException("Failed to parse PEM certificate.", e);
                }
            }

            return szModulus;
        }
    }
}
