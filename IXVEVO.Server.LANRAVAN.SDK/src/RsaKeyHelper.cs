/*
 * Chooses an IRsaKey reader for a key file from its extension. For .pem files, the header found in
 * the text also decides the reader. File read errors propagate to the caller. An unlisted or empty
 * extension, or a PEM file with no known header, returns null.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;


namespace IXVEVO.Server.LANRAVAN.SDK
{
    public class RsaKeyHelper
    {
        public static IRsaKey keyFactory(String filePath)
        {
            IRsaKey keyHelper = null;

            byte[] content = null;
            String extension = null;
            try
            {
                content = File.ReadAllBytes(filePath);
                // Lowercasing lets ".PEM" or ".Cer" match the cases below.
                extension = Path.GetExtension(filePath).ToLower();
            }
            catch (Exception e)
            {
                throw;
            }

            switch (extension)
            {
                case ".pem":
                    String text = Encoding.ASCII.GetString(content);
                    // Headers are tested in this order, so a file containing several of them gets
                    // the first matching reader.
                    if (text.Contains(PublicKeyFromPKCS1Pem.keyHeader))
                    {
                        keyHelper = new PublicKeyFromPKCS1Pem(text);
                    }
                    else if (text.Contains(PublicKeyFromX509Pem.keyHeader))
                    {
                        keyHelper = new PublicKeyFromX509Pem(text);
                    }
                    else if (text.Contains(PublicKeyFromCertPem.certHeader))
                    {
                        keyHelper = new PublicKeyFromCertPem(text);
                    }
                    else
                    {
                        // not exists, return keyHelper as null
                    }
                    break;
                case ".crt":
                case ".cer":
                case ".pfx":
                    // Binary formats, .pfx included, hand the raw file bytes to the certificate
                    // loader unchanged.
                    keyHelper = new PublicKeyFromCertBin(content);
                    break;
            }

            return keyHelper;
        }
    }
}
