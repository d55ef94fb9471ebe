using System.Collections.Generic;
using IXVEVO.Server.LANRAVAN.Common;

namespace IXVEVO.Server.LANRAVAN.SDK.Plugins
{
	internal class PowerMgmtPlugin : LANRAVANPlugin
	{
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
			addOnPluginPropertiesStoreList.Add("FeatureType", 1);
			addOnPluginPropertiesStoreList.Add("PeakPowerSetter", 1);
		}

		public override void FillProviderInfo()
		{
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
			if (!pluginPropertiesDictionary.ContainsKey("FeatureType"))
			{
				pluginPropertiesDictionary.Add("FeatureType", LANRAVANPlugin.GetPluginName(featureType));
			}
			bool flag = IsPluginUnmanaged(pluginPropertiesDictionary);
			Dictionary<string, LANRAVANSiamXml> dictionary = new Dictionary<string, LANRAVANSiamXml>();
			Dictionary<string, PluginComplianceData> dictionary2 = new Dictionary<string, PluginComplianceData>();
			foreach (KeyValuePair<string, object> keyValuePair in pluginPropertiesDictionary)
			{
				string key = keyValuePair.Key;
				dynamic value = keyValuePair.Value;
				if (pluginPropertiesIgnoreList.ContainsKey(key))
				{
					continue;
				}
				ProviderInfo providerInfo = null;
				using (Dictionary<string, ProviderInfo>.Enumerator enumerator2 = providerInfoDictionary.GetEnumerator())
				{
					if (enumerator2.MoveNext())
					{
						KeyValuePair<string, ProviderInfo> current2 = enumerator2.Current;
						providerInfo = current2.Value;
						if (!dictionary.ContainsKey(providerInfo.sProviderClassName))
						{
							dictionary.Add(providerInfo.sProviderClassName, new LANRAVANSiamXml());
						}
					}
				}
				if (providerInfo == null)
				{
                    LANRAVANPlugin.log.Error("Unable to retrieve the provider information");
					return ReturnType.UNEXPECTED_VALUE;
				}
				dictionary.TryGetValue(providerInfo.sProviderClassName, out LANRAVANSiamXml value2);
				LANRAVANSiamXml lanraVanSiamXml = new LANRAVANSiamXml();
				lanraVanSiamXml.CreateSiamGetXml(key);
				string validationXml = FormatXMLString(lanraVanSiamXml.GetXMLString());
				if (key.Equals("FeatureType") || key.Equals("Unmanage") | flag)
				{
					string complianceDataModel = string.Format("Write-Host \"{0}\"", value);
					string remediationDataModel = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
					dictionary2.Add(key, new PluginComplianceData(key, value, complianceDataModel, remediationDataModel));
					continue;
				}
				string text = ((string)value).Replace("\"", "`\"");
				if (key.Equals("PeakPower"))
				{
					string complianceDataModel = string.Format("Write-Host \"{0}\"", text);
					string remediationDataModel = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
					dictionary2.Add(key, new PluginComplianceData(key, value, complianceDataModel, remediationDataModel));
				}
				LANRAVANSiamXml lanraVanSiamXml2 = new LANRAVANSiamXml();
				lanraVanSiamXml2.CreateSiamPutXml(key, value);
				value2.CreateSiamPutXml(key, value);
				string s = FormatXMLString(lanraVanSiamXml2.GetXMLString());
				s = s.Replace('\'', '"');
				string complianceDataModel2 = psGenerator.GeneratePSDiscoveryContent(featureType, sPluginName, providerInfo, key, text, validationXml);
				string remediationDataModel2 = psGenerator.GeneratePSRemediationContent(featureType, sPluginName, providerInfo, validationXml, s, key, text);
				if (key.Equals("PeakPower"))
				{
					dictionary2.Add("PeakPowerSetter", new PluginComplianceData("PeakPowerSetter", "PeakPowerSetterValue", complianceDataModel2, remediationDataModel2));
				}
				else
				{
					dictionary2.Add(key, new PluginComplianceData(key, value, complianceDataModel2, remediationDataModel2));
				}
			}
			GenerateCompleteXMLString(dictionary);
			AddUnmanageProperties(pluginPropertiesDictionary, this);
			return AddDataToCIPropertiesDictionary(dictionary2);
		}
	}
}
