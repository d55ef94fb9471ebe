/*
 * Turns a dictionary of audio policy properties into script-based configuration items, one per
 * property, all bound to the single registered SW_ManagedAudio provider. For each property not on
 * the ignore list, it builds a SIAM get XML. Ordinary properties also get a put XML and PowerShell
 * discovery and remediation scripts from the PS generator, while FeatureType, Unmanage,
 * RestoreDefaults, and every property of an unmanaged plugin get scripts that only echo the value.
 * Put XML is also collected per provider class and combined once every property is processed.
 */
using System;
using System.Collections.Generic;

using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;

using IXVEVO.Server.LANRAVAN.Common;

namespace IXVEVO.Server.LANRAVAN.SDK.Plugins
{
    internal class AudioPlugin : LANRAVANPlugin
    {
        /// <summary>
        /// Only registers provider info; feature type, plugin name and script templates stay unset
        /// here.
        /// </summary>
        public AudioPlugin() : base()
        {
            FillProviderInfo();
        }

        public AudioPlugin(MIKSCCM lanravanSCCM, string sBaselineName = "")
            : base(lanravanSCCM, sBaselineName)
        {
            // Must precede SetPluginName, which derives the name from the feature type.
            featureType = FeatureType.AUDIO_POLICY;
            SetPluginName(featureType, sBaselineName);
            sPluginDescription = "LANRAVAN Audio Policy";
            sProgressMessageSubString = "Audio Policy";
            // The resource path is built from the base class's namespace, so templates resolve
            // under LANRAVANPlugin's namespace, not this class's.
            sTemplateResourceNameDiscoveryScript = string.Format("{0}.Scripts.Templates.Audio-Discovery.ps1", typeof(LANRAVANPlugin).Namespace);
            sTemplateResourceNameRemediationScript = string.Format("{0}.Scripts.Templates.Audio-Remediation.ps1", typeof(LANRAVANPlugin).Namespace);
            FillProviderInfo();
            sPasswordAttributeName = "withPassword";
            addOnPluginPropertiesStoreList.Add("FeatureType", 1);
        }

        public override void FillProviderInfo()
        {
            try
            {
                // Dictionary.Add throws on a duplicate key, so a repeated registration is logged
                // by the catch instead of propagating.
                providerInfoDictionary.Add("SW_ManagedAudio", new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "SW_ManagedAudio", "put"));
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
            }
        }

        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
        {
            // The generator is created lazily on first use and reused by later calls on this
            // instance; a positive return from initialization means failure.
            if (null == psGenerator)
            {
                psGenerator = new PSGenerator(this);
                int uiRet = psGenerator.InitializePSGenerator();
                if (uiRet > 0)
                {
                    LANRAVANPlugin.log.Error("Unable to Initialize PS Generator");
                    return ReturnType.GENERALERROR;
                }
            }

            //If feature type is not specified, assume that it is an Audio policy
            if (!pluginPropertiesDictionary.ContainsKey("FeatureType"))
            {
                // Adds the key to the caller's dictionary before enumeration starts, since adding
                // during the foreach below would throw.
                pluginPropertiesDictionary.Add("FeatureType", LANRAVANPlugin.GetPluginName(featureType));
            }

            // Check if Unmanage should be processed
            bool bIsPluginUnmanaged = IsPluginUnmanaged(pluginPropertiesDictionary);

            // Collects one shared SIAM object per provider class so put XML from every ordinary
            // property can be merged at the end.
            Dictionary<string, LANRAVANSiamXml> providerClassToSiamXmlDictionary = new Dictionary<string, LANRAVANSiamXml>();

            //Iterate over the plugin properties
            foreach (var pluginProperty in pluginPropertiesDictionary)
            {
                string key = pluginProperty.Key;
                dynamic value = pluginProperty.Value;

                //Check if the property should be skipped
                if (pluginPropertiesIgnoreList.ContainsKey(key))
                {
                    continue;
                }

                ProviderInfo providerInfoObj = null;
                //Iterate over the SIAM providers
                foreach (var providerInfo in providerInfoDictionary)
                {
                    providerInfoObj = providerInfo.Value;
                    if (!providerClassToSiamXmlDictionary.ContainsKey(providerInfoObj.sProviderClassName))
                    {
                        providerClassToSiamXmlDictionary.Add(providerInfoObj.sProviderClassName, new LANRAVANSiamXml());
                    }
                    break;
                }

                //If the provider information is not found, then raise error
                if (null == providerInfoObj)
                {
                    LANRAVANPlugin.log.Error("Unable to retrieve the provider information");
                    return ReturnType.GENERALERROR;
                }

                //Get the corresponding LANRAVANSiamXml object
                LANRAVANSiamXml siamXmlObj = null;
                providerClassToSiamXmlDictionary.TryGetValue(providerInfoObj.sProviderClassName, out siamXmlObj);

                //Variable declaration
                string sSiamGetXml = null;
                string sSiamPutXml = null;
                string sDiscoveryScript = null;
                string sRemediationScript = null;

                //Create SIAM XML
                LANRAVANSiamXml siamGetXmlObj = new LANRAVANSiamXml();
                siamGetXmlObj.CreateSiamGetXml(key);
                sSiamGetXml = FormatXMLString(siamGetXmlObj.GetXMLString());

                //Depending on the property, generate corresponding scripts
                if (key.Equals("FeatureType") || key.Equals("Unmanage") || bIsPluginUnmanaged)
                {
                    // The discovery output equals the value, so the IsEquals rule below is always
                    // met; for example FeatureType "X" prints X and the rule expects X.
                    // Remediation just reports 0 and exits successfully.
                    sDiscoveryScript = string.Format("Write-Host \"{0}\"", value);
                    sRemediationScript = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                }
                else if (key.Equals("RestoreDefaults"))
                {
                    sDiscoveryScript = string.Format("Write-Host \"{0}\"", value);
                    sRemediationScript = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                }
                else
                {
                    // One put XML is standalone for this property's scripts, while the second call
                    // appends the same put to the shared per-class object.
                    LANRAVANSiamXml siamPutXmlObj = new LANRAVANSiamXml();
                    siamPutXmlObj.CreateSiamPutXml(key, value);
                    siamXmlObj.CreateSiamPutXml(key, value);
                    sSiamPutXml = FormatXMLString(siamPutXmlObj.GetXMLString());

                    sDiscoveryScript = psGenerator.GeneratePSDiscoveryContent(featureType, sPluginName, providerInfoObj, key, value, sSiamGetXml);
                    sRemediationScript = psGenerator.GeneratePSRemediationContent(featureType, sPluginName, providerInfoObj, sSiamGetXml, sSiamPutXml, key, value);
                }

                // A null script aborts the whole call; properties added to ciPropertiesDictionary
                // in earlier iterations are left in place.
                if (null == sDiscoveryScript || null == sRemediationScript)
                {
                    return ReturnType.GENERALERROR;
                }

                ScriptCISetting ciSetting = new ScriptCISetting(key, CISettingType.SCRIPT, DataType.String, sDiscoveryScript, sRemediationScript);
                // Compliance compares the discovery script's string output with the property value
                // for equality.
                CIComplianceRule ciRule = new CIComplianceRule(key, Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators.ExpressionOperator.IsEquals, value);
                CIProperty<ScriptCISetting> ciProperty = new CIProperty<ScriptCISetting>(ciSetting, ciRule);
                ciPropertiesDictionary.Add(key, ciProperty);
            }

            //Generate complete SIAM XML
            GenerateCompleteXMLString(providerClassToSiamXmlDictionary);
            // Runs after the combined XML is built from the shared per-class objects filled in the
            // loop.
            AddUnmanageProperties(pluginPropertiesDictionary, this);

            return ReturnType.SUCCESS;
        }
    }
}
