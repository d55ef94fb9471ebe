using IXVEVO.Server.LANRAVAN.Common;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    class LANRAVANPluginUnmanage : LANRAVANPlugin
    {
        LANRAVANPlugin lanravanPlugin;

        // Constructor to create unmanage plugin
        public LANRAVANPluginUnmanage(MIKSCCM lanravanSCCM, FeatureType featureType, string sBaselineName) : base(lanravanSCCM, sBaselineName)
        {
            this.featureType = featureType;

            //Below members are required for base class members like AttachDetectionMethod() and others.
            sPluginName = sBaselineName;
            sTemplateResourceNameDiscoveryScript = string.Format("{0}.Scripts.Templates.PluginMgmt-Discovery.ps1", typeof(LANRAVANPlugin).Namespace);
            sTemplateResourceNameRemediationScript = string.Format("{0}.Scripts.Templates.PluginMgmt-Remediation.ps1", typeof(LANRAVANPlugin).Namespace);

            FillProviderInfo();

            propertyProviderMapperDictionary = new Dictionary<string, ProviderInfo>();
            sPasswordAttributeName = "withPassword";
        }

        public override void FillProviderInfo()
        {
            LANRAVANPlugin plugin = LANRAVANPluginFactory.GetPlugin(m_MIKSCCM, featureType, "");

            if (plugin != null)
            {
                providerInfoDictionary = plugin.GetProviderInfo();
            }
        }

        //Add required properties only for Manage-HPBIOS plugin. We dont have to bother about Manage-HPSecureBIOS/Manage-SureStart/Manage-HPTPM*
        // as IRM Dictionary LANRAVAN_PluginPropertiesStore contains these properties if customer added through UI
        // and it will be retrieved from pluginPropertiesDictionary
        public void AddUnmanagePropertiesInPluginDictionary(ref Dictionary<string, object> pluginPropertiesDictionary)
        {
            bool isUnmanaged = IsPluginUnmanaged(pluginPropertiesDictionary);

            foreach (var keyValuePair in providerInfoDictionary)
            {
                string providerAlias = keyValuePair.Key;
                ProviderInfo providerInfo = keyValuePair.Value;

                string key = string.Format("__Manage-{0}", providerAlias);

                //This is Settings name and value mapper. It is used at the retriving settings time
                propertyProviderMapperDictionary.Add(key, providerInfo);

                //now "__Manage-HPBIOS" with value "True" is added as "Settings", providerAlias="HPBIOS", providerInfo then fetched from providerInfoDictionary using this key in InitializeCISettingsDictionary()
                string isUnmanagedStr = isUnmanaged ? "False" : "True";
                if (pluginPropertiesDictionary.ContainsKey(key))
                {
                    pluginPropertiesDictionary[key] = isUnmanagedStr;
                }
                else
                {
                    pluginPropertiesDictionary.Add(key, isUnmanagedStr);
                }

                //This is requried for adding item to "Settings". So add this key in pluginPropertiesStoreList as Key.
                // propertyProviderMapperDictionary can be used instead of pluginPropertiesStoreList.
                addOnPluginPropertiesStoreList.Add(key, 1);
            }

            // Remove "Unmanage" key if found
            try
            {
                pluginPropertiesDictionary.Remove("Unmanage");
            }
            catch (Exception)
            {
            }
        }

        // Only for Manage-HPBIOS
        public void RemoveUnmanagePropertiesInPluginDictionary(ref Dictionary<string, object> pluginPropertiesDictionary)
        {
            IsPluginUnmanaged(pluginPropertiesDictionary);

            foreach (var keyValuePair in providerInfoDictionary)
            {
                string providerAlias = keyValuePair.Key;
                ProviderInfo providerInfo = keyValuePair.Value;

                //Construct key for current provider alias 
                string key = string.Format("__Manage-{0}", providerAlias);


                if (pluginPropertiesDictionary.ContainsKey(key))
                {
                    pluginPropertiesDictionary.Remove(key);
                }
            }
        }

        /// <summary>
        /// Initialize $Settings DesiredConfigurationManagament object to Desired validate and apply settings on client system
        /// It is assumed below is how pluginPropertiesDictionary and IRM Dictionary LANRAVAN_PluginPropertiesStore will look
        /// Key                   Value                                   / LANRAVAN_PluginPropertiesStore
        /// "__Manage-HPBIOS"      "True"/"False"
        /// </summary>
        /// <param name="pluginPropertiesDictionary">Dictionary (<key,value>) where add unmanage plugin properties</param>
        /// <returns>ReturnType enum</returns>
        public ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary, LANRAVANPlugin lanravanPlugin)
        {
            this.lanravanPlugin = lanravanPlugin;

            //called with default policyGUID and policyVersion
            return InitializeCISettingsDictionary(pluginPropertiesDictionary);
        }

        //This only for Manage-HPBIOS. Note that pluginPropertiesDictionary contains "__Unmanaged" if appears in Script Container file. "__Manage-IXVEVO" properties
        // will be added through AddUnmanagePropertiesInPluginDictionary method
        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
        {
            if (psGenerator == null)
            {
                psGenerator = new PSGenerator(this);
                if (psGenerator.InitializePSGenerator() > 0)
                {
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.FAILURE;
                }
            }

            string enableOrDisable;
            bool isUnmanaged = IsPluginUnmanaged(pluginPropertiesDictionary);

            if (isUnmanaged)
            {
                enableOrDisable = "@exit-managed-mode";
            }
            else
            {
                enableOrDisable = "@enter-managed-mode";
            }

            // adding new unmanage properties in plugin dictionary
            AddUnmanagePropertiesInPluginDictionary(ref pluginPropertiesDictionary);

            // Cleate CI properties
            foreach (var keyValuePair in pluginPropertiesDictionary)
            {
                string key = keyValuePair.Key;
                dynamic value = keyValuePair.Value;

                ProviderInfo providerInfo;

                if (!pluginPropertiesIgnoreList.ContainsKey(key) && propertyProviderMapperDictionary.TryGetValue(key, out providerInfo))
                {

                    // Properties starting with "__" are special properties, Ex: "__Unmanage".
                    if (key.StartsWith("__Manage"))
                    {
                        // By default, SIAM just set 'settings'. If a plugin requires any special handling after set
                        // operation is done, like IPlugin.exec or IPlugin.enterManagedMode, we can provide that
                        // information by setting "Method" field.

                        string settingsPropsStr = "";
                        lanravanPlugin.providerCompleteXMLStringDictionary.TryGetValue(providerInfo.sProviderClassName, out settingsPropsStr);

                        string method = "Manage";
                        providerInfo.sProviderMethodName = "exec";

                        //Form SiamExec XML with 1 Arguments. Method name is required here.
                        //1. Settings
                        LANRAVANSiamXml siamXml = new LANRAVANSiamXml();
                        siamXml.CreateSiamExecXml(enableOrDisable);
                        siamXml.CreateSiamExecXmlMethodParameter("@put", settingsPropsStr);
                        string siamSetXMLString = FormatXMLString(siamXml.GetXMLString());

                        string remedationScript = "Write-Output \"Non-Compliant\""; //Constant value is sent. For DeviceManage it must be taken from MIKSCCM
                        string discoveryScript = psGenerator.GeneratePSRemediationContent(
                                featureType,
                                sPluginName,
                                providerInfo,
                                "",
                                siamSetXMLString,
                                method,
                                value);

                        if (remedationScript != null && discoveryScript != null)
                        {
                            ScriptCISetting setting = new ScriptCISetting(key, CISettingType.SCRIPT, DataType.String, remedationScript, discoveryScript);
                            CIComplianceRule ciComplianceRule = new CIComplianceRule(key, ExpressionOperator.IsEquals, value);
                            CIProperty<ScriptCISetting> ciProperty = new CIProperty<ScriptCISetting>(setting, ciComplianceRule);
                            ciPropertiesDictionary.Add(key, ciProperty);
                        }
                    }

                    // This is for normal properties. For such properties, we are only use the Delta update mechanism. i.e To support Delta update,
                    // we use SIAM to set the properties directly. Then use the CI command to validate the status
                    else
                    {
                        string remedationScript = string.Format("Write-Output \"{0}\"", value);
                        string discoveryScript = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";

                        if (remedationScript != null && discoveryScript != null)
                        {
                            ScriptCISetting setting = new ScriptCISetting(key, CISettingType.SCRIPT, DataType.String, remedationScript, discoveryScript);
                            CIComplianceRule ciComplianceRule = new CIComplianceRule(key, ExpressionOperator.IsEquals, value);
                            CIProperty<ScriptCISetting> ciProperty = new CIProperty<ScriptCISetting>(setting, ciComplianceRule);
                            ciPropertiesDictionary.Add(key, ciProperty);
                        }
                    }
                }
            }

            return ReturnType.SUCCESS;
        }
    }
}
