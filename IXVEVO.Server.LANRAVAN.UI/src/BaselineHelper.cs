/*
 * Remembers the user's current configuration baseline under a per-user registry key and shows a
 * selection dialog when none is stored, so SelectBaseline is the entry point and
 * GetRememberedBaseline feeds it. The other static helpers take the chosen
 * BaselineConfigurationItem and query it: whether a feature's configuration item exists in it,
 * which password its security tool plugin properties hold, and whether it is assigned to a named
 * collection. Every lookup goes through the LANRAVANCore passed in, and the class holds no state beyond
 * the three registry path and value-name strings.
 */
using IXVEVO.Server.LANRAVAN.SDK;
using IXVEVO.Server.LANRAVAN.SDKCore;
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Win32;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using IXVEVO.Server.LANRAVAN.Common;
using Microsoft.ConfigurationManagement.ManagementProvider;
using IXVEVO.Server.LANRAVAN.Logger;

namespace  IXVEVO.Server.LANRAVAN.UI
{
    public class BaselineHelper
    {
        /// <summary>
        /// Key under HKEY_CURRENT_USER, so each Windows user has their own remembered baseline; the
        /// two fields below name the values read from it.
        /// </summary>
        public static string BaselineRegistryPath = @"SOFTWARE\IXVEVO\MIKUI\CurentBaseline";
        public static string BaselineName = "BaselineName";
        public static string BaselineUniqueName = "BaselineUniqueName";

        /// <summary>
        /// Rebuilds baseline properties from the stored name and unique ID and asks LANRAVANCore for the
        /// matching baseline. Returns null when either value is missing or empty, which
        /// SelectBaseline treats as nothing remembered.
        /// </summary>
        public static BaselineConfigurationItem GetRememberedBaseline(LANRAVANCore lanravanCore)
        {
            LogService.GetInstance().Info(string.Format("{0}", MethodBase.GetCurrentMethod().Name));
            string storedBaselineName = WinRegistry.Read(RegistryHive.CurrentUser, BaselineRegistryPath, BaselineName);
            string storedBaselineUniqueName = WinRegistry.Read(RegistryHive.CurrentUser, BaselineRegistryPath, BaselineUniqueName);


            if (storedBaselineName != null && storedBaselineUniqueName != null && storedBaselineName != "" && storedBaselineUniqueName != "")
            {
                ConfigurationBaselineProperties baselineProperties = new ConfigurationBaselineProperties()
                {
                    Name = storedBaselineName,
                    UniqueID = storedBaselineUniqueName
                };

                return lanravanCore.GetConfigurationBaseline(baselineProperties);
            }
            else
                return null;

        }

        /// <summary>
        /// Copies every entry into a new dictionary that uses the default string comparer. The
        /// values are the same object references, so a change to a mutable value shows through both
        /// dictionaries.
        /// </summary>
        public Dictionary<string, Object> ConvertDict(Dictionary<string, Object> inputDict)
        {
            LogService.GetInstance().Info(string.Format("{0}", MethodBase.GetCurrentMethod().Name));
            Dictionary<string, Object> outputDict = new Dictionary<string, Object>();
            foreach (KeyValuePair<string, Object> kp in inputDict)
            {
                outputDict.Add(kp.Key, kp.Value);
            }
            return outputDict;
        }

        /// <summary>
        /// To check whether policies are present or not
        /// </summary>
        /// <param name="feature">Feature Enum</param>
        /// <param name="item">Selected baseline item</param>
        /// <param name="lanravanCore">lanravanCore object</param>
        /// <returns>returns true if policy is present else false.</returns>
        public static bool IsPolicyPresent(FeatureType feature, BaselineConfigurationItem item, LANRAVANCore lanravanCore)
        {
            if (lanravanCore.GetSpecificConfigurationItemFromBaseline(feature, item) != null)
                return true;
            return false;
        }

        /// <summary>
        /// Reads the security tool plugin properties of the baseline and picks one BCUData entry.
        /// When IsSetPassword is present, the exact, case-sensitive value "True" selects the
        /// _SetupPassword pair and anything else selects the CurrentPassword pair. Without
        /// IsSetPassword, CurrentPassword is used if it is present. The HardDriveUtility feature
        /// reads the PlainText variant of the chosen pair. Returns null when retrieval fails or
        /// neither key exists, and an empty string when anything throws, such as a missing key in
        /// the chosen pair or a failed cast.
        /// </summary>
        public static String GetBaselinePassword(BaselineConfigurationItem configurationBaseline, FeatureType featureType, LANRAVANCore objLANRAVANCore)
        {
            LogService.GetInstance().Info(string.Format("{0}", MethodBase.GetCurrentMethod().Name));
            string password = null;

            try
            {
                ConfigurationBaselineProperties objConfigurationBaselineProperties = new ConfigurationBaselineProperties();
                objConfigurationBaselineProperties.Name = configurationBaseline.Name;
                objConfigurationBaselineProperties.UniqueID = configurationBaseline.UniqueID;

                Dictionary<string, object> bcuData;
                // bcuData is only read after a Success result.
                if (objLANRAVANCore.RetrievePluginProperties(FeatureType.SecurityToolPluginFactory, objConfigurationBaselineProperties, out bcuData, true) == LANRAVANResult.SUCCESS)
                {
                    LogService.GetInstance().Info(string.Format("{0}: Successfully retrieved baseline password.", MethodBase.GetCurrentMethod().Name));

                    if (bcuData.ContainsKey("IsSetPassword"))
                    {
                        BCUData data;
                        if (((string)((BCUData)bcuData["IsSetPassword"]).propertyValue).Equals("True"))
                            data = featureType == FeatureType.HardDriveUtility ? (BCUData)bcuData["_SetupPasswordPlainText"] : (BCUData)bcuData["_SetupPassword"];
                        else
                            data = featureType == FeatureType.HardDriveUtility ? (BCUData)bcuData["CurrentPasswordPlainText"] : (BCUData)bcuData["CurrentPassword"];
                        password = data.propertyValue;
                    }
                    else if (bcuData.ContainsKey("CurrentPassword"))
                    {
                        BCUData data = featureType == FeatureType.HardDriveUtility ? (BCUData)bcuData["CurrentPasswordPlainText"] : (BCUData)bcuData["CurrentPassword"];
                        password = data.propertyValue;
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Info(string.Format("{0}: Exception encountered {1} ", MethodBase.GetCurrentMethod().Name, ex));
                password = "";
            }
            return password;
        }

        /// <summary>
        /// A remembered baseline is returned without showing any UI. Otherwise the modal dialog is
        /// shown for this feature, and its SelectdBaseline property is returned as it stands.
        /// </summary>
        public static BaselineConfigurationItem SelectBaseline(ConnectionManagerBase connectionManager, LANRAVANCore lanravanCore, FeatureType featureType, bool policyPresent)
        {
            BaselineConfigurationItem baselineConfigurationItem = GetRememberedBaseline(lanravanCore);

            if (baselineConfigurationItem == null)
            {
                SelectBaselineDialog selectBaselineDialog = new SelectBaselineDialog(connectionManager, featureType, policyPresent);
                selectBaselineDialog.ShowDialog();
                baselineConfigurationItem = selectBaselineDialog.SelectdBaseline;
            }
            return baselineConfigurationItem;
        }

        /// <summary>
        /// Matches collection names with ordinal, case-sensitive string equality. A baseline with
        /// no assignments returns false.
        /// </summary>
        public static bool IsBaselineDeployed(BaselineConfigurationItem baseline, string collectionName)
        {
            foreach (BaselineAssignment assignment in baseline.Assignments)
            {
                if (assignment.CollectionName == collectionName)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
