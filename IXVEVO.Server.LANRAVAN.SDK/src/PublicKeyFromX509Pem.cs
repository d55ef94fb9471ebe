/*
 * Recovers the modulus from a PEM "PUBLIC KEY" by checking the decoded bytes against one fixed
 * layout. modulus() cuts out the Base64 body between the markers and passes it to ParsePublicKey.
 * ParsePublicKey checks the 294-byte blob, splits out the modulus and exponent, and imports them
 * into an RSACryptoServiceProvider. modulus() then exports the modulus back from that provider.
 * Any failure is traced and yields null.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    class PublicKeyFromX509Pem : IRsaKey
    {
        public static readonly string keyHeader = "-----BEGIN PUBLIC KEY-----";
        public static readonly string keyFooter = "-----END PUBLIC KEY-----";

        /// <summary>
        /// Prefix of 33 bytes that the decoded key must match exactly; the 256 modulus bytes begin
        /// immediately after it.
        /// </summary>
        private static readonly byte[] publicKeyElement1 = new byte[] { 0x30, 0x82, 0x01, 0x22, 0x30, 0x0d, 0x06, 0x09, 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x01, 0x01, 0x05, 0x00, 0x03, 0x82, 0x01, 0x0f, 0x00, 0x30, 0x82, 0x01, 0x0a, 0x02, 0x82, 0x01, 0x01, 0x00 };

        /// <summary>
        /// Two bytes that must sit directly after the modulus and just before the 3 exponent bytes.
        /// </summary>
        private static readonly byte[] publicKeyElement2 = new byte[]        { 0x02, 0x03 }; // standard exponent is 65537

        private String content;

        public PublicKeyFromX509Pem(String content)
        {
            this.content = content;
        }

        /// <summary>
        /// Reads public key modulus from a X509 PEM file
        /// </summary>
        /// <returns>Image public key modulus</returns>
        public Byte[] modulus()
        {
            byte[] result = null;
            int keyHeaderIndex = this.content.IndexOf(keyHeader);
            int keyFooterIndex = this.content.IndexOf(keyFooter);
            if (keyHeaderIndex != -1 && keyFooterIndex != -1 && keyHeaderIndex < keyFooterIndex)
            {
                String publicKey = this.content.Substring(keyHeaderIndex + keyHeader.Length, keyFooterIndex - keyHeaderIndex - keyHeader.Length).Trim();
                try
                {
                    RSACryptoServiceProvider rsaKey= ParsePublicKey(publicKey);
                    if (rsaKey != null)
                    {
                        RSAParameters rsaParameters = rsaKey.ExportParameters(false);
                        result = rsaParameters.Modulus;
                    }
                }
                catch (Exception e)
                {
                    // Only the exception message is traced. Bad Base64, a wrong length or an
                    // unexpected prefix or marker all end here, so the method returns null.
                    System.Diagnostics.Trace.TraceError("Failed to parse public key: " + e.Message);
                }
            }

            return result;
        }

        /// <summary>
        /// Parses and constructs RSA key from the given base64 public key
        /// </summary>
        /// <param name="publicKey">A base64 encoded 2048-bit public key</param>
        private RSACryptoServiceProvider ParsePublicKey(String publicKey)
        {
            byte[] modulus = new byte[256];
            byte[] exponent = new byte[3];
            int keyPosition = 0;

            byte[] publicKeyData = Convert.FromBase64String(publicKey);
            // Layout check: 33 prefix + 256 modulus + 2 marker + 3 exponent = 294. Rejecting any
            // other length first means none of the copies below can overrun.
            if (!(publicKeyData.Length == 294))
            {
                throw new ArgumentException("Public key length is not 294 bytes");
            }

            byte[] arrayRead = new byte[publicKeyElement1.Length];
            Buffer.BlockCopy(publicKeyData, keyPosition, arrayRead, 0, arrayRead.Length);
            keyPosition += arrayRead.Length;
            if (!publicKeyElement1.SequenceEqual(arrayRead))
                throw new ArgumentException("Unexpected public key format");

            // keyPosition is 33 here, so the modulus is taken from bytes 33 through 288.
            Buffer.BlockCopy(publicKeyData, keyPosition, modulus, 0, modulus.Length);
            keyPosition += modulus.Length;

            byte[] bytesRead = new byte[publicKeyElement2.Length];
            Buffer.BlockCopy(publicKeyData, keyPosition, bytesRead, 0, publicKeyElement2.Length);
            keyPosition += publicKeyElement2.Length;

            // keyPosition is now 291; the check fails unless bytes 289 and 290 match the expected
            // pair.
            if (!publicKeyElement2.SequenceEqual(bytesRead))
                throw new ArgumentException("Unexpected public key format.");

            // Copies the final 3 bytes (offsets 291–293) as the exponent.
            Buffer.BlockCopy(publicKeyData, keyPosition, exponent, 0, exponent.Length);

            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(2048); // 2048-bit support only.

            var rsaKeyInfo = new RSAParameters
            {
                Modulus = modulus,
                Exponent = exponent
            };

            // Importing replaces the provider's generated key with the parsed public-only
            // parameters.
            rsa.ImportParameters(rsaKeyInfo);

            return rsa;
        }
    }
}
