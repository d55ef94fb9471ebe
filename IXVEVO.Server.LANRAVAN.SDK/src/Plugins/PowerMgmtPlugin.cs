/*
 * Builds compliance data for the power management policy feature: each property name and value
 * becomes a pair of PowerShell discovery and remediation scripts. The constructors set the feature
 * type, the names of the script template resources, and one provider class in the
 * root\IXVEVO\InstrumentedServices\v1 namespace. InitializeCISettingsDictionary creates a
 * PSGenerator on first use to write the scripts. It also gathers put XML for each provider class,
 * then passes the results to base-class helpers in a fixed order.
 */
using System.Collections.Generic;
using IXVEVO.Server.LANRAVAN.Common;

namespace IXVEVO.Server.LANRAVAN.SDK.Plugins
{
	internal class PowerMgmtPlugin : LANRAVANPlugin
	{
		/// <summary>
		/// Only the provider entry is filled here; feature type, plugin name and script resource
		/// names stay unset.
		/// </summary>
		public PowerMgmtPlugin()
		{
			FillProviderInfo();
		}

		public PowerMgmtPlugin(MIKSCCM lanravanSCCM, string sBaselineName = "") : base(lanravanSCCM, sBaselineName)
		{
			featureType = FeatureType.POWER_MGMT_POLICY;
			SetPluginName(featureType, sBaselineName);
			sPluginDescription = "LANRAVAN Power Management Policy";
			sProgressMessageSubString = "Power Management Policy";
			sTemplateResourceNameDiscoveryScript = string.Format("{0}.Scripts.Templates.PowerMgmt-Discovery.ps1", typeof(LANRAVANPlugin).Namespace);
			sTemplateResourceNameRemediationScript = string.Format("{0}.Scripts.Templates.PowerMgmt-Remediation.ps1", typeof(LANRAVANPlugin).Namespace);
			FillProviderInfo();
			// PeakPowerSetter is the key that the scripts generated for PeakPower are stored under
			// below.
			addOnPluginPropertiesStoreList.Add("FeatureType", 1);
			addOnPluginPropertiesStoreList.Add("PeakPowerSetter", 1);
		}

		public override void FillProviderInfo()
		{
			// Adding a key that is already present makes Add throw; the error is logged rather
			// than propagated, and the existing entry is kept.
			try
			{
				providerInfoDictionary.Add("SW_PeakShift", new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "SW_PeakShift", "put"));
			}
			catch (System.Exception ex)
			{
                LANRAVANPlugin.log.Error("Exception occurred", ex);
			}
		}

		public override ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
		{
			// The generator is created once and reused. A positive status aborts with
			// UNEXPECTED_VALUE but leaves psGenerator set, so a later call skips initialization.
			if (psGenerator == null)
			{
				psGenerator = new PSGenerator(this);
				int num = psGenerator.InitializePSGenerator();
				if (num > 0)
				{
					LANRAVANPlugin.log.Error("Unable to Initialize PS Generator");
					return ReturnType.UNEXPECTED_VALUE;
				}
			}
			// This changes the caller's dictionary, and the added key is then handled by the loop
			// like any other.
			if (!pluginPropertiesDictionary.ContainsKey("FeatureType"))
			{
				pluginPropertiesDictionary.Add("FeatureType", LANRAVANPlugin.GetPluginName(featureType));
			}
			bool uninstall = IsPluginUnmanaged(pluginPropertiesDictionary);
			Dictionary<string, LANRAVANSiamXml> providerClassToSiamXmlDictionary = new Dictionary<string, LANRAVANSiamXml>();
			Dictionary<string, PluginComplianceData> ciSettingsDictionary = new Dictionary<string, PluginComplianceData>();
			foreach (KeyValuePair<string, object> keyValuePair in pluginPropertiesDictionary)
			{
				string key = keyValuePair.Key;
				dynamic value = keyValuePair.Value;
				if (pluginPropertiesIgnoreList.ContainsKey(key))
				{
					continue;
				}
				ProviderInfo providerInfo = null;
				// Only the first entry in enumeration order is used, so every key maps to the
				// single SW_PeakShift class; an empty provider dictionary leaves providerInfo null
				// and ends the call with an error.
				using (Dictionary<string, ProviderInfo>.Enumerator providerInfoEnumerator = providerInfoDictionary.GetEnumerator())
				{
					if (providerInfoEnumerator.MoveNext())
					{
						KeyValuePair<string, ProviderInfo> providerInfoEntry = providerInfoEnumerator.Current;
						providerInfo = providerInfoEntry.Value;
						if (!providerClassToSiamXmlDictionary.ContainsKey(providerInfo.sProviderClassName))
						{
							providerClassToSiamXmlDictionary.Add(providerInfo.sProviderClassName, new LANRAVANSiamXml());
						}
					}
				}
				if (providerInfo == null)
				{
                    LANRAVANPlugin.log.Error("Unable to retrieve the provider information");
					return ReturnType.UNEXPECTED_VALUE;
				}
				// siamXmlObj collects puts across all keys that share a provider class, and it
				// feeds GenerateCompleteXMLString at the end.
				providerClassToSiamXmlDictionary.TryGetValue(providerInfo.sProviderClassName, out LANRAVANSiamXml siamXmlObj);
				LANRAVANSiamXml siamGetXmlObj = new LANRAVANSiamXml();
				siamGetXmlObj.CreateSiamGetXml(key);
				string validationXml = FormatXMLString(siamGetXmlObj.GetXMLString());
				// When the plugin is unmanaged, every key takes this branch. Discovery only echoes
				// the raw value and remediation exits 0, so no put XML or generated script is
				// produced.
				if (key.Equals("FeatureType") || key.Equals("Unmanage") | uninstall)
				{
					string complianceDataModel = string.Format("Write-Host \"{0}\"", value);
					string remediationDataModel = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
					ciSettingsDictionary.Add(key, new PluginComplianceData(key, value, complianceDataModel, remediationDataModel));
					continue;
				}
				// The value must be a string here, because the cast throws for other types. Quotes
				// get a PowerShell backtick, so 5"x becomes 5`"x.
				string escapedValue = ((string)value).Replace("\"", "`\"");
				// PeakPower gets a plain echo entry under its own key. It then falls through, and
				// its generated scripts are stored under PeakPowerSetter.
				if (key.Equals("PeakPower"))
				{
					string complianceDataModel = string.Format("Write-Host \"{0}\"", escapedValue);
					string remediationDataModel = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
					ciSettingsDictionary.Add(key, new PluginComplianceData(key, value, complianceDataModel, remediationDataModel));
				}
				LANRAVANSiamXml siamPutXmlObj = new LANRAVANSiamXml();
				siamPutXmlObj.CreateSiamPutXml(key, value);
				// The same put goes into a standalone object for this key's remediation script and
				// into the shared per-class object.
				siamXmlObj.CreateSiamPutXml(key, value);
				string sSiamPutXml = FormatXMLString(siamPutXmlObj.GetXMLString());
				sSiamPutXml = sSiamPutXml.Replace('\'', '"');
				string complianceDataModel2 = psGenerator.GeneratePSDiscoveryContent(featureType, sPluginName, providerInfo, key, escapedValue, validationXml);
				string remediationDataModel2 = psGenerator.GeneratePSRemediationContent(featureType, sPluginName, providerInfo, validationXml, sSiamPutXml, key, escapedValue);
				if (key.Equals("PeakPower"))
				{
					ciSettingsDictionary.Add("PeakPowerSetter", new PluginComplianceData("PeakPowerSetter", "PeakPowerSetterValue", complianceDataModel2, remediationDataModel2));
				}
				else
				{
					ciSettingsDictionary.Add(key, new PluginComplianceData(key, value, complianceDataModel2, remediationDataModel2));
				}
			}
			// The combined XML is built before the unmanage properties are added and the CI
			// dictionary is returned.
			GenerateCompleteXMLString(providerClassToSiamXmlDictionary);
			AddUnmanageProperties(pluginPropertiesDictionary, this);
			return AddDataToCIPropertiesDictionary(ciSettingsDictionary);
		}
	}
}
