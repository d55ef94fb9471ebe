using IXVEVO.Server.LANRAVAN.Common;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using System;
using System.Collections.Generic;

namespace IXVEVO.Server.LANRAVAN.SDK.Plugins
{
	internal class SureClickPlugin : LANRAVANPlugin
	{
		//**
		//  Function Name   : SureClickPlugin
		//  Scope           : Public
		//  Arguments       : None
		//  Description     : Constructor
		//  Return          : None
		//**
		public SureClickPlugin()
		{
			FillProviderInfo();
		} // end of constructor

		//**
		//  Function Name   : SureClickPlugin
		//  Scope           : Public
		//  Arguments       : MIKSCCM, sBaselineName
		//  Description     : Initializes the objects and variables of this class
		//  Return          : None
		//**
		public SureClickPlugin(MIKSCCM lanravanSCCM, string sBaselineName = "") : base(lanravanSCCM, sBaselineName)
		{
			featureType = FeatureType.SURE_CLICK_POLICY;
			SetPluginName(featureType, sBaselineName);
			sPluginDescription = "LANRAVAN Sure Click Policy";
			sProgressMessageSubString = "Sure Click Policy";
			sTemplateResourceNameDiscoveryScript = string.Format("{0}.Scripts.Templates.SureClick-Discovery.ps1", typeof(LANRAVANPlugin).Namespace);
			sTemplateResourceNameRemediationScript = string.Format("{0}.Scripts.Templates.SureClick-Remediation.ps1", typeof(LANRAVANPlugin).Namespace);
			FillProviderInfo();
			sPasswordAttributeName = "withPassword";
			addOnPluginPropertiesStoreList.Add("FeatureType", 1);
		} // end of constructor

		//**
		//  Function Name   : FillProviderInfo
		//  Scope           : Public
		//  Arguments       : None
		//  Description     : Fill the Provider information to be used by compliance rules
		//  Return          : None
		//**
		public override void FillProviderInfo()
		{
			try
			{
				providerInfoDictionary.Add("SW_ManagedSureClickService", new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "SW_ManagedSureClickService", "put"));
			}
			catch (Exception ex)
			{
				log.Error("Exception occurred", ex);
			}
		} // end of method

		//**
		//  Function Name   : InitializeCISettingsDictionary
		//  Scope           : Public
		//  Arguments       : pluginPropertiesDictionary, policyGUID, policyVersion
		//  Description     : Extracts the properties from plugin property dictionary. Generates PowerShell Script to be 
		//                    executed for the respective property of the plugin
		//                    Forms the respective compliance rule and adds it to the CI properties dictionary
		//  Return          : IXVEVO.Server.LANRAVAN.Common.ReturnType 
		//**
		public override IXVEVO.Server.LANRAVAN.Common.ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
		{
			ProviderInfo providerInfo = null;
			LANRAVANSiamXml siamXml;
			ScriptCISetting scriptCISetting;
			CIComplianceRule ciComplianceRule;
			CIProperty<ScriptCISetting> ciProperty;
			string sSourceXML, sChangedSourceXML;
			string sDiscoveryScript, sRemediationScript;
			bool bUnmanagePlugin;

			if (psGenerator == null)
			{
				//Initialize PS Generator if not already initialized
				psGenerator = new PSGenerator(this);
				int initializePSGenStatus = psGenerator.InitializePSGenerator();
				if (initializePSGenStatus > 0)
				{
					log.Error("Unable to Initialize PS Generator");
					return ReturnType.FAILURE;
				}
			}

			if (!pluginPropertiesDictionary.ContainsKey("FeatureType"))
			{
				pluginPropertiesDictionary.Add("FeatureType", GetPluginName(featureType));
			}

			bUnmanagePlugin = IsPluginUnmanaged(pluginPropertiesDictionary);

			Dictionary<string, LANRAVANSiamXml> siamSetDictionary = new Dictionary<string, LANRAVANSiamXml>();
			foreach (KeyValuePair<string, object> keyValuePair in pluginPropertiesDictionary)
			{
				string key = keyValuePair.Key;
				dynamic pluginPropertyValue = keyValuePair.Value;

				if (pluginPropertiesIgnoreList.ContainsKey(key))
				{
					//Skip resource namespace level properties
					continue;
				}
				else
				{
					//Clear value from previous iteration
					providerInfo = null;

					//Fetch the Provider information. In this plugin there is only one provider, so 
					//no need to pick the required one.
					foreach (KeyValuePair<string, ProviderInfo> kp in providerInfoDictionary)
					{
						providerInfo = kp.Value;
						if (!siamSetDictionary.ContainsKey(providerInfo.sProviderClassName))
						{
							siamSetDictionary.Add(providerInfo.sProviderClassName, new LANRAVANSiamXml());
						}

						break; //only interested in one provider information
					}

					if (providerInfo == null)
					{
						log.Error("Unable to retrieve the provider information");
						return ReturnType.FAILURE;
					}

					siamSetDictionary.TryGetValue(providerInfo.sProviderClassName, out siamXml);

					//GET Siam XML - For Source XML. This will be used for Discovery method.
					LANRAVANSiamXml sourceSiamXml = new LANRAVANSiamXml();
					sourceSiamXml.CreateSiamGetXml(key);
					sSourceXML = FormatXMLString(sourceSiamXml.GetXMLString());

					if ((key.Equals("FeatureType")) || (key.Equals("Unmanage")) || bUnmanagePlugin)
					{
						//Plugin Type or UnManage - To Show what Platform it belongs to
						sDiscoveryScript = string.Format("Write-Host \"{0}\"", pluginPropertyValue);
						sRemediationScript = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
					}
					else
					{
						//Changed source/destination XML. This will be used for Remediation method.
						LANRAVANSiamXml destinationSiamXml = new LANRAVANSiamXml();
						destinationSiamXml.CreateSiamPutXml(key, pluginPropertyValue);
						siamXml.CreateSiamPutXml(key, pluginPropertyValue);
						sChangedSourceXML = FormatXMLString(destinationSiamXml.GetXMLString());

						sDiscoveryScript = psGenerator.GeneratePSDiscoveryContent(featureType, sPluginName, providerInfo, key, pluginPropertyValue, sSourceXML);
						sRemediationScript = psGenerator.GeneratePSRemediationContent(featureType, sPluginName, providerInfo, sSourceXML, sChangedSourceXML, key, pluginPropertyValue);
					}

					if ((sDiscoveryScript == null) || (sRemediationScript == null))
					{
						return ReturnType.FAILURE;
					}

					scriptCISetting = new ScriptCISetting(key, CISettingType.SCRIPT, DataType.String, sDiscoveryScript, sRemediationScript);
					ciComplianceRule = new CIComplianceRule(typeof(CIComplianceRule), key, ExpressionOperator.IsEquals, pluginPropertyValue);
					ciProperty = new CIProperty<ScriptCISetting>(scriptCISetting, ciComplianceRule);

					//Add the xml and compliance rule to the list.
					ciPropertiesDictionary.Add(key, ciProperty);
				}
			} // end of for each loop

			GenerateCompleteXMLString(siamSetDictionary);

			AddUnmanageProperties(pluginPropertiesDictionary, this);

			return ReturnType.SUCCESS;
		} // end of InitializeCISettingsDictionary
	}// End of SureClickPlugin
}
