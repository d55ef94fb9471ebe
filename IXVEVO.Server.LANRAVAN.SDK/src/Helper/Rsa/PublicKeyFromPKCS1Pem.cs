using System;

namespace IXVEVO.Server.LANRAVAN.SDK.Helper.Rsa
{
    //.Net From Framework DOES NOT process key data structure on export
    class PublicKeyFromPKCS1Pem : IRsaKey
    {
        string content;

        public PublicKeyFromPKCS1Pem(string content)
        {
            this.content = content;
        }

        public static readonly String keyHeader = "-----BEGIN RSA PUBLIC KEY-----";
        public static readonly String keyFooter = "-----END RSA PUBLIC KEY-----";

        public byte[] modulus()
        {
            var data = new byte[256];
            int keyStartIndex = content.IndexOf(keyHeader);
            int keyEndIndex = content.IndexOf(keyFooter);

            if (keyStartIndex != -1 && keyEndIndex != -1 && keyStartIndex < keyEndIndex)
            {
                //The sequence has exactly 2 members of TAG type:
                //the modulus and the public exponent. Set it to 0x30 0x81 0x89
                //then have modulus copied as value type and header bytes dont
                //care. Then need to skip the public exponent

                byte[] keyBuffer = Convert.FromBase64String(content.Substring(keyStartIndex + keyHeader.Length,
                    keyEndIndex - keyStartIndex - keyHeader.Length).Trim());

                Buffer.BlockCopy(keyBuffer, 9, data, 0, data.Length);
            }
            else
            {
                throw new FormatException("RSA public key header or footer not found.");
            }

            return data;
        }
    }
}
