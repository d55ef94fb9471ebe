using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Security.Principal;
using com.hp.dfm.bioswmi.Exceptions;
using com.hp.dfm.bioswmi.Models;

namespace com.hp.dfm.bioswmi
{
    /// <summary>
    /// BiosConfiguration represents the instrumented BIOS WMI interface. It is a front-end for the BIOS WMI provider. It manages metadata about BIOS settings and provides commands to save & list settings as well as change the system password.
    /// </summary>
    public class BiosConfiguration : IDisposable
    {

        private ManagementScope _scope = null;
        private ManagementBaseObject _callParams;
        private ManagementObject _biosInterfaceInstance;



        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {

            if (disposing)
            {
                if (_callParams != null)
                {
                    _callParams.Dispose();
                    _callParams = null;
                }

                if (_biosInterfaceInstance != null)
                {
                    _biosInterfaceInstance.Dispose();
                    _biosInterfaceInstance = null;
                }
            }
        }

        /// <summary>
        /// Constructs a BiosConfiguration object that represents the local system and provides access to the BIOS through the instrumented BIOS WMI interface.
        /// </summary>
        public BiosConfiguration()
            : this(null, "root\\HP\\InstrumentedBIOS")
        {
        }

        /// <summary>
        /// Constructs a BiosConfiguration object that represents a remote machine and provides access to the BIOS through the instrumented BIOS WMI interface.
        /// </summary>
        /// <param name="computer">The computer to retrieve the WMI object from</param>
        public BiosConfiguration(string computer)
            : this(computer, "root\\HP\\InstrumentedBIOS")
        {
        }

        private readonly Dictionary<string, BiosSettingType> BiosDatatypes = new Dictionary<string, BiosSettingType>()
            {
                { "HP_BIOSString", BiosSettingType.String },
                { "HP_BIOSEnumeration", BiosSettingType.Enumeration },
                { "HP_BIOSPassword", BiosSettingType.Password },
                { "HP_BIOSOrderedList", BiosSettingType.OrderedList },
                { "HP_BIOSInteger", BiosSettingType.Integer },
            };

        /// <summary>
        /// Constructs a BiosConfiguration object that represents a remote machine and provides access to the BIOS through the instrumented BIOS WMI interface.
        /// </summary>
        /// <param name="computer">The computer to retrieve the WMI object from</param>
        /// <param name="biosNamespace">The namespace on the computer where the WMI object may be found</param>
        public BiosConfiguration(string computer, string biosNamespace)
        {
            if (!isUserAdministrator())
            {
                throw new BiosWmiException("This library requires administrator priviledges");
            }

            if (string.IsNullOrEmpty(computer) || computer.ToLower().Trim() == "localhost")
            {
                _scope = new ManagementScope(biosNamespace);
            }
            else
            {
                _scope = new ManagementScope(String.Format("\\\\{0}\\{1}", computer, biosNamespace));
            }
#if DEBUG
            Debug.WriteLine("Got scope: " + _scope.Path.Path);
#endif
            ObjectQuery BiosSettingInterfaceQuery = new ObjectQuery("select * from HP_BIOSSettingInterface");
#if DEBUG
            Debug.WriteLine("Built query for the home interface: " + BiosSettingInterfaceQuery.QueryString);
#endif

            using (ManagementObjectSearcher interfaceSearcher = new ManagementObjectSearcher(_scope, BiosSettingInterfaceQuery))
            {
#if DEBUG
                Debug.WriteLine("Created the searcher: " + interfaceSearcher);
#endif
                using (ManagementObjectCollection resultCollection = interfaceSearcher.Get())
                {
#if DEBUG
                    Debug.WriteLine("Searched: " + resultCollection.Count);
#endif
                    foreach (ManagementObject entry in resultCollection)
                    {
                        _biosInterfaceInstance = entry;
                        _callParams = _biosInterfaceInstance.GetMethodParameters("SetBIOSSetting");
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves the metadata for a BIOS setting
        /// </summary>
        /// <param name="settingName">The name of the setting to read from</param>
        /// <returns>The BIOS setting and its metadata</returns>
        /// <exception cref="BiosWmiSettingNotFound">This exception is thrown when the setting cannot be located on this platform.</exception>
        public BiosSetting ReadSetting(string settingName)
        {
            BiosSetting readback;
            if (_readSetting(settingName, out readback) == BiosMethodReturnCodes.NotSupported)
            {
                throw new BiosWmiSettingNotFound("Setting '" + settingName + "' does not exist on this platform.");
            }
            return readback;
        }

        /// <summary>
        /// Retrieves the metadata for a BIOS setting using an output parameter. Returns a value indicating whether the setting could be located on this platform.
        /// </summary>
        /// <param name="settingName">The name of the setting to read from</param>
        /// <param name="value">Receives the setting and its metadata.</param>
        /// <returns>Success if the setting was located. Otherwise NotSupported.</returns>
        public BiosMethodReturnCodes TryReadSetting(string settingName, out BiosSetting value)
        {
            return _readSetting(settingName, out value);
        }
        private BiosMethodReturnCodes _readSetting(string settingName, out BiosSetting setting)
        {
            SelectQuery BiosSettingQuery = new SelectQuery("HP_BiosSetting");
            BiosSettingQuery.Condition = String.Format("Name=\"{0}\"", escapeWqlString(settingName));

            using (ManagementObjectSearcher settingSearcher = new ManagementObjectSearcher(_scope, BiosSettingQuery))
            {
                using (ManagementObjectCollection settingCollection = settingSearcher.Get())
                {
                    if (settingCollection.Count == 0)
                    {
                        setting = null;
                        return BiosMethodReturnCodes.NotSupported;
                    }
                    foreach (ManagementBaseObject managementObject in settingCollection)
                    {
                        setting = managementObjectToSetting(managementObject);
                        return BiosMethodReturnCodes.Success;
                    }
                    setting = null;
                    return BiosMethodReturnCodes.NotSupported;
                }
            }
        }

        private static string escapeWqlString(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        /// <summary>
        /// Reads metadata for all BIOS settings
        /// </summary>
        /// <returns>A list of BIOS setting and their metadata.</returns>
        public List<BiosSetting> ReadSettings()
        {
            List<BiosSetting> settings = new List<BiosSetting>();
            SelectQuery BiosSettingQuery = new SelectQuery("HP_BiosSetting");

            using (ManagementObjectSearcher settingSearcher = new ManagementObjectSearcher(_scope, BiosSettingQuery))
            {
                using (ManagementObjectCollection settingCollection = settingSearcher.Get())
                {
                    foreach (ManagementBaseObject managementObject in settingCollection)
                    {
                        settings.Add(managementObjectToSetting(managementObject));
                    }
                }
            }
            return settings;
        }

        private BiosSetting managementObjectToSetting(ManagementBaseObject obj)
        {
            BiosSetting readback = null;

            switch ((BiosSettingType)getIfExists(BiosDatatypes, obj.SystemProperties["__SUPERCLASS"].Value as string, BiosSettingType.Unknown))
            {
                case BiosSettingType.OrderedList:
                    readback = new BiosOrderedListSetting();
                    (readback as BiosOrderedListSetting).PossibleValues.AddRange((string[])obj.Properties["Elements"].Value);
                    if (obj.Properties["Value"].Value != null)
                    {
                        (readback as BiosOrderedListSetting).CurrentValueFormatted = obj.Properties["Value"].Value as string;
                    }
                    readback.Access = (uint)obj.Properties["IsReadOnly"].Value == 1 ? BiosSettingAccessModeType.ReadOnly : BiosSettingAccessModeType.ReadWrite;
                    break;
                case BiosSettingType.Enumeration:
                    readback = new BiosEnumerationSetting();
                    if (obj.Properties["PossibleValues"].Value != null)
                    {
                        (readback as BiosEnumerationSetting).PossibleValues.AddRange((string[])obj.Properties["PossibleValues"].Value);
                    }
                    if (obj.Properties["CurrentValue"].Value != null)
                    {
                        (readback as BiosEnumerationSetting).CurrentValueFormatted = (string)obj.Properties["Value"].Value;
                    }
                    readback.Access = (uint)obj.Properties["IsReadOnly"].Value == 1 ? BiosSettingAccessModeType.ReadOnly : BiosSettingAccessModeType.ReadWrite;
                    break;
                case BiosSettingType.String:
                    readback = new BiosStringSetting();
                    readback.Max = (uint?)obj.Properties["MaxLength"].Value;
                    readback.Min = (uint)obj.Properties["MinLength"].Value;

                    if (obj.Properties["Value"].Value != null)
                    {
                        (readback as BiosStringSetting).Value = (string)obj.Properties["Value"].Value;
                    }

                    readback.Access = (uint)obj.Properties["IsReadOnly"].Value == 1 ? BiosSettingAccessModeType.ReadOnly : BiosSettingAccessModeType.ReadWrite;
                    break;
                case BiosSettingType.Integer:
                    readback = new BiosNumericSetting();
                    readback.Max = (uint)obj.Properties["UpperBound"].Value;
                    readback.Min = (uint)obj.Properties["LowerBound"].Value;
                    readback.Access = (uint)obj.Properties["IsReadOnly"].Value == 1 ? BiosSettingAccessModeType.ReadOnly : BiosSettingAccessModeType.ReadWrite;
                    if (obj.Properties["Value"].Value != null)
                    {
                        (readback as BiosNumericSetting).Value = int.Parse(obj.Properties["Value"].Value as string);
                    }
                    break;
                case BiosSettingType.Password:
                    readback = new BiosPasswordSetting();
                    if (obj.Properties["SupportedEncoding"].Value != null)
                    {
                        (readback as BiosPasswordSetting).Encodings.AddRange((string[])obj.Properties["SupportedEncoding"].Value);
                    }
                    readback.Max = (uint?)obj.Properties["MaxLength"].Value;
                    readback.Min = (uint)obj.Properties["MinLength"].Value;
                    if (obj.Properties["IsSet"].Value != null)
                    {
                        (readback as BiosPasswordSetting).IsSet = (uint)obj.Properties["IsSet"].Value == 0 ? false : true;
                    }
                    else
                    {
                        (readback as BiosPasswordSetting).IsSet = false;
                    }

                    //Since technically you wouldn't want to send the password back if we knew it, and on some platforms WMI will barf if you try and read a set password setting like this.
                    readback.Access = BiosSettingAccessModeType.WriteOnly;
                    break;
                default:
                    throw new BiosWmiException("Unsupported data type");
            }

            readback.Name = obj.Properties["Name"].Value as string;
            readback.Active = (bool)obj.Properties["Active"].Value;
            readback.Visibility = (uint)obj.Properties["DisplayInUI"].Value == 1 ? BiosSettingVisibilityType.Always : BiosSettingVisibilityType.Advanced;
            readback.Sequence = (uint)obj.Properties["Sequence"].Value;
            readback.RequiresPhysicalPresence = (uint)obj.Properties["RequiresPhysicalPresence"].Value == 1 ? true : false;
            readback.Category = (obj.Properties["Path"].Value as string).Trim();
            return readback;
        }

        private object getIfExists(Dictionary<string, BiosSettingType> b, string key, object Default)
        {
            if (b.ContainsKey(key))
            {
                return b[key];
            }
            else
            {
                return Default;
            }
        }

        private Boolean isUserAdministrator()
        {
            try
            {
                //get the currently logged in user
                WindowsIdentity user = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(user);
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (UnauthorizedAccessException ex)
            {
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Write a setting and return error codes if any. This function will throw exceptions on critical errors.
        /// </summary>
        /// <param name="name">The name of the setting to write to. This setting name is not the category path of the setting.</param>
        /// <param name="value">The new value of the setting</param>
        /// <param name="password">The existing setup password if one is set.</param>
        /// <returns>A code value indicating whether the setting was written and if so how.</returns>
        /// <exception cref="BiosWmiUnspecifiedError"></exception>
        /// <exception cref="BiosWmiNotSupported"></exception>
        /// <exception cref="BiosWmiTimeoutError"></exception>
        /// <exception cref="BiosWmiFailedError"></exception>
        /// <exception cref="BiosWmiInvalidParameterError"></exception>
        /// <exception cref="BiosWmiAccessDeniedError"></exception>
        public BiosMethodReturnCodes TryWriteSetting(string name, string value, string password = null)
        {
            try
            {
                WriteSetting(name, value, password);
            }
            catch (BiosWmiMethodError bwme)
            {
                if (bwme.MethodError.HasValue)
                {
                    return (BiosMethodReturnCodes)bwme.MethodError.Value;
                }
                return BiosMethodReturnCodes.UnspecifiedError;
            }
            return BiosMethodReturnCodes.Success;
        }

        /// <summary>
        /// Write a setting and return error codes if any. This function will throw exceptions on critical errors.
        /// </summary>
        /// <param name="name">The name of the setting to write to. This setting name is not the category path of the setting.</param>
        /// <param name="value">The new value of the setting</param>
        /// <param name="password">The existing setup password if one is set.</param>
        /// <returns>A code value indicating whether the setting was written and if so how.</returns>
        /// <exception cref="BiosWmiUnspecifiedError"></exception>
        /// <exception cref="BiosWmiNotSupported"></exception>
        /// <exception cref="BiosWmiTimeoutError"></exception>
        /// <exception cref="BiosWmiFailedError"></exception>
        /// <exception cref="BiosWmiInvalidParameterError"></exception>
        /// <exception cref="BiosWmiAccessDeniedError"></exception>
        public BiosMethodReturnCodes WriteSetting(string name, string value, string password = null)
        {
            ManagementBaseObject inParams = this._callParams;
            inParams["Name"] = name;
            inParams["Value"] = value;

            if (password != null && password.StartsWith("<BEAM/>"))
            {
                inParams["Password"] = password;
            }
            else if (!String.IsNullOrEmpty(password))
            {
                inParams["Password"] = BiosPassword.FormatUTF16(password);
            }
            else
            {
                inParams["Password"] = BiosPassword.FormatUTF16("");
            }

            using (ManagementBaseObject result = this._biosInterfaceInstance.InvokeMethod("SetBIOSSetting", inParams, null))
            {
                switch ((uint)result["Return"])
                {
                    case ((uint)BiosMethodReturnCodes.Success):
                        return BiosMethodReturnCodes.Success;
                    case ((uint)BiosMethodReturnCodes.NotSupported):
                        throw new BiosWmiNotSupported("This operation is not supported.");
                    case ((uint)BiosMethodReturnCodes.UnspecifiedError):
                        throw new BiosWmiUnspecifiedError("Unspecified error.");
                    case ((uint)BiosMethodReturnCodes.TimeoutError):
                        throw new BiosWmiTimeoutError("The operation has timed out.");
                    case ((uint)BiosMethodReturnCodes.FailedError):
                        throw new BiosWmiFailedError("The operation has failed.");
                    case ((uint)BiosMethodReturnCodes.InvalidParameterError):
                        throw new BiosWmiInvalidParameterError("Invalid parameter.");
                    case ((uint)BiosMethodReturnCodes.AccessDeniedError):
                        throw new BiosWmiAccessDeniedError("Access denied.");
                }
                throw new BiosWmiUnspecifiedError("An unknown error has occured.");
            }
        }

        /// <summary>
        /// Write a setting and return error codes if any. This function will throw exceptions on critical errors.
        /// </summary>
        /// <param name="setting">The BIOS setting to write. This function will use setting.Name and the setting type value to determine what to do with the provided setting.</param>
        /// <param name="password">The existing setup password if one is set.</param>
        /// <returns>A code value indicating whether the setting was written and if so how.</returns>
        /// <exception cref="BiosWmiUnspecifiedError"></exception>
        /// <exception cref="BiosWmiNotSupported"></exception>
        /// <exception cref="BiosWmiTimeoutError"></exception>
        /// <exception cref="BiosWmiFailedError"></exception>
        /// <exception cref="BiosWmiInvalidParameterError"></exception>
        /// <exception cref="BiosWmiAccessDeniedError"></exception>
        public BiosMethodReturnCodes WriteSetting(BiosNumericSetting setting, string password = null)
        {
            return WriteSetting(setting.Name, setting.Value.ToString(), password);
        }

        /// <summary>
        /// Write a setting and return error codes if any. This function will throw exceptions on critical errors.
        /// </summary>
        /// <param name="setting">The BIOS setting to write. This function will use setting.Name and the setting type value to determine what to do with the provided setting.</param>
        /// <param name="password">The existing setup password if one is set.</param>
        /// <returns>A code value indicating whether the setting was written and if so how.</returns>
        /// <exception cref="BiosWmiUnspecifiedError"></exception>
        /// <exception cref="BiosWmiNotSupported"></exception>
        /// <exception cref="BiosWmiTimeoutError"></exception>
        /// <exception cref="BiosWmiFailedError"></exception>
        /// <exception cref="BiosWmiInvalidParameterError"></exception>
        /// <exception cref="BiosWmiAccessDeniedError"></exception>
        /// <exception cref="BiosWmiUnspecifiedError"></exception>
        public BiosMethodReturnCodes WriteSetting(BiosStringSetting setting, string password = null)
        {
            return WriteSetting(setting.Name, setting.Value, password);
        }

        /// <summary>
        /// Write a setting and return error codes if any. This function will throw exceptions on critical errors.
        /// </summary>
        /// <param name="setting">The BIOS setting to write. This function will use setting.Name and the setting type value to determine what to do with the provided setting. <b>Note: Existing passwords cannot be read and cannot be provided here. Use this function to set SuperAdmin or old/new BIOS passwords.</b></param>
        /// <param name="password">The existing setup password if one is set.</param>
        /// <returns>A code value indicating whether the setting was written and if so how.</returns>
        /// <exception cref="BiosWmiUnspecifiedError"></exception>
        /// <exception cref="BiosWmiNotSupported"></exception>
        /// <exception cref="BiosWmiTimeoutError"></exception>
        /// <exception cref="BiosWmiFailedError"></exception>
        /// <exception cref="BiosWmiInvalidParameterError"></exception>
        /// <exception cref="BiosWmiAccessDeniedError"></exception>
        /// <exception cref="BiosWmiUnspecifiedError"></exception>
        public BiosMethodReturnCodes WriteSetting(BiosPasswordSetting setting, string password = null)
        {
            return WriteSetting(setting.Name, setting.Value, password);
        }

        /// <summary>
        /// Write a setting and return error codes if any. This function will throw exceptions on critical errors.
        /// </summary>
        /// <param name="setting">The BIOS setting to write. This function will use setting.Name and the setting type value to determine what to do with the provided setting.</param>
        /// <param name="password">The existing setup password if one is set.</param>
        /// <returns>A code value indicating whether the setting was written and if so how.</returns>
        /// <exception cref="BiosWmiUnspecifiedError"></exception>
        /// <exception cref="BiosWmiNotSupported"></exception>
        /// <exception cref="BiosWmiTimeoutError"></exception>
        /// <exception cref="BiosWmiFailedError"></exception>
        /// <exception cref="BiosWmiInvalidParameterError"></exception>
        /// <exception cref="BiosWmiAccessDeniedError"></exception>
        /// <exception cref="BiosWmiUnspecifiedError"></exception>
        public BiosMethodReturnCodes WriteSetting(BiosEnumerationSetting setting, string password = null)
        {
            return WriteSetting(setting.Name, setting.Value, password);
        }

        /// <summary>
        /// Write a setting and return error codes if any. This function will throw exceptions on critical errors.
        /// </summary>
        /// <param name="setting">The BIOS setting to write. This function will use setting.Name and the setting type value to determine what to do with the provided setting.</param>
        /// <param name="password">The existing setup password if one is set.</param>
        /// <returns>A code value indicating whether the setting was written and if so how.</returns>
        /// <exception cref="BiosWmiUnspecifiedError"></exception>
        /// <exception cref="BiosWmiNotSupported"></exception>
        /// <exception cref="BiosWmiTimeoutError"></exception>
        /// <exception cref="BiosWmiFailedError"></exception>
        /// <exception cref="BiosWmiInvalidParameterError"></exception>
        /// <exception cref="BiosWmiAccessDeniedError"></exception>
        /// <exception cref="BiosWmiUnspecifiedError"></exception>
        public BiosMethodReturnCodes WriteSetting(BiosOrderedListSetting setting, string password = null)
        {
            return WriteSetting(setting.Name, setting.CurrentValueFormatted, password);
        }

        /// <summary>
        /// Sets all settings to their default values.
        /// </summary>
        /// <param name="password">Existing password</param>
        /// <returns>A code value indicating whether the setting was written and if so how.</returns>
        /// <exception cref="BiosWmiUnspecifiedError"></exception>
        /// <exception cref="BiosWmiNotSupported"></exception>
        /// <exception cref="BiosWmiTimeoutError"></exception>
        /// <exception cref="BiosWmiFailedError"></exception>
        /// <exception cref="BiosWmiInvalidParameterError"></exception>
        /// <exception cref="BiosWmiAccessDeniedError"></exception>
        public BiosMethodReturnCodes ResetToDefaults(string password = "")
        {
            ManagementBaseObject inParams = this._biosInterfaceInstance.GetMethodParameters("SetSystemDefaults");
            if (!String.IsNullOrEmpty(password))
            {
                inParams["Password"] = BiosPassword.FormatUTF16(password);
            }
            else
            {
                inParams["Password"] = BiosPassword.FormatUTF16("");
            }

            using (ManagementBaseObject result = this._biosInterfaceInstance.InvokeMethod("SetSystemDefaults", inParams, null))
            {
                switch ((uint)result["Return"])
                {
                    case ((uint)BiosMethodReturnCodes.Success):
                        return BiosMethodReturnCodes.Success;
                    case ((uint)BiosMethodReturnCodes.NotSupported):
                        throw new BiosWmiNotSupported("This operation is not supported.");
                    case ((uint)BiosMethodReturnCodes.UnspecifiedError):
                        throw new BiosWmiUnspecifiedError("Unspecified error.");
                    case ((uint)BiosMethodReturnCodes.TimeoutError):
                        throw new BiosWmiTimeoutError("The operation has timed out.");
                    case ((uint)BiosMethodReturnCodes.FailedError):
                        throw new BiosWmiFailedError("The operation has failed.");
                    case ((uint)BiosMethodReturnCodes.InvalidParameterError):
                        throw new BiosWmiInvalidParameterError("Invalid parameter.");
                    case ((uint)BiosMethodReturnCodes.AccessDeniedError):
                        throw new BiosWmiAccessDeniedError("Access denied.");
                }
                throw new BiosWmiUnspecifiedError("An unknown error has occured.");
            }
        }

        /// <summary>
        /// Check if the setup password is set on the current device.
        /// </summary>
        /// <returns>True if a setup password is set else false. Null if there is no setup password setting on this platform.</returns>
        public bool? IsPasswordSet
        {
            get
            {
                return checkPassword();
            }
        }

        /// <summary>
        /// Sets the setup password. If there is an existing setup password, you must provide it as well.
        /// </summary>
        /// <param name="newPassword">The new setup password</param>
        /// <param name="password">The existing setup password.</param>
        /// <returns>A code value indicating whether the setting was written and if so how.</returns>
        /// <exception cref="BiosWmiUnspecifiedError"></exception>
        /// <exception cref="BiosWmiNotSupported"></exception>
        /// <exception cref="BiosWmiTimeoutError"></exception>
        /// <exception cref="BiosWmiFailedError"></exception>
        /// <exception cref="BiosWmiInvalidParameterError"></exception>
        /// <exception cref="BiosWmiAccessDeniedError"></exception>
        public BiosMethodReturnCodes SetSetupPassword(string newPassword, string password = "")
        {
            return WriteSetting("Setup Password", BiosPassword.FormatUTF16(newPassword), password);
        }

        /// <summary>
        /// Removes the setup password.
        /// </summary>
        /// <param name="password">The existing setup password.</param>
        /// <returns>A code value indicating whether the setting was written and if so how.</returns>
        /// <exception cref="BiosWmiUnspecifiedError"></exception>
        /// <exception cref="BiosWmiNotSupported"></exception>
        /// <exception cref="BiosWmiTimeoutError"></exception>
        /// <exception cref="BiosWmiFailedError"></exception>
        /// <exception cref="BiosWmiInvalidParameterError"></exception>
        /// <exception cref="BiosWmiAccessDeniedError"></exception>
        public BiosMethodReturnCodes ClearSetupPassword(string password)
        {
            return WriteSetting("Setup Password", BiosPassword.FormatUTF16(""), password);
        }

        private bool? checkPassword()
        {
            BiosSetting setupPasswordSetting;
            if (TryReadSetting("Setup Password", out setupPasswordSetting) == BiosMethodReturnCodes.NotSupported)
            {
                return null;
            }
            if (setupPasswordSetting is BiosPasswordSetting)
            {
                return (setupPasswordSetting as BiosPasswordSetting).IsSet;
            }
            else
            {
                return null;
            }
        }
    }
}
