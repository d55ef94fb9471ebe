/*
 * Modifies the configuration item behind a configuration baseline by chaining helper steps. It
 * copies the caller's settings, reads the item's info from the baseline, looks up the stored
 * policy GUID and version, builds a plugin for the feature and initializes its settings, then
 * hands everything to an MIKCI object to save. Each step returns its own LANRAVANResult at once on
 * failure, so a later step runs only after the earlier ones succeed. On success the baseline's
 * hardware inventory deployment is retriggered and the outcome is logged.
 */
using System;
using System.Collections.Generic;
using System.Management;
using IXVEVO.Server.LANRAVAN.Common;
using IXVEVO.Server.LANRAVAN.Logger;
using Microsoft.ConfigurationManagement.ApplicationManagement;
using Newtonsoft.Json;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    /// <summary>
    /// Class to capture the LANRAVAN core methods
    /// </summary>
    public partial class LANRAVANCore
    {
        #region Private methods
        /// <summary>
        /// Internal method to modify the configuration item linked to a configuration baseline
        /// </summary>
        /// <param name="featureType">Specific Feature for which the policy needs to be modified</param>
        /// <param name="configurationBaseline">Configuration Baseline object passed by the caller</param>
        /// <param name="receivedPluginPropertiesDictionary">Received Plugin Properties Dictionary</param>
        /// <returns>LANRAVANResult enum value indicating the operation's status</returns>
        private LANRAVANResult ModifyPolicyInternalCall(FeatureType featureType, dynamic configurationBaseline, Dictionary<string, object> receivedPluginPropertiesDictionary)
        {
            log.Info(string.Format("Processing the modify plugin request for feature {0}", featureType.ToString()));

            //make a local copy of the received plugin properties dictionary which is received from the function calling this internal method.
            Dictionary<string, object> pluginPropertiesDictionary = Utils.CloneDictionary(receivedPluginPropertiesDictionary);

            // ciInfo is filled from the baseline here and used again only when it is passed to
            // lanravanCI.ModifyPolicy; any result other than SUCCESS goes back to the caller unchanged.
            ConfigurationItemInfo ciInfo;
            //Get ConfigurationItem Information from the Configuration Baseline
            LANRAVANResult lanravanResult = GetConfigurationItemInfoFromBaseline(featureType, configurationBaseline, out ciInfo);
            if (lanravanResult != LANRAVANResult.SUCCESS)
            {
                return lanravanResult;
            }

            // Empty strings mean no stored identity; each one stays empty unless the retrieved
            // properties hold the matching key.
            string ciPolicyGUID = "";
            string ciPolicyVersion = "";

            Dictionary<string, dynamic> retrievedPluginPropertiesDictionary;
            // The retrieved dictionary is read only for its PolicyGUID and PolicyVersion entries;
            // the settings that are applied come from the local copy.
            lanravanResult = RetrievePluginProperties(featureType, configurationBaseline, out retrievedPluginPropertiesDictionary, false);
            if (lanravanResult != LANRAVANResult.SUCCESS)
            {
                return lanravanResult;
            }

            if (retrievedPluginPropertiesDictionary.ContainsKey("PolicyGUID"))
            {
                // The dictionary values are dynamic, so this assignment to string is bound at run
                // time, outside the try block below.
                ciPolicyGUID = retrievedPluginPropertiesDictionary["PolicyGUID"];
            }
            if (retrievedPluginPropertiesDictionary.ContainsKey("PolicyVersion"))
            {
                ciPolicyVersion = retrievedPluginPropertiesDictionary["PolicyVersion"];
            }

            // Package identification
            string ciName = null;
            string ciDescription = null;

            //Get the plugin instance
            LANRAVANPlugin lanravanPlugin = LANRAVANPluginFactory.GetPlugin(lanravanSCCM, featureType, (dynamic)configurationBaseline.Name);
            if (lanravanPlugin == null)
            {
                log.Error(string.Format("Unable to instantiate plugin class for feature type \"{0}\"", featureType.ToString()));
                return LANRAVANResult.INVALID_FEATURE_TYPE;
            }
            else
            {
                //Initialize the CISettingsDictionary
                if (ciPolicyGUID != "" && ciPolicyVersion != "")
                {
                    // The stored GUID and version are passed only when both were found. If either
                    // is missing, both become empty strings in the else branch; for example, a
                    // stored GUID with no version still initializes with "" and "".
                    if (lanravanPlugin.InitializeCISettingsDictionary(pluginPropertiesDictionary, ciPolicyGUID, ciPolicyVersion) == ReturnType.FAIL)
                    {
                        log.Error("Unable to initialize CISettingsDictionary");
                        return LANRAVANResult.FAILED_TO_CREATE_POLICY;
                    }
                }
                else
                {
                    if (lanravanPlugin.InitializeCISettingsDictionary(pluginPropertiesDictionary, "", "") == ReturnType.FAIL)
                    {
                        log.Error("Unable to initialize CISettingsDictionary");
                        return LANRAVANResult.FAILED_TO_CREATE_POLICY;
                    }
                }

                // The plugin's name and description are used only in the log messages below.
                ciName = lanravanPlugin.sPluginName;
                ciDescription = lanravanPlugin.sPluginDescription;

                try
                {
                    //Create MIKCI Object
                    MIKCI lanravanCI = new MIKCI(lanravanSCCM);
                    if (lanravanCI == null)
                    {
                        log.Error("Unable to create MIKCI Object");
                        return LANRAVANResult.FAILED;
                    }
                    
                    // The local copy of the settings is passed, not
                    // receivedPluginPropertiesDictionary, together with the ciInfo and plugin
                    // prepared above.
                    lanravanResult = lanravanCI.ModifyPolicy(configurationBaseline, ciInfo, pluginPropertiesDictionary, lanravanPlugin);
                    if (lanravanResult != LANRAVANResult.SUCCESS)
                    {
                        log.Error(string.Format("Failed to modify the Configuration Item \"{0}\" which is linked to Configuration Baseline \"{1}\"", ciName, configurationBaseline.Name));
                        return lanravanResult;
                    }
                    else
                    {
                        // Retriggering runs only after a successful modify. If it throws, the
                        // catch below returns FAILED_TO_MODIFY_POLICY even though the item was
                        // already modified.
                        RetriggerHardwareInventoryDeployment(configurationBaseline);
                        log.Info(string.Format("Successfully modified the Configuration Item \"{0}\" which is linked to Configuration Baseline \"{1}\"", ciName, configurationBaseline.Name));
                    }
                }
                catch (Exception e)
                {
                    // Only exceptions thrown inside the try block reach this handler; failures
                    // during plugin lookup or initialization above are not caught here.
                    log.Error(string.Format("Failed to modify the Configuration Item \"{0}\" which is linked to Configuration Baseline \"{1}\"", ciName, configurationBaseline.Name), e);
                    return LANRAVANResult.FAILED_TO_MODIFY_POLICY;
                }
                // Reached only when ModifyPolicy returned SUCCESS and the retrigger did not throw.
                return LANRAVANResult.SUCCESS;
            }
        }
        #endregion Private methods
    }
}
