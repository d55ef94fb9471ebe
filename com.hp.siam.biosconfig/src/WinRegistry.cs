/*
 * Reads, writes and deletes single named values under a registry hive, always through its 64-bit
 * view. Each method opens the base key and subkey itself and closes both before returning, so no
 * handle outlives a call. Most failures come back as null from Read or -1 from Write and Delete
 * rather than as exceptions.
 */
using System;
using Microsoft.Win32;
namespace com.hp.siam.biosconfig
{
    public class WinRegistry
    {
        #region Contructor
        /// <summary>
        /// Private, so the class is used only through its static methods.
        /// </summary>
        private WinRegistry()
        {
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns null both when the subkey is missing and when GetValue throws; a missing value
        /// name also yields null, so callers cannot tell these cases apart.
        /// </summary>
        public static object Read(RegistryHive registryHive, string sSubKeyPath, string sKeyName)
        {
            RegistryKey rootRegKey = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
            RegistryKey subKeyRegKey = rootRegKey.OpenSubKey(sSubKeyPath);
            if (subKeyRegKey == null)
            {
                rootRegKey.Close();
                return null;
            }

            try
            {
                object obj = subKeyRegKey.GetValue(sKeyName);
                subKeyRegKey.Close();
                rootRegKey.Close();
                return obj;
            }
            catch (Exception)
            {
                subKeyRegKey.Close();
                rootRegKey.Close();
                return null;
            }
        }


        /// <summary>
        /// Returns 0 on success and -1 if opening, creating or setting fails. The value reaches
        /// SetValue as object, so the registry kind follows its runtime type, e.g. an int is stored
        /// as a DWORD.
        /// </summary>
        public static int Write<T>(RegistryHive registryHive, string sSubKeyPath, string sKeyName, T sKeyValue)
        {
            RegistryKey rootRegKey = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
            RegistryKey subKeyRegKey = null;

            try
            {
                subKeyRegKey = rootRegKey.OpenSubKey(sSubKeyPath, true);
                if (subKeyRegKey == null)
                {
                    subKeyRegKey = rootRegKey.CreateSubKey(sSubKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
                }
                subKeyRegKey.SetValue(sKeyName, sKeyValue);
                subKeyRegKey.Close();
                rootRegKey.Close();
                return 0;
            }
            catch (Exception)
            {
                // Still null if OpenSubKey or CreateSubKey threw.
                if (subKeyRegKey != null)
                    subKeyRegKey.Close();
                rootRegKey.Close();
                return -1;
            }

        }


        /// <summary>
        /// Returns -1 for a missing subkey and also when DeleteValue throws, as it does for a value
        /// name that does not exist.
        /// </summary>
        public static int Delete(RegistryHive registryHive, string sSubKeyPath, string sKeyName)
        {
            RegistryKey rootRegKey = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
            RegistryKey subKeyRegKey = null;
            try
            {
                subKeyRegKey = rootRegKey.OpenSubKey(sSubKeyPath, true);
                if (subKeyRegKey == null)
                {
                    rootRegKey.Close();
                    return -1;
                }
                subKeyRegKey.DeleteValue(sKeyName);
                subKeyRegKey.Close();
                rootRegKey.Close();
                return 0;
            }
            catch (Exception)
            {
                if (subKeyRegKey != null)
                    subKeyRegKey.Close();
                rootRegKey.Close();
                return -1;
            }
        }
        #endregion
    }
}
