/*
 * Picks an IRsaKey implementation for a key file from its extension and, for PEM files, from the
 * headers in its text. The whole file is read first, so an unreadable path throws before any
 * check. Unrecognised extensions return null.
 */
using System.IO;
using System.Text;
namespace IXVEVO.Server.LANRAVAN.SDK.Helper.Rsa
{
    public class RsaKeyHelper
    {
        public static IRsaKey keyFactory(string filePath)
        {
            IRsaKey key = null;
            byte[] bytes = null;
            string ext = null;
            bytes = File.ReadAllBytes(filePath);
            // Lowercasing makes the match case-insensitive, e.g. "KEY.PEM" becomes ".pem".
            ext = Path.GetExtension(filePath).ToLower();
            switch (ext)
            {
                case ".pem":
                    var content = Encoding.ASCII.GetString(bytes);
                    // Headers are tried in this order and the first one found wins; PEM text with
                    // none of them returns null.
                    if (content.Contains(PublicKeyFromPKCS1Pem.keyHeader))
                    {
                        key = new PublicKeyFromPKCS1Pem(content);
                    }
                    else if (content.Contains(PublicKeyFromX509Pem.keyHeader))
                    {
                        key = new PublicKeyFromX509Pem(content);
                    }
                    else if (content.Contains(PublicKeyFromCertPem.certHeader))
                    {
                        key = new PublicKeyFromCertPem(content);
                    }
                    break;
                case ".crt":
                case ".cer":
                case ".pfx":
                    // Certificate-style extensions pass the raw bytes on without inspecting their
                    // content.
                    key = new PublicKeyFromCertBin(bytes);
                    break;
            }
            return key;
        }
    }
}
