/*
 * Pulls the RSA modulus out of PEM text that holds a public-key block. modulus() finds the header
 * and footer, takes the text between them and hands it to ParsePublicKey. ParsePublicKey
 * base64-decodes it, checks its length and two fixed byte sequences, copies out the modulus and
 * exponent, and builds an RSACryptoServiceProvider from them. Any parse failure is traced and
 * returned as null.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.Server.LANRAVAN.SDK.Helper.Rsa
{
    internal class PublicKeyFromX509Pem : IRsaKey
    {
        /// <summary>
        /// Public so RsaKeyHelper can pick this class by checking file content for this header.
        /// </summary>
        public static readonly string keyHeader = "-----BEGIN PUBLIC KEY-----";
        public static readonly string keyFooter = "-----END PUBLIC KEY-----";
        private string content;
        private static readonly byte[] publicKeyElement1 = new byte[] { 0x30, 0x82, 0x01, 0x22, 0x30, 0x0d, 0x06, 0x09, 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x01, 0x01, 0x05, 0x00, 0x03, 0x82, 0x01, 0x0f, 0x00, 0x30, 0x82, 0x01, 0x0a, 0x02, 0x82, 0x01, 0x01, 0x00 };
        private static readonly byte[] publicKeyElement2 = new byte[] { 0x02, 0x03 };

        public PublicKeyFromX509Pem(string content)
        {
            this.content = content;
        }

        // Returns the MODULUS for the X.509 key, or null if unable to obtain the modulus
        public byte[] modulus()
        {
            byte[] modulus = null;
            var start = content.IndexOf(keyHeader);
            var end = content.IndexOf(keyFooter);
            // Only the first header and first footer are used; a missing marker or a footer before
            // the header leaves the result null.
            if (start != -1 && end != -1 && start < end)
            {
                // Skips the header text and takes everything up to the footer, trimmed of
                // surrounding whitespace.
                var publicKey = content.Substring(start + keyHeader.Length, end - start - keyHeader.Length).Trim();
                try
                {
                    var key = ParsePublicKey(publicKey);
                    if (key != null)
                    {
                        modulus = key.ExportParameters(false).Modulus;
                    }
                }
                catch (Exception e)
                {
                    // Bad base64, a wrong length or an unexpected prefix is logged and swallowed,
                    // so callers just see null.
                    System.Diagnostics.Trace.TraceError("Failed to parse public key: " + e.Message);
                }
            }
            return modulus;
        }

        private RSACryptoServiceProvider ParsePublicKey(string publicKey)
        {
            var modulus = new byte[256];
            var exponent = new byte[3];

            var read = 0;
            var certData = Convert.FromBase64String(publicKey);
            // Only one fixed layout is accepted: a 33-byte prefix, a 256-byte modulus, a 2-byte
            // marker and a 3-byte exponent make 294 bytes.
            if (certData.Length != 294)
            {
                throw new ArgumentException("Public key length is not 294 bytes");
            }
            var check1 = new byte[publicKeyElement1.Length];
            Buffer.BlockCopy(certData, read, check1, 0, check1.Length);
            read += check1.Length;
            if (!publicKeyElement1.SequenceEqual(check1))
            {
                throw new ArgumentException("Unexpected public key format");
            }
            // The modulus occupies bytes 33 to 288, so the marker check covers bytes 289 and 290
            // and the exponent bytes 291 to 293.
            Buffer.BlockCopy(certData, read, modulus, 0, modulus.Length);
            read += modulus.Length;
            var check2 = new byte[publicKeyElement2.Length];
            Buffer.BlockCopy(certData, read, check2, 0, publicKeyElement2.Length);
            read += publicKeyElement2.Length;
            if (!publicKeyElement2.SequenceEqual(check2))
            {
                throw new ArgumentException("Unexpected public key format.");
            }
            Buffer.BlockCopy(certData, read, exponent, 0, exponent.Length);

            // A 2048-bit key size matches the 256-byte modulus copied above.
            var key = new RSACryptoServiceProvider(2048);
            key.ImportParameters(new RSAParameters() { Modulus = modulus, Exponent = exponent });
            return key;
        }
    }
}
