using System;
using System.Collections.Generic;
using com.hp.dfm.bioswmi.Exceptions;
using com.hp.dfm.bioswmi.Models;


namespace com.hp.dfm.bioswmi
{
  public class BiosConfigurationWmi : BiosConfiguration
  {

    public BiosPublicWmi publicwmi = new BiosPublicWmi();

    #region Constructors

        /// <summary>
        /// Constructs a BiosConfigurationWmi object that represents the local system and provides access to the 
        /// BIOS through the instrumented BIOS WMI interface.
        /// </summary>
        public BiosConfigurationWmi()
            : base(null, "root\\HP\\InstrumentedBIOS")
        {
        }

        /// <summary>
        /// Constructs a BiosConfigurationWmi object that represents a remote machine and provides access to 
        /// the BIOS through the instrumented BIOS WMI interface.
        /// </summary>
        /// <param name="computer">The computer to retrieve the WMI object from</param>
        public BiosConfigurationWmi(string computer)
            : base(computer, "root\\HP\\InstrumentedBIOS")
        {
        }

        /// <summary>
        /// Constructs a BiosConfigurationWmi object that represents a remote machine and provides access to 
        /// the BIOS through the instrumented BIOS WMI interface.
        /// </summary>
        /// <param name="computer">The computer to retrieve the WMI object from</param>
        /// <param name="biosNamespace">The namespace on the computer where the WMI object may be found</param>
        public BiosConfigurationWmi(string computer, string biosNamespace)
            : base(computer, biosNamespace)
        {
        }

        #endregion

        #region EasyApproachMethods

        /// <summary>
        /// Get a BIOS setting value (string type value).
        /// </summary>
        /// <param name="settingName">The name of the setting to read from.</param>
        /// <param name="value">The value of the BIOS setting.</param>
        /// <returns>True if successful</returns>
        public bool GetBiosSettingValue(string settingName, out string value)
        {
            bool bSucceed = false;
            value = string.Empty;
            BiosConfiguration _biosConfig = this;
            {
                BiosSetting readback;

                if (_biosConfig.TryReadSetting(settingName, out readback) == BiosMethodReturnCodes.Success)
                {
                    bSucceed = true;
                    BiosSettingType type = readback.Type;

                    switch (type)
                    {
                        case BiosSettingType.Enumeration:
                            string[] astrCandidateValues = (readback as BiosEnumerationSetting).CurrentValueFormatted.ToString().Split(',');
                            foreach (string strCandidateValue in astrCandidateValues)
                            {
                                string strTemp = strCandidateValue.Trim();
                                if (strTemp[0].Equals('*'))
                                {
                                    value = strTemp.Remove(0, 1);
                                    break;
                                }
                            }

                            break;

                        case BiosSettingType.Integer:
                            int iCandidateValue = (readback as BiosNumericSetting).Value;
                            value = iCandidateValue.ToString();
                            break;

                        case BiosSettingType.OrderedList:
                            value = (readback as BiosOrderedListSetting).CurrentValueFormatted.ToString();
                            break;

                        case BiosSettingType.Password:
                            value = String.Empty;
                            break;

                        case BiosSettingType.String:
                            value = (readback as BiosStringSetting).Value;
                            break;

                        case BiosSettingType.Unknown:
                            value = String.Empty;
                            break;

                        default:
                            value = String.Empty;
                            break;
                    }
                }
            }

            return bSucceed;
        }

        /// <summary>
        /// Get a BIOS setting value (list type value).
        /// </summary>
        /// <param name="settingName">The name of the setting to read from.</param>
        /// <param name="asValue">The value of a list type BIOS setting.</param>
        /// <returns>True if successful</returns>
        public bool GetBiosSettingValue(string settingName, out string[] asValue)
        {
            bool bSucceed = false;
            asValue = null;

            BiosConfiguration _biosConfig = this;
            {
                BiosSetting readback;

                if (_biosConfig.TryReadSetting(settingName, out readback) == BiosMethodReturnCodes.Success)
                {
                    bSucceed = true;
                    BiosSettingType type = readback.Type;

                    switch (type)
                    {
                        case BiosSettingType.OrderedList:

                            string[] astrCandidateValues = (readback as BiosOrderedListSetting).CurrentValueFormatted.ToString().Split(',');
                            int iIndex = astrCandidateValues.Length;
                            int iCount = 0;
                            asValue = new string[astrCandidateValues.Length];
                            while (iIndex > 0)
                            {
                                string strTemp = astrCandidateValues[astrCandidateValues.Length - iIndex].Trim();
                                if (strTemp != string.Empty)
                                {
                                    asValue[iCount++] = strTemp;
                                }
                                iIndex = iIndex - 1;
                            }
                            Array.Resize(ref asValue, iCount);

                            break;

                        default:
                            asValue = null;
                            break;
                    }
                }
            }

            return bSucceed;
        }

        /// <summary>
        /// Set a BIOS setting value.
        /// </summary>
        /// <param name="name">The name of the setting to write to.</param>
        /// <param name="value">The new value of the setting.</param>
        /// <param name="existingPassword">The existing setup password if one is set.</param>
        /// <returns>BiosMethodReturnCodes</returns>
        public BiosMethodReturnCodes SetBiosSettingValue(string name, string value, string existingPassword = null)
        {
            BiosConfiguration _biosConfig = this;
            {
                return _biosConfig.TryWriteSetting(name, value, existingPassword);
            }
        }

        /// <summary>
        /// Get the detail info of corresponding status error code.
        /// </summary>
        /// <param name="iStatusCode">Error code exposed by CMI.</param>
        /// <returns>Detail info for the corresponding CMI error code.</returns>
        public string GetSubcodeInfo(int iStatusCode)
        {
            string strResult;
            Dictionary<int, string> dictWmiErrorCodesRelation = new Dictionary<int, string>
            {
                {0, "Operation succeeded."},
                {1, "WMI result code - Setting is not supported on system."},
                {2, "WMI result code - Operation failed for unknown reason."},
                {3, "WMI result code - Operation timed out."},
                {4, "WMI result code - Operation failed."},
                {5, "WMI result code - A parameter is missing or wrong type."},
                {6, "WMI result code - Setting modification failed due to BIOS permissions."}
            };

            if (!dictWmiErrorCodesRelation.TryGetValue(iStatusCode, out strResult))
            {
                strResult = string.Empty;
            }

            return strResult;
        }

        #endregion
    }
}
