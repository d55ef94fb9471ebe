/*
 * Reads the modulus of a PEM "RSA PUBLIC KEY" by decoding the Base64 body and copying a fixed
 * 256-byte slice starting at offset 9. No further parsing of the decoded bytes takes place.
 */
using System;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    class PublicKeyFromPKCS1Pem : IRsaKey
    {
        public static readonly string keyHeader = "-----BEGIN RSA PUBLIC KEY-----";
        public static readonly string keyFooter = "-----END RSA PUBLIC KEY-----";

        private String content;

        public PublicKeyFromPKCS1Pem(String content)
        {
            this.content = content;
        }

        public Byte[] modulus()
        {
            // The result always has exactly 256 bytes. BlockCopy throws if the decoded data is
            // shorter than 265 bytes (9 + 256); any bytes beyond that point are ignored.
            byte[] result = new byte[256];

            int keyHeaderIndex = content.IndexOf(keyHeader);
            int keyFooterIndex = content.IndexOf(keyFooter);
            try
            {
                if (keyHeaderIndex != -1 && keyFooterIndex != -1 && keyHeaderIndex < keyFooterIndex)
                {
                    String modulusStr = content.Substring(keyHeaderIndex + keyHeader.Length, keyFooterIndex - keyHeaderIndex - keyHeader.Length).Trim();
                    Buffer.BlockCopy(Convert.FromBase64String(modulusStr), 9, result, 0, result.Length);
                }
                else
                {
                    // Unlike the certificate readers, missing or misordered markers raise
                    // FormatException here instead of returning null.
                    throw new FormatException("RSA public key header or footer not found.");
                }
            }
            catch (Exception e)
            {
                throw;
            }
            return result;
        }
    }
}
