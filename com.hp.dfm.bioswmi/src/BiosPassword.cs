/*
 * Prepends the UTF-16 tag to a password string before it goes to the BIOS WMI calls, adding the
 * tag at most once.
 */
using System;
using System.Management;

namespace com.hp.dfm.bioswmi
{
    public static class BiosPassword
    {
        public const string UTF16_PASSWORD_PREFIX = "<utf-16/>";


        public static string FormatUTF16(string Password)
        {
            // The check keeps the tag from doubling, so FormatUTF16("<utf-16/>abc") returns its
            // input unchanged.
            if (Password.StartsWith(UTF16_PASSWORD_PREFIX))
            {
                return Password;
            }
            else
            {
                return UTF16_PASSWORD_PREFIX + Password;
            }
        }

        public static string FormatKBD(string Password)
        {
            throw new NotSupportedException("Old bios support is not implemented");
        }
    }
}
