/*
 * Turns a set of PhoneWise policy properties into script-based configuration settings. For each
 * property that isn't ignored, it builds SIAM get and put XML, generates a PowerShell discovery
 * script and a remediation script, and stores them in ciPropertiesDictionary with a rule that the
 * discovered value must equal the property value. The constructor taking an MIKSCCM sets the
 * feature type, plugin name and embedded script template names, and registers the single WMI
 * provider entry that InitializeCISettingsDictionary depends on. Without that provider entry,
 * every non-ignored property makes initialization fail.
 */
using System.Collections.Generic;
using System.Reflection;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;

using IXVEVO.Server.LANRAVAN.Common;

namespace IXVEVO.Server.LANRAVAN.SDK.Plugins
{
    class PhoneWisePlugin : LANRAVANPlugin
    {
        /// <summary>
        /// This constructor only registers the provider entry; feature type, description and script
        /// template names are not set here.
        /// </summary>
        public PhoneWisePlugin() : base()
        {
            FillProviderInfo();
        }

        public PhoneWisePlugin(MIKSCCM lanravanSCCM, string sBaselineName = "")
            : base(lanravanSCCM, sBaselineName)
        {
            featureType = FeatureType.PHONE_WISE_POLICY;
            SetPluginName(featureType, sBaselineName);

            sPluginDescription = "LANRAVAN PhoneWise Policy";
            sProgressMessageSubString = "PhoneWise Policy";
            // Both resource names are built from LANRAVANPlugin's namespace rather than this
            // class's, so the embedded templates are looked up under the base plugin's
            // Scripts.Templates folder.
            sTemplateResourceNameDiscoveryScript = string.Format("{0}.Scripts.Templates.PhoneWise-Discovery.ps1", typeof(LANRAVANPlugin).Namespace);
            sTemplateResourceNameRemediationScript = string.Format("{0}.Scripts.Templates.PhoneWise-Remediation.ps1", typeof(LANRAVANPlugin).Namespace);

            FillProviderInfo();

            addOnPluginPropertiesStoreList.Add("FeatureType", 1);
        }

        public override void FillProviderInfo()
        {
            try
            {
                // Dictionary.Add throws on a duplicate key, so a second call on the same instance
                // is caught and logged, and the existing entry is kept.
                providerInfoDictionary.Add("SW_ManagedPhoneWise", new ProviderInfo(@"root\IXVEVO\InstrumentedServices\v1", "SW_ManagedPhoneWise", "put"));
            }
            catch(System.Exception e)
            {
				log.Error("Exception caught while filling Provider Info.", e, MethodBase.GetCurrentMethod().Name, MethodUtils.GetFileName(), MethodUtils.GetLineNumber());

			}
        }

        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
        {
            try
            {
                // The generator is created once per plugin instance and reused on later calls; a
                // nonzero result from InitializePSGenerator counts as failure.
                if (psGenerator == null)
                {
                    psGenerator = new PSGenerator(this);
                    if (psGenerator.InitializePSGenerator() > 0)
                    {
						log.Error("Unable to Initialize PS Generator", MethodBase.GetCurrentMethod().Name, MethodUtils.GetFileName(), MethodUtils.GetLineNumber());

						return ReturnType.ERROR_OCCURED;
                    }
                }

                // This writes into the caller's dictionary before the loop, because adding to it
                // during the foreach would throw. It also makes FeatureType go through the loop
                // and become a setting of its own.
                if (!pluginPropertiesDictionary.ContainsKey("FeatureType"))
                {
                    pluginPropertiesDictionary.Add("FeatureType", GetPluginName(featureType));
                }

                // When the plugin is unmanaged, every property takes the simple echo branch below
                // instead of the generated scripts.
                bool uninstall = IsPluginUnmanaged(pluginPropertiesDictionary);

                Dictionary<string, LANRAVANSiamXml> providerClassToSiamXmlDictionary = new Dictionary<string, LANRAVANSiamXml>();

                foreach (KeyValuePair<string, object> pluginProperty in pluginPropertiesDictionary)
                {
                    string propertyName = pluginProperty.Key;
                    dynamic propertyValue = pluginProperty.Value;

                    if (pluginPropertiesIgnoreList.ContainsKey(propertyName))
                    {
                        continue;
                    }

                    ProviderInfo providerInfo = null;

                    // Only the first registered provider is used before the break. providerInfo
                    // stays null only when providerInfoDictionary is empty.
                    foreach (var item in providerInfoDictionary)
                    {
                        providerInfo = item.Value;

                        if (!providerClassToSiamXmlDictionary.ContainsKey(providerInfo.sProviderClassName))
                        {
                            providerClassToSiamXmlDictionary.Add(providerInfo.sProviderClassName, new LANRAVANSiamXml());
                        }

                        break;
                    }

                    if (providerInfo == null)
                    {
						log.Error("Unable to retrieve the provider information", MethodBase.GetCurrentMethod().Name, MethodUtils.GetFileName(), MethodUtils.GetLineNumber());

						return ReturnType.ERROR_OCCURED;
                    }

                    LANRAVANSiamXml lanravan;
                    // This per-provider object collects the put XML of every managed property. The
                    // separate put object below holds only the current property's XML for its
                    // remediation script.
                    providerClassToSiamXmlDictionary.TryGetValue(providerInfo.sProviderClassName, out lanravan);

                    LANRAVANSiamXml LANRAVANSiamGetXml = new LANRAVANSiamXml();
                    LANRAVANSiamGetXml.CreateSiamGetXml(propertyName);
                    string sSiamGetXml = FormatXMLString(LANRAVANSiamGetXml.GetXMLString());

                    string scriptContent, remediationContent;
                    if (propertyName.Equals("FeatureType") || propertyName.Equals("Unmanage") || uninstall)
                    {
                        // Single quotes are doubled for a PowerShell single-quoted string, so a
                        // value of it's is written as 'it''s'. The echoed value is the property
                        // value itself, and the remediation writes 0 and exits with code 0.
                        scriptContent = string.Format("Write-Host '{0}'", System.Convert.ToString((object)propertyValue).Replace("'", "''"));
                        remediationContent = "Write-Output \"0\"" + System.Environment.NewLine + "[System.Environment]::Exit(0)";
                    }
                    else
                    {
                        LANRAVANSiamXml LANRAVANSiamPutXml = new LANRAVANSiamXml();
                        LANRAVANSiamPutXml.CreateSiamPutXml(propertyName, propertyValue);

                        lanravan.CreateSiamPutXml(propertyName, propertyValue);
                        string sSiamPutXml = FormatXMLString(LANRAVANSiamPutXml.GetXMLString());

                        scriptContent = psGenerator.GeneratePSDiscoveryContent(featureType, sPluginName, providerInfo, propertyName, propertyValue, sSiamGetXml);
                        remediationContent = psGenerator.GeneratePSRemediationContent(featureType, sPluginName, providerInfo, sSiamGetXml, sSiamPutXml, propertyName, propertyValue);
                    }

                    // A null script stops the method at once. Settings already added for earlier
                    // properties stay in ciPropertiesDictionary.
                    if (scriptContent == null || remediationContent == null)
                    {
                        return ReturnType.ERROR_OCCURED;
                    }

                    ScriptCISetting ciScript = new ScriptCISetting(propertyName, CISettingType.SCRIPT, DataType.String, scriptContent, remediationContent);

                    CIComplianceRule complianceRule = new CIComplianceRule(propertyName, ExpressionOperator.IsEquals, propertyValue);
                    CIProperty<ScriptCISetting> ciProperty = new CIProperty<ScriptCISetting>(ciScript, complianceRule);

                    // A property name that is already present, for example from a second call on
                    // the same instance, throws here and is reported through the catch below.
                    ciPropertiesDictionary.Add(propertyName, ciProperty);
                }

                // This runs only after every property is processed, so the combined XML holds all
                // of the accumulated put entries.
                GenerateCompleteXMLString(providerClassToSiamXmlDictionary);

                AddUnmanageProperties(pluginPropertiesDictionary, this);
            }
            catch (System.Exception e)
            {
				// Any exception from the steps above, including duplicate dictionary keys, is
				// logged and turned into ERROR_OCCURED rather than rethrown.
				log.Error("Exception caught while initializing CI Setting dictionary", e, MethodBase.GetCurrentMethod().Name, MethodUtils.GetFileName(), MethodUtils.GetLineNumber());

				return ReturnType.ERROR_OCCURED;
            }

            return ReturnType.SUCCESS;
        }
    }
}
