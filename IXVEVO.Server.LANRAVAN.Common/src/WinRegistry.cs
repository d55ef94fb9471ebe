using System;
using Microsoft.Win32;

namespace IXVEVO.Server.LANRAVAN.Common
{
    /// <summary>
    /// Reads registry values in the 64-bit view, as text.
    /// </summary>
    public class WinRegistry
    {
        private WinRegistry()
        {
        }

        /// <summary>
        /// Returns the value as text, or null when the key or the value is missing.
        /// </summary>
        public static string Read(RegistryHive registryHive, string sSubKeyPath, string sKeyName)
        {
            using (RegistryKey rootRegKey = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64))
            using (RegistryKey subKeyRegKey = rootRegKey.OpenSubKey(sSubKeyPath))
            {
                try
                {
                    return subKeyRegKey?.GetValue(sKeyName)?.ToString();
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
    }
}
