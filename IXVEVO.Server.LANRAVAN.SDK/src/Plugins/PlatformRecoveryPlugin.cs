/*
 * Builds the compliance settings for a platform recovery policy. Each incoming plugin property
 * becomes a PluginComplianceData entry holding a discovery script and a remediation script, and
 * the collected set is handed to AddDataToCIPropertiesDictionary. When the PlatformRecovery
 * property is processed for a managed policy, the Handle methods turn the properties into binary
 * command packets built by the Generate methods. They sign each packet and append it as an exec
 * command to one shared LANRAVANSiamXml, whose text the PSGenerator embeds in the remediation script.
 * Every Generate method draws its own value from UpdateP21CommandCounter and writes it first in
 * its packet, so the order in which the handlers run sets both the command order and the counter
 * each command carries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Server.LANRAVAN.Common;
using IXVEVO.Server.LANRAVAN.Logger;
using IXVEVO.Server.LANRAVAN.SDK.Helper.Rsa;

namespace IXVEVO.Server.LANRAVAN.SDK.Plugins
{
    /// <summary>
    /// This class holds the LANRAVAN Platform Recovery Policy Implementation
    /// </summary>
    class PlatformRecoveryPlugin : LANRAVANPlugin
    {
        /// <summary>
        /// Parameterless construction only registers the provider. It assigns none of the feature
        /// type, plugin name, description or template resource names that the other constructor
        /// sets.
        /// </summary>
        public PlatformRecoveryPlugin()
        {
            FillProviderInfo();
        }

        /// <summary>
        /// Prepares the plugin for a console connection. featureType drives SetPluginName here and
        /// is later passed to every script generator call. The two template resource names are
        /// built under the namespace of LANRAVANPlugin.
        /// </summary>
        public PlatformRecoveryPlugin(MIKSCCM lanravanSCCM, string sBaselineName = "")
            : base(lanravanSCCM, sBaselineName)
        {
            featureType = FeatureType.PLATFORM_RECOVERY_POLICY;
            SetPluginName(featureType, sBaselineName);
            sPluginDescription = "LANRAVAN Platform Recovery Policy";

            sProgressMessageSubString = "Platform Recovery Policy";
            // Setup template resource names
            sTemplateResourceNameDiscoveryScript = string.Format("{0}.Scripts.Templates.PlatformRecovery-Discovery.ps1", typeof(LANRAVANPlugin).Namespace);
            sTemplateResourceNameRemediationScript = string.Format("{0}.Scripts.Templates.PlatformRecovery-Remediation.ps1", typeof(LANRAVANPlugin).Namespace);
            FillProviderInfo();

            // Key under which the password must appear in the properties passed to
            // InitializeCISettingsDictionary; that method fails when this key is missing.
            sPasswordAttributeName = "withPasswordPlainText";

            // Registers the names this plugin adds to the properties itself: feature type, policy
            // identity and the invoker entry created for PlatformRecovery.
            addOnPluginPropertiesStoreList.Add("FeatureType", 1);
            addOnPluginPropertiesStoreList.Add("PolicyGUID", 1);
            addOnPluginPropertiesStoreList.Add("PolicyVersion", 1);
            addOnPluginPropertiesStoreList.Add("PlatformRecoveryMethodInvoker", 1);
        }

        /// <summary>
        /// This method fills the provider information
        /// </summary>
        public override void FillProviderInfo()
        {
            // Dictionary.Add throws ArgumentException when the key is already present. The catch
            // logs the exception and returns, so a repeated call leaves the existing entry in
            // place.
            try
            {
                // Registers the single provider (namespace path, class and method name exec).
                // InitializeCISettingsDictionary later uses it for every property.
                providerInfoDictionary.Add("SW_HPHEPCPR", new ProviderInfo("root\\HP\\InstrumentedServices\\v1", "SW_HPHEPCPR", "exec"));
            }
            catch (Exception exception)
            {
                log.Error("Exception occurred", exception);
            }
        }

        /// <summary>
        /// This method prepares the CIData to be used to create the CI
        /// </summary>
        /// <param name="pluginPropertiesDictionary">A dictionary of properties and values associated with the plugin that defines the CI.</param>
        /// <param name="policyGUID">The policy GUID for the CI if one already exists.</param>
        /// <param name="policyVersion">The current version of the CI if one already exists.</param>
        /// <returns>LANRAVANResult with the results from the call to do the work.</returns>
        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, dynamic> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
        {
            // The generator is created on first use and reused on later calls. Any positive result
            // from InitializePSGenerator is treated as failure and ends the build.
            if (psGenerator == null)
            {
                psGenerator = new PSGenerator(this);
                int result = psGenerator.InitializePSGenerator();
                if (result > 0)
                {
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.FAILURE;
                }
            }

            // add feature type property
            if (!pluginPropertiesDictionary.ContainsKey("FeatureType"))
            {
                // The feature name is added only when the caller did not supply FeatureType, so a
                // value from the caller is kept.
                pluginPropertiesDictionary.Add("FeatureType", (object)GetPluginName(featureType));
            }

            // Determine if Unmanage property is true - meaning remove policy
            bool bUnmanagePolicy = IsPluginUnmanaged(pluginPropertiesDictionary);

            // if no policyGUID supplied, create a new one, else increment version
            if (policyGUID == "")
            {
                // A new GUID is created only when none is passed in or stored in the dictionary;
                // passing the stored GUID keeps the policy identity across rebuilds.
                policyGUID = pluginPropertiesDictionary.ContainsKey("PolicyGUID") ? Convert.ToString(pluginPropertiesDictionary["PolicyGUID"]) : Guid.NewGuid().ToString();
            }
            // Empty means a first build and becomes "1"; otherwise the stored version is parsed
            // and incremented, for example "3" becomes "4". A non-numeric string makes int.Parse
            // throw FormatException, which this method does not catch.
            if (policyVersion == "")
            {
                policyVersion = "1";
            }
            else
            {
                int tempPolicyVersion = int.Parse(policyVersion);
                tempPolicyVersion++;
                policyVersion = tempPolicyVersion.ToString();
            }

            // Store policy GUID and policy version in plugin properties dictionary
            if (!pluginPropertiesDictionary.ContainsKey("PolicyGUID"))
            {
                pluginPropertiesDictionary.Add("PolicyGUID", (object)policyGUID);
            }
            // Unlike PolicyGUID, an existing PolicyVersion entry is overwritten, so the dictionary
            // always carries the version just computed.
            if (!pluginPropertiesDictionary.ContainsKey("PolicyVersion"))
            {
                pluginPropertiesDictionary.Add("PolicyVersion", (object)policyVersion);
            }
            else
            {
                pluginPropertiesDictionary["PolicyVersion"] = (object)policyVersion;
            }

			string sBIOSPassword = "";
            // The password entry is required for every build, enabled or not. Without it the
            // method fails before any compliance entry is created.
            if (pluginPropertiesDictionary.ContainsKey(sPasswordAttributeName))
            {
                sBIOSPassword = pluginPropertiesDictionary[sPasswordAttributeName];
            }
            else
            {
                log.Error("BIOS Password missing from plugin dictionary");
				return ReturnType.FAILURE;
			}
			
			// Holds one entry per kept property. Dictionary.Add throws on a duplicate key, so each
			// name, including PlatformRecoveryMethodInvoker, can be added only once per build.
			Dictionary<string, PluginComplianceData> ciPropertiesDataDictionary = new Dictionary<string, PluginComplianceData>();
            // Neither the loop nor the handlers it calls change pluginPropertiesDictionary. That
            // matters because changing a Dictionary during enumeration makes the next iteration
            // throw InvalidOperationException.
            foreach (KeyValuePair<string, dynamic> kvp in pluginPropertiesDictionary)
            {
                string sPluginPropertyName = kvp.Key;
                dynamic pluginPropertyValue = kvp.Value;
                // Every property passes the string "False" to the script generator as its
                // store-at-client value.
                string sPluginPropertyStoreAtClient = false.ToString();

                // Names in pluginPropertiesIgnoreList produce no compliance entry at all.
                if (pluginPropertiesIgnoreList.ContainsKey(sPluginPropertyName))
                {
                    // skip this property
                    continue;
                }

                // get the provider namespace, provider class and provider method to use in the CI for each property
                ProviderInfo providerInfo = null;
                // Takes the first provider and stops at once. With the single entry from
                // FillProviderInfo, every property uses that provider.
                foreach (KeyValuePair<string, ProviderInfo> pkvp in providerInfoDictionary)
                {
                    providerInfo = pkvp.Value;
                    break;
                }
                // Reached only when providerInfoDictionary is empty; the whole build then fails.
                if (providerInfo == null)
                {
                    log.Error("Unable to retrieve the provider information");
                    return ReturnType.FAILURE;
                }
                
                // generate the siam xml for the property
                LANRAVANSiamXml lanravanSiamXml = new LANRAVANSiamXml();
                // Builds a SIAM get request named after the property. Its formatted text is the
                // query parameter later handed to the script generator.
                lanravanSiamXml.CreateSiamGetXml(sPluginPropertyName);
                string sSiamRemediationQueryMethodParameterXmlString = FormatXMLString(lanravanSiamXml.GetXMLString());
               
                string sSiamRemediationDeleteMethodParameterXmlString = "";
                // FeatureType and Unmanage get a placeholder pair, and so does every property when
                // the policy is being unmanaged. The discovery script echoes the value, and the
                // remediation script writes 0 and exits with code 0. An unmanaged policy therefore
                // never reaches the PlatformRecovery branch and produces no signed packets.
                if (sPluginPropertyName.Equals("FeatureType") || sPluginPropertyName.Equals("Unmanage") || bUnmanagePolicy)
                {
                    string sComplianceTestWrite = string.Format("Write-Host \"{0}\"", pluginPropertyValue);
                    string sComplianceTestDelete = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                    ciPropertiesDataDictionary.Add(sPluginPropertyName, new PluginComplianceData(sPluginPropertyName, pluginPropertyValue, sComplianceTestWrite, sComplianceTestDelete));
                }
                else if (sPluginPropertyName.Equals("PlatformRecovery"))
                {
                    // PlatformRecovery itself is recorded with the same placeholder pair. A second
                    // entry carrying the generated scripts is added below under another name.
                    string sComplianceTestWrite = string.Format("Write-Host \"{0}\"", pluginPropertyValue);
                    string sComplianceTestDelete = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                    ciPropertiesDataDictionary.Add(sPluginPropertyName, new PluginComplianceData(sPluginPropertyName, pluginPropertyValue, sComplianceTestWrite, sComplianceTestDelete));

					// In the Enable path the handlers append commands in this order: a 23h removal
					// of all provision types, custom OS recovery data (21h, skipped for the
					// default image location), the schedule set or removed (26h or 23h), and
					// finally the configuration (24h). All four append to tempLANRAVANSiamXmlData, and
					// the first failing handler aborts the whole build. The comparison with
					// "Enable" is case-sensitive when the value is a string.
					if (pluginPropertyValue.Equals("Enable"))
					{
						LANRAVANSiamXml tempLANRAVANSiamXmlData = new LANRAVANSiamXml();
						LANRAVANResult result = HandlePlatformRecoveryDeprovision(pluginPropertiesDictionary, ref tempLANRAVANSiamXmlData);
						if (result != LANRAVANResult.SUCCESS)
						{
							return ReturnType.FAILURE;
						}
						result = HandleCustomOSRecoveryConfigurationData(pluginPropertiesDictionary, ref tempLANRAVANSiamXmlData);
						if (result != LANRAVANResult.SUCCESS)
						{
							return ReturnType.FAILURE;
						}
						result = HandleScheduledPlatformRecoveryData(pluginPropertiesDictionary, ref tempLANRAVANSiamXmlData);
						if (result != LANRAVANResult.SUCCESS)
						{
							return ReturnType.FAILURE;
						}
						result = HandlePlatformRecoveryConfiguration(pluginPropertiesDictionary, ref tempLANRAVANSiamXmlData);
						if (result != LANRAVANResult.SUCCESS)
						{
							return ReturnType.FAILURE;
						}

						// Retrieve the P21 command counter value
						P21Utils tempP21Utilities = new P21Utils(m_MIKSCCM);
						// The counter is read only after all four handlers have called
						// UpdateP21CommandCounter. The value it returns is passed as the last
						// argument to GeneratePSRemediationContent.
						string sCommandCounter = "0";
						tempP21Utilities.RetrieveP21CommandCounter(out sCommandCounter);
						// Reassigning the local name makes the second entry and the generated
						// script use PlatformRecoveryMethodInvoker. This keeps that entry distinct
						// from the PlatformRecovery entry added above.
						sPluginPropertyName = "PlatformRecoveryMethodInvoker";

						// The complete signed command list becomes the delete parameter of the
						// remediation script.
						sSiamRemediationDeleteMethodParameterXmlString = FormatXMLString(tempLANRAVANSiamXmlData.GetXMLString());

                        // Discovery for the invoker entry prints the fixed text Non-Compliant,
                        // whatever the client state.
                        string tempString = string.Format("Write-Host \"Non-Compliant\"");

                        // The query variable is reused. The get XML formatted above is read as an
                        // argument before the variable is overwritten with the generated
                        // remediation script.
                        sSiamRemediationQueryMethodParameterXmlString = psGenerator.GeneratePSRemediationContent(featureType, sPluginName, providerInfo, sSiamRemediationQueryMethodParameterXmlString, sSiamRemediationDeleteMethodParameterXmlString, sPluginPropertyName, pluginPropertyValue, sPluginPropertyStoreAtClient, policyGUID, policyVersion, sCommandCounter);
                        ciPropertiesDataDictionary.Add(sPluginPropertyName, new PluginComplianceData(sPluginPropertyName, pluginPropertyValue, tempString, sSiamRemediationQueryMethodParameterXmlString));						
					}
					else
					{
						// In the disable path, a fresh LANRAVANSiamXml replaces the get request, whose
						// text is already held in the query string. Commands are appended in this
						// order: the schedule (26h when SchedulePlatformRecovery is Enable,
						// otherwise a 23h removing the internal type), then the configuration with
						// isDeprovision true so both flag words are 0, then a 23h deprovision of
						// all types.
						lanravanSiamXml =  new LANRAVANSiamXml();
						LANRAVANResult result = HandleScheduledPlatformRecoveryData(pluginPropertiesDictionary, ref lanravanSiamXml);
						if (result != LANRAVANResult.SUCCESS)
						{
							return ReturnType.FAILURE;
						}
						result = HandlePlatformRecoveryConfiguration(pluginPropertiesDictionary, ref lanravanSiamXml, true);
						if (result != LANRAVANResult.SUCCESS)
						{
							return ReturnType.FAILURE;
						}
						result = HandlePlatformRecoveryDeprovision(pluginPropertiesDictionary, ref lanravanSiamXml);
						if (result != LANRAVANResult.SUCCESS)
						{
							return ReturnType.FAILURE;
						}
						
						// Retrieve the P21 command counter value
						P21Utils tempP21Utilities = new P21Utils(m_MIKSCCM);
						// As in the Enable path, the counter is read after every handler in this
						// branch has updated it.
						string sCommandCounter = "0";
						tempP21Utilities.RetrieveP21CommandCounter(out sCommandCounter);
						sPluginPropertyName = "PlatformRecoveryMethodInvoker";

						sSiamRemediationDeleteMethodParameterXmlString = FormatXMLString(lanravanSiamXml.GetXMLString());

                        // Unlike the Enable path, discovery here is generated from the get query.
                        // The single entry keyed PlatformRecoveryMethodInvoker carries both
                        // generated scripts.
                        string sDiscoveryContent = psGenerator.GeneratePSDiscoveryContent(featureType, sPluginName, providerInfo, sPluginPropertyName, pluginPropertyValue, sSiamRemediationQueryMethodParameterXmlString, sPluginPropertyStoreAtClient, policyGUID, policyVersion);
                        string sRemediationContent = psGenerator.GeneratePSRemediationContent(featureType, sPluginName, providerInfo, sSiamRemediationQueryMethodParameterXmlString, sSiamRemediationDeleteMethodParameterXmlString, sPluginPropertyName, pluginPropertyValue, sPluginPropertyStoreAtClient, policyGUID, policyVersion, sCommandCounter);
                        ciPropertiesDataDictionary.Add(sPluginPropertyName, new PluginComplianceData(sPluginPropertyName, pluginPropertyValue, sDiscoveryContent, sRemediationContent));
					}
                }
                else
                {
                    try
                    {
                        // Other properties are kept only when their value is non-empty. A null
                        // value makes the dynamic Equals call throw RuntimeBinderException; that
                        // exception is logged, the property is skipped, and the loop continues.
                        if (!pluginPropertyValue.Equals(""))
                        {
                            string sComplianceTestWrite = string.Format("Write-Host \"{0}\"", pluginPropertyValue);
                            string sComplianceTestDelete = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                            ciPropertiesDataDictionary.Add(sPluginPropertyName, new PluginComplianceData(sPluginPropertyName, pluginPropertyValue, sComplianceTestWrite, sComplianceTestDelete));
                        }
                    }
                    catch (Exception exception)
                    {
                        log.Error("Exception occurred", exception);
                    }
                }
            }
			
            // Hands the collected entries to the base class; its result becomes this method's
            // result.
            return AddDataToCIPropertiesDictionary(ciPropertiesDataDictionary);
        }

		/// <summary>
		/// A helper method to create CommandType20h
		/// </summary>
		/// <param name="pluginPropertiesDictionary">The dictionary of plugin properties.</param>
		/// <param name="lanravanSiamXmlExec">An LANRAVANSiamXml that will be passed in, additional SIAM commands will be added to this object.</param>
		/// <returns>LANRAVANResult with the results from the call to do the work.</returns>
		private LANRAVANResult HandleCustomRecoveryEnvironmentConfigurationData(Dictionary<string, dynamic> pluginPropertiesDictionary, ref LANRAVANSiamXml lanravanSiamXmlExec)
		{
			// Fails before any packet is built, because P21Utils needs m_MIKSCCM both for the
			// counter and for signing.
			if (m_MIKSCCM == null)
			{
				return LANRAVANResult.FAILED;
			}
			
			// No command is appended when RecoveryEnvironmentLocation is absent or equals the
			// string form of the enum member that Generate20hPacket uses as its default. Success
			// is returned, so a caller's chain continues.
			if (!pluginPropertiesDictionary.ContainsKey("RecoveryEnvironmentLocation") || pluginPropertiesDictionary["RecoveryEnvironmentLocation"].Equals(PRRecoveryEnvironmentLocation.IXVEVO.ToString()))
			{
				return LANRAVANResult.SUCCESS;
			}

			byte[] dataBlob;
			// Generate20hPacket advances the counter and returns the unsigned blob; its failure
			// code is passed through unchanged.
			LANRAVANResult result = Generate20hPacket(pluginPropertiesDictionary, out dataBlob);
			if (result != LANRAVANResult.SUCCESS)
			{
				return result;
			}

			// The signature covers the raw blob bytes, not the base64 text; both are
			// base64-encoded for the XML parameters.
			string packet = Convert.ToBase64String(dataBlob);
			P21Utils tempP21Utilities = new P21Utils(m_MIKSCCM);
			Byte[] signedData;
			result = tempP21Utilities.SignP21Data(P21Data.sP21CertificateSKKey, dataBlob, out signedData);
			if (result != LANRAVANResult.SUCCESS)
			{
				return result;
			}
			string signature = Convert.ToBase64String(signedData);

			string instance = "set-cpr-re-data";
			
			// Appends one exec command, set-cpr-re-data, to the caller's LANRAVANSiamXml, carrying the
			// packet as data and the signature as sign.
			lanravanSiamXmlExec.CreateSiamExecXml(instance);
			lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("data", packet);
			lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("sign", signature);

			return LANRAVANResult.SUCCESS;
		}
		
		/// <summary>
		/// A helper method to create CommandType21h
		/// </summary>
		/// <param name="pluginPropertiesDictionary">The dictionary of plugin properties.</param>
		/// <param name="lanravanSiamXmlExec">An LANRAVANSiamXml that will be passed in, additional SIAM commands will be added to this object.</param>
		/// <returns>LANRAVANResult with the results from the call to do the work.</returns>
		private LANRAVANResult HandleCustomOSRecoveryConfigurationData(Dictionary<string, dynamic> pluginPropertiesDictionary, ref LANRAVANSiamXml lanravanSiamXmlExec)
		{
			if (m_MIKSCCM == null)
			{
				return LANRAVANResult.FAILED;
			}
			
			// Skips when RecoveryImageLocation is absent or equals the enum member
			// Generate21hPacket treats as default. The == on a dynamic value binds at run time, so
			// the stored value must be comparable with PRRecoveryImageLocation.
			if (!pluginPropertiesDictionary.ContainsKey("RecoveryImageLocation") || pluginPropertiesDictionary["RecoveryImageLocation"] == PRRecoveryImageLocation.IXVEVO)
			{
				return LANRAVANResult.SUCCESS;
			}

			byte[] dataBlob;
			// A failure while building the 21h blob returns its code before anything is signed or
			// appended.
			LANRAVANResult result = Generate21hPacket(pluginPropertiesDictionary, out dataBlob);
			if (result != LANRAVANResult.SUCCESS)
			{
				return result;
			}

			// Signing and encoding follow the same pattern as the other handlers: raw bytes
			// signed, then both blob and signature base64-encoded.
			string packet = Convert.ToBase64String(dataBlob);
			P21Utils tempP21Utilities = new P21Utils(m_MIKSCCM);
			Byte[] signedData;
			result = tempP21Utilities.SignP21Data(P21Data.sP21CertificateSKKey, dataBlob, out signedData);
			if (result != LANRAVANResult.SUCCESS)
			{
				return result;
			}
			string signature = Convert.ToBase64String(signedData);

			string instance = "set-cpr-os-data";
			
			// Appends set-cpr-os-data. Because the caller shares one LANRAVANSiamXml across handlers,
			// the position of this command depends on when the caller invokes this method.
			lanravanSiamXmlExec.CreateSiamExecXml(instance);
			lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("data", packet);
			lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("sign", signature);

			return LANRAVANResult.SUCCESS;
		}
		
		/// <summary>
		/// A helper method to create CommandType24h
		/// </summary>
		/// <param name="pluginPropertiesDictionary">The dictionary of plugin properties.</param>
		/// <param name="lanravanSiamXmlExec">An LANRAVANSiamXml that will be passed in, additional SIAM commands will be added to this object.</param>
		/// <returns>LANRAVANResult with the results from the call to do the work.</returns>
		private LANRAVANResult HandlePlatformRecoveryConfiguration(Dictionary<string, dynamic> pluginPropertiesDictionary, ref LANRAVANSiamXml lanravanSiamXmlExec, bool isDeprovision = false)
		{
			if (m_MIKSCCM == null)
			{
				return LANRAVANResult.FAILED;
			}
			
			// Unlike the location handlers, this one always appends a command. isDeprovision only
			// changes the flag values inside the 24h packet.
			string instance = "set-cpr-configuration";

			byte[] dataBlob;
			// isDeprovision is forwarded unchanged; when true, both flag words in the packet stay
			// 0.
			LANRAVANResult result = Generate24hPacket(pluginPropertiesDictionary, out dataBlob, isDeprovision);
			if (result != LANRAVANResult.SUCCESS)
			{
				return result;
			}

			string packet = Convert.ToBase64String(dataBlob);
			P21Utils tempP21Utilities = new P21Utils(m_MIKSCCM);
			Byte[] signedData;
			result = tempP21Utilities.SignP21Data(P21Data.sP21CertificateSKKey, dataBlob, out signedData);
			if (result != LANRAVANResult.SUCCESS)
			{
				return result;
			}
			string signature = Convert.ToBase64String(signedData);

			// Appends set-cpr-configuration with the signed 24h packet.
			lanravanSiamXmlExec.CreateSiamExecXml(instance);
			lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("data", packet);
			lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("sign", signature);

			return LANRAVANResult.SUCCESS;
		}
		
		/// <summary>
		/// A helper method to create CommandType26h or CommandType23
		/// </summary>
		/// <param name="pluginPropertiesDictionary">The dictionary of plugin properties.</param>
		/// <param name="lanravanSiamXmlExec">An LANRAVANSiamXml that will be passed in, additional SIAM commands will be added to this object.</param>
		/// <returns>LANRAVANResult with the results from the call to do the work.</returns>
		private LANRAVANResult HandleScheduledPlatformRecoveryData(Dictionary<string, dynamic> pluginPropertiesDictionary, ref LANRAVANSiamXml lanravanSiamXmlExec)
		{
			if (m_MIKSCCM == null)
			{
				return LANRAVANResult.FAILED;
			}
			
			string instance;
			byte[] dataBlob;
			
			// The schedule is set only when SchedulePlatformRecovery is exactly Enable. Any other
			// value, or a missing key, appends a removal command instead, so this handler always
			// appends exactly one command.
			if (pluginPropertiesDictionary.ContainsKey("SchedulePlatformRecovery") && pluginPropertiesDictionary["SchedulePlatformRecovery"].Equals("Enable"))
			{
				instance = "set-cpr-schedule";
				LANRAVANResult result = Generate26hPacket(pluginPropertiesDictionary, out dataBlob);
				if (result != LANRAVANResult.SUCCESS)
				{
					return result;
				}
			}
			else
			{
				instance = "remove-cpr-schedule";
				// Removal covers only the type named internal, whereas
				// HandlePlatformRecoveryDeprovision passes the all-types mask.
				const byte PR_PROVISION_TYPE_INTERNAL = 0x10;
				LANRAVANResult result = Generate23hPacket(PR_PROVISION_TYPE_INTERNAL, out dataBlob);
				if (result != LANRAVANResult.SUCCESS)
				{
					return result;
				}
			}

			// Whichever packet was chosen, it is signed and encoded the same way and sent under
			// the matching instance name.
			string packet = Convert.ToBase64String(dataBlob);
			P21Utils tempP21Utilities = new P21Utils(m_MIKSCCM);
			Byte[] signedData;
			LANRAVANResult signResult = tempP21Utilities.SignP21Data(P21Data.sP21CertificateSKKey, dataBlob, out signedData);
			if (signResult != LANRAVANResult.SUCCESS)
			{
				return signResult;
			}
			string signature = Convert.ToBase64String(signedData);

			lanravanSiamXmlExec.CreateSiamExecXml(instance);
			lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("data", packet);
			lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("sign", signature);
			
			return LANRAVANResult.SUCCESS;
		}
		
		/// <summary>
		/// A helper method to create CommandType23h for CPR Deprovisioning
		/// </summary>
		/// <param name="pluginPropertiesDictionary">The dictionary of plugin properties.</param>
		/// <param name="lanravanSiamXmlExec">An LANRAVANSiamXml that will be passed in, additional SIAM commands will be added to this object.</param>
		/// <returns>LANRAVANResult with the results from the call to do the work.</returns>
		private LANRAVANResult HandlePlatformRecoveryDeprovision(Dictionary<string, dynamic> pluginPropertiesDictionary, ref LANRAVANSiamXml lanravanSiamXmlExec)
		{
			if (m_MIKSCCM == null)
			{
				return LANRAVANResult.FAILED;
			}
			
			// Appends cpr-deprovision carrying a signed 23h packet.
			string instance = "cpr-deprovision";

			byte[] dataBlob;
			// Mask covering every provision type, passed as provisionType; Generate23hPacket
			// copies it into the packet unchanged.
			const byte PR_ALL_PROVISION_TYPES = 0x1F;
			LANRAVANResult result = Generate23hPacket(PR_ALL_PROVISION_TYPES, out dataBlob);
			if (result != LANRAVANResult.SUCCESS)
			{
				return result;
			}

			string packet = Convert.ToBase64String(dataBlob);
			P21Utils tempP21Utilities = new P21Utils(m_MIKSCCM);
			Byte[] signedData;
			result = tempP21Utilities.SignP21Data(P21Data.sP21CertificateSKKey, dataBlob, out signedData);
			if (result != LANRAVANResult.SUCCESS)
			{
				return result;
			}
			string signature = Convert.ToBase64String(signedData);

			lanravanSiamXmlExec.CreateSiamExecXml(instance);
			lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("data", packet);
			lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("sign", signature);

			return LANRAVANResult.SUCCESS;
		}
		
		/// <summary>
		/// A helper method to create CommandType23h for CPR Deprovisioning
		/// </summary>
		/// <param name="pluginPropertiesDictionary">The dictionary of plugin properties.</param>
		/// <param name="lanravanSiamXmlExec">An LANRAVANSiamXml that will be passed in, additional SIAM commands will be added to this object.</param>
		/// <returns>LANRAVANResult with the results from the call to do the work.</returns>
		private LANRAVANResult HandleOSRecoveryConfiguration(Dictionary<string, dynamic> pluginPropertiesDictionary, ref LANRAVANSiamXml lanravanSiamXmlExec)
		{
			if (m_MIKSCCM == null)
			{
				return LANRAVANResult.FAILED;
			}
			
			// Produces the same cpr-deprovision command as HandlePlatformRecoveryDeprovision: a
			// signed 23h packet with the all-types mask and its own counter value.
			string instance = "cpr-deprovision";

			byte[] dataBlob;
			const byte PR_ALL_PROVISION_TYPES = 0x1F;
			LANRAVANResult result = Generate23hPacket(PR_ALL_PROVISION_TYPES, out dataBlob);
			if (result != LANRAVANResult.SUCCESS)
			{
				return result;
			}

			string packet = Convert.ToBase64String(dataBlob);
			P21Utils tempP21Utilities = new P21Utils(m_MIKSCCM);
			Byte[] signedData;
			result = tempP21Utilities.SignP21Data(P21Data.sP21CertificateSKKey, dataBlob, out signedData);
			if (result != LANRAVANResult.SUCCESS)
			{
				return result;
			}
			string signature = Convert.ToBase64String(signedData);

			lanravanSiamXmlExec.CreateSiamExecXml(instance);
			lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("data", packet);
			lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("sign", signature);

			return LANRAVANResult.SUCCESS;
		}

		/// <summary>
		/// A helper method to generate CommandType20h.
		/// </summary>
        /// <param name="pluginPropertiesDictionary">The dictionary of plugin properties for FeatureType Platform Recovery.</param>
		/// <param name="dataBlob">An out field to obtain the value of dataBlob.</param>
		/// <returns>LANRAVANResult with the results from the call to do the work.</returns>
		private LANRAVANResult Generate20hPacket(Dictionary<string, dynamic> pluginPropertiesDictionary, out byte[] dataBlob)
		{
			// dataBlob stays null on every failure path, so callers must check the result before
			// using it.
			dataBlob = null;
			
			try
			{
				P21Utils tempP21Utilities = new P21Utils(m_MIKSCCM);
				CommandType20h cmdType20h = new CommandType20h();

				// Without the key, the default member is used, which writes no custom key,
				// credentials or location. The dynamic assignment converts the stored value at run
				// time and throws, caught below, if it cannot.
				PRRecoveryEnvironmentLocation recoveryEnvironmentLocation = PRRecoveryEnvironmentLocation.IXVEVO;
                if (pluginPropertiesDictionary.ContainsKey("RecoveryEnvironmentLocation"))
                {
                    recoveryEnvironmentLocation = pluginPropertiesDictionary["RecoveryEnvironmentLocation"];
                }
                
                string strCommandCounter;
				// Each packet consumes its own counter value; a failure here returns before any
				// bytes are built.
				LANRAVANResult result = tempP21Utilities.UpdateP21CommandCounter(out strCommandCounter);
				if (result != LANRAVANResult.SUCCESS)
				{
					return result;
				}
				
				// The counter string is parsed and written with BitConverter in the machine's byte
				// order; for example "5" gives 05 00 00 00 on a little-endian host. The version
				// field reuses the same counter as 2 bytes (05 00), so a counter above 65535 makes
				// Convert.ToUInt16 throw OverflowException and the method returns FAILED.
				byte[] rawCommandCounter = BitConverter.GetBytes(Convert.ToUInt32(strCommandCounter));
				byte[] rawVersion = BitConverter.GetBytes(Convert.ToUInt16(strCommandCounter));
				byte[] modulusPublicKey = null;
                byte[] username = null;
                byte[] password = null;
				byte[] customRecoveryEnvironmentLocation = null;
				// For the default location, a zero-filled 256-byte field keeps the modulus at a
				// fixed width, and both size bytes end up 0.
				if (recoveryEnvironmentLocation == PRRecoveryEnvironmentLocation.IXVEVO)
				{
					modulusPublicKey = new byte[256];
				}
				else
				{
					if (pluginPropertiesDictionary.ContainsKey("CustomKeyForRecoveryEnvironmentPath"))
					{
						string publicKeyPath = pluginPropertiesDictionary["CustomKeyForRecoveryEnvironmentPath"];
						// The key file path is resolved by RsaKeyHelper.keyFactory. A null modulus
						// fails with INVALID_CERTIFICATE, and a modulus of any other length is
						// written at that length.
						IRsaKey rsaKey = RsaKeyHelper.keyFactory(publicKeyPath);
						modulusPublicKey = rsaKey.modulus();
						if (modulusPublicKey == null)
						{
							log.Error("Unable to retrieve modulus from public key");
							return LANRAVANResult.INVALID_CERTIFICATE;
						}
						// Reverses the modulus bytes in place before they are written.
						Array.Reverse(modulusPublicKey);
					}
					else
					{
						// A custom location without a key path still writes a zero-filled 256-byte
						// modulus.
						modulusPublicKey = new byte[256];
					}
					if (pluginPropertiesDictionary.ContainsKey("Username"))
					{
						// Credentials and location are UTF-8 encoded, so the size fields count
						// bytes, not characters. A five-letter ASCII name is 5 bytes, while each
						// non-ASCII letter takes 2 to 4.
						username = System.Text.Encoding.UTF8.GetBytes(pluginPropertiesDictionary["Username"]);
						cmdType20h.username = username;
					}
					if (pluginPropertiesDictionary.ContainsKey("Password"))
					{
						password = System.Text.Encoding.UTF8.GetBytes(pluginPropertiesDictionary["Password"]);
						cmdType20h.password = password;
					}
					if (pluginPropertiesDictionary.ContainsKey("CustomRecoveryEnvironmentLocation"))
					{
						customRecoveryEnvironmentLocation = System.Text.Encoding.UTF8.GetBytes(pluginPropertiesDictionary["CustomRecoveryEnvironmentLocation"]);
						cmdType20h.customRecoveryEnvironmentLocation = customRecoveryEnvironmentLocation;
					}
				}
				
				cmdType20h.osRecoveryCounter = rawCommandCounter;
				cmdType20h.version = rawVersion;
				cmdType20h.modulusPublicKey = modulusPublicKey;
				if (username != null)
				{
					// Convert.ToByte throws OverflowException above 255 bytes, which the catch
					// turns into FAILED. This byte is the only length marker for the field that
					// follows it.
					cmdType20h.userNameSize = Convert.ToByte(username.Length);
				}
				else
				{
					cmdType20h.userNameSize = (byte)0;
				}
				if (password != null)
				{
					cmdType20h.passwordSize = Convert.ToByte(password.Length);
				}
				else
				{
					cmdType20h.passwordSize = (byte)0;
				}
				if (customRecoveryEnvironmentLocation != null)
				{
					cmdType20h.customRecoveryEnvironmentLocation = customRecoveryEnvironmentLocation;
				}
				
				// Write the plugin data.
				System.IO.BinaryWriter bw = new System.IO.BinaryWriter(new System.IO.MemoryStream());
				
				// Write(byte[]) emits raw bytes with no length prefix. The fields are: 4-byte
				// counter, 2-byte version, modulus, username size, username, password size,
				// password, then the location with no size byte, so it must stay last. The default
				// location gives 4+2+256+1+1 = 264 bytes. Username admin, no password and location
				// x give 4+2+256+1+5+1+1 = 270 bytes.
				bw.Write(cmdType20h.osRecoveryCounter);
				bw.Write(cmdType20h.version);
				bw.Write(cmdType20h.modulusPublicKey);
				bw.Write(cmdType20h.userNameSize);
				// A zero size skips the field, so an empty or missing username writes only its
				// size byte.
				if (cmdType20h.userNameSize != (byte)0)
				{
					bw.Write(cmdType20h.username);
				}
				bw.Write(cmdType20h.passwordSize);
				if (cmdType20h.passwordSize != (byte)0)
				{
					bw.Write(cmdType20h.password);
				}
				if (cmdType20h.customRecoveryEnvironmentLocation != null)
				{
					bw.Write(cmdType20h.customRecoveryEnvironmentLocation);
				}
				
				// The reader shares the writer's MemoryStream. Rewinding to position 0 and reading
				// Length bytes copies everything written into dataBlob.
				System.IO.BinaryReader br = new System.IO.BinaryReader(bw.BaseStream);
                br.BaseStream.Position = 0;
				dataBlob = br.ReadBytes(((int)bw.BaseStream.Length));

				return LANRAVANResult.SUCCESS;
			}
			catch (Exception exception)
			{
				log.Error("Unable to generate CommandType21h packet", exception);
				return LANRAVANResult.FAILED;
			}
		}
		
		/// <summary>
		/// A helper method to generate CommandType21h.
		/// </summary>
        /// <param name="pluginPropertiesDictionary">The dictionary of plugin properties for FeatureType Platform Recovery.</param>
		/// <param name="dataBlob">An out field to obtain the value of dataBlob.</param>
		/// <returns>LANRAVANResult with the results from the call to do the work.</returns>
		private LANRAVANResult Generate21hPacket(Dictionary<string, dynamic> pluginPropertiesDictionary, out byte[] dataBlob)
		{
			dataBlob = null;
			
			try
			{
				P21Utils tempP21Utilities = new P21Utils(m_MIKSCCM);
				CommandType21h cmdType21h = new CommandType21h();

				// Same layout and encoding as Generate20hPacket, driven by RecoveryImageLocation,
				// CustomKeyForRecoveryPath and CustomRecoveryLocation instead of the
				// recovery-environment keys.
				PRRecoveryImageLocation recoveryImageLocation = PRRecoveryImageLocation.IXVEVO;
				if (pluginPropertiesDictionary.ContainsKey("RecoveryImageLocation"))
				{
					recoveryImageLocation = pluginPropertiesDictionary["RecoveryImageLocation"];
				}
				
				string strCommandCounter;
				// Advances the shared counter; the value returned leads this packet.
				LANRAVANResult result = tempP21Utilities.UpdateP21CommandCounter(out strCommandCounter);
				if (result != LANRAVANResult.SUCCESS)
				{
					return result;
				}
				
				byte[] rawCommandCounter = BitConverter.GetBytes(Convert.ToUInt32(strCommandCounter));
				// As in the 20h packet, the 2-byte version reuses the counter and throws past
				// 65535, which returns FAILED.
				byte[] rawVersion = BitConverter.GetBytes(Convert.ToUInt16(strCommandCounter));
				byte[] modulusPublicKey = null;
                byte[] username = null;
                byte[] password = null;
				byte[] customRecoveryLocation = null;
				if (recoveryImageLocation == PRRecoveryImageLocation.IXVEVO)
				{
					// For the default image location, only the zero-filled 256-byte modulus is
					// written, with no credentials or location.
					modulusPublicKey = new byte[256];
				}
				else
				{
					if (pluginPropertiesDictionary.ContainsKey("CustomKeyForRecoveryPath"))
					{
						string publicKeyPath = pluginPropertiesDictionary["CustomKeyForRecoveryPath"];
						IRsaKey rsaKey = RsaKeyHelper.keyFactory(publicKeyPath);
						modulusPublicKey = rsaKey.modulus();
						if (modulusPublicKey == null)
						{
							log.Error("Unable to retrieve modulus from public key");
							return LANRAVANResult.INVALID_CERTIFICATE;
						}
						// Byte order of the modulus is reversed in place, matching the 20h packet.
						Array.Reverse(modulusPublicKey);
					}
					else
					{
						modulusPublicKey = new byte[256];
					}
					// Here the encoded bytes are kept only in locals and attached to the structure
					// together with their size below. A missing key therefore leaves both the
					// field and its size empty.
					if (pluginPropertiesDictionary.ContainsKey("Username"))
					{
						username = System.Text.Encoding.UTF8.GetBytes(pluginPropertiesDictionary["Username"]);
					}
					if (pluginPropertiesDictionary.ContainsKey("Password"))
					{
						password = System.Text.Encoding.UTF8.GetBytes(pluginPropertiesDictionary["Password"]);
					}
					if (pluginPropertiesDictionary.ContainsKey("CustomRecoveryLocation"))
					{
						customRecoveryLocation = System.Text.Encoding.UTF8.GetBytes(pluginPropertiesDictionary["CustomRecoveryLocation"]);
					}
				}
				
				cmdType21h.osRecoveryCounter = rawCommandCounter;
				cmdType21h.version = rawVersion;
				cmdType21h.modulusPublicKey = modulusPublicKey;
				if (username != null)
				{
					// A username over 255 UTF-8 bytes makes Convert.ToByte throw, returning
					// FAILED.
					cmdType21h.userNameSize = Convert.ToByte(username.Length);
					cmdType21h.username = username;
				}
				else
				{
					cmdType21h.userNameSize = (byte)0;
				}
				if (password != null)
				{
					cmdType21h.passwordSize = Convert.ToByte(password.Length);
					cmdType21h.password = password;
				}
				else
				{
					cmdType21h.passwordSize = (byte)0;
				}
				// The location has no size byte, so it is written only when present and always
				// last.
				if (customRecoveryLocation != null)
				{
					cmdType21h.customRecoveryLocation = customRecoveryLocation;
				}
				
				// Write the plugin data.
				System.IO.BinaryWriter bw = new System.IO.BinaryWriter(new System.IO.MemoryStream());
				
				// Field order matches the 20h packet byte for byte, so the worked sizes there (264
				// and 270 bytes) hold here too.
				bw.Write(cmdType21h.osRecoveryCounter);
				bw.Write(cmdType21h.version);
				bw.Write(cmdType21h.modulusPublicKey);
				bw.Write(cmdType21h.userNameSize);
				if (cmdType21h.userNameSize != (byte)0)
				{
					bw.Write(cmdType21h.username);
				}
				bw.Write(cmdType21h.passwordSize);
				if (cmdType21h.passwordSize != (byte)0)
				{
					bw.Write(cmdType21h.password);
				}
				if (cmdType21h.customRecoveryLocation != null)
				{
					bw.Write(cmdType21h.customRecoveryLocation);
				}
				
				// Rewinds the shared stream and copies every written byte into dataBlob.
				System.IO.BinaryReader br = new System.IO.BinaryReader(bw.BaseStream);
				br.BaseStream.Position = 0;
				dataBlob = br.ReadBytes(((int)bw.BaseStream.Length));

				return LANRAVANResult.SUCCESS;
			}
			catch (Exception exception)
			{
				log.Error("Unable to generate CommandType21h packet", exception);
				return LANRAVANResult.FAILED;
			}
		}
		
		/// <summary>
		/// A helper method to generate CommandType24h.
		/// </summary>
        /// <param name="pluginPropertiesDictionary">The dictionary of plugin properties for FeatureType Platform Recovery.</param>
		/// <param name="dataBlob">An out field to obtain the value of dataBlob.</param>
		/// <returns>LANRAVANResult with the results from the call to do the work.</returns>
		private LANRAVANResult Generate24hPacket(Dictionary<string, dynamic> pluginPropertiesDictionary, out byte[] dataBlob, bool isDeprovision)
		{
			dataBlob = null;
			
			try
			{
				P21Utils tempP21Utilities = new P21Utils(m_MIKSCCM);
				CommandType24h cmdType24h = new CommandType24h();
				
				// Both flag words stay 0 when isDeprovision is true.
				uint biosConfigurationFlags = 0;
				uint reConfigurationFlags = 0;
				
				string strCommandCounter;
				LANRAVANResult result = tempP21Utilities.UpdateP21CommandCounter(out strCommandCounter);
				if (result != LANRAVANResult.SUCCESS)
				{
					return result;
				}
				
				// Here the counter is parsed as a signed Int32. The bytes match the unsigned form
				// up to 2147483647, and a larger counter string throws OverflowException, returned
				// as FAILED.
				byte[] rawCommandCounter = BitConverter.GetBytes(Convert.ToInt32(strCommandCounter));
				
				if (!isDeprovision)
				{
					// The BIOS configuration word is set to the fixed value 0x29 whenever the
					// packet is not for deprovisioning.
					biosConfigurationFlags = 0x29;
					
					// PlatformDriver equal to Enable sets bit 0 of reConfigurationFlags, giving 1;
					// any other value, or no key, leaves it 0.
					if (pluginPropertiesDictionary.ContainsKey("PlatformDriver") && pluginPropertiesDictionary["PlatformDriver"].Equals("Enable"))
					{
						const uint PR_RE_CONFIG_PLATFORM_DRIVER_ENABLE = 1 << 0;
						reConfigurationFlags = PR_RE_CONFIG_PLATFORM_DRIVER_ENABLE;
					}
				}
				
				cmdType24h.osRecoveryCounter = rawCommandCounter;
				// Each flag word is stored as 4 BitConverter bytes; for example 0x29 becomes 29 00
				// 00 00 on a little-endian host.
				cmdType24h.biosConfigurationFlags = BitConverter.GetBytes(Convert.ToUInt32(biosConfigurationFlags));
				cmdType24h.reConfigurationFlags = BitConverter.GetBytes(Convert.ToUInt32(reConfigurationFlags));
				
				// This packet and the 23h and 26h packets are serialized from their structures
				// through P21Data.StructureToByteArray instead of by explicit writes, so their
				// byte layout follows the structure definitions.
				dataBlob = P21Data.StructureToByteArray(cmdType24h);
				
				return LANRAVANResult.SUCCESS;
			}
			catch (Exception exception)
			{
				log.Error("Unable to generate CommandType24h packet", exception);
				return LANRAVANResult.FAILED;
			}
		}
		
		/// <summary>
		/// A helper method to generate CommandType26h.
		/// </summary>
        /// <param name="pluginPropertiesDictionary">The dictionary of plugin properties for FeatureType Platform Recovery.</param>
		/// <param name="dataBlob">An out field to obtain the value of dataBlob.</param>
		/// <returns>LANRAVANResult with the results from the call to do the work.</returns>
		private LANRAVANResult Generate26hPacket(Dictionary<string, dynamic> pluginPropertiesDictionary, out byte[] dataBlob)
		{
			dataBlob = null;
			
			try
			{
				P21Utils tempP21Utilities = new P21Utils(m_MIKSCCM);
				CommandType26h cmdType26h = new CommandType26h();
				
				string strCommandCounter;
				LANRAVANResult result = tempP21Utilities.UpdateP21CommandCounter(out strCommandCounter);
				if (result != LANRAVANResult.SUCCESS)
				{
					return result;
				}
				
				byte[] rawCommandCounter = BitConverter.GetBytes(Convert.ToUInt32(strCommandCounter));
				// Without DayOfTheWeek the packet carries INVALID_DAY. A supplied value goes
				// through Convert.ToByte and is cast to the enum without range checking, so 9 is
				// stored as 9.
				PRDayOfTheWeek dayOfTheWeek = PRDayOfTheWeek.INVALID_DAY;
                if (pluginPropertiesDictionary.ContainsKey("DayOfTheWeek"))
                {
                    dayOfTheWeek = (PRDayOfTheWeek) Convert.ToByte(pluginPropertiesDictionary["DayOfTheWeek"]);
                }
                // Hour and minute default to "0". A stored value must be assignable to string;
                // non-numeric text or a number above 255 makes Convert.ToByte throw, returning
                // FAILED. Values such as 25 or 61 pass through unchanged.
                string stringHour = "0";
                if (pluginPropertiesDictionary.ContainsKey("Hour"))
                {
                    stringHour = pluginPropertiesDictionary["Hour"];
				}
				byte hour = Convert.ToByte(stringHour);
                string stringMinute = "0";
                if (pluginPropertiesDictionary.ContainsKey("Minute"))
                {
                    stringMinute = pluginPropertiesDictionary["Minute"];
                }
                byte minute = Convert.ToByte(stringMinute);
				
				cmdType26h.osRecoveryCounter = rawCommandCounter;
				cmdType26h.dayOfTheWeek = (byte)dayOfTheWeek;
				cmdType26h.hour = hour;
				cmdType26h.minute = minute;
				// Every schedule carries the fixed windowsSize of 60.
				cmdType26h.windowsSize = 60;
				
				// Serialized from the CommandType26h structure; the counter bytes come first in
				// the assigned fields.
				dataBlob = P21Data.StructureToByteArray(cmdType26h);
				
				return LANRAVANResult.SUCCESS;
			}
			catch (Exception exception)
			{
				log.Error("Unable to generate CommandType26h packet", exception);
				return LANRAVANResult.FAILED;
			}
		}
		
		/// <summary>
		/// A helper method to generate CommandType23h.
		/// </summary>
		/// <param name="prProvisionType">Defines the type of provision to be removed.</param>
		/// <param name="dataBlob">An out field to obtain the value of dataBlob.</param>
		/// <returns>LANRAVANResult with the results from the call to do the work.</returns>
		private LANRAVANResult Generate23hPacket(byte prProvisionType, out byte[] dataBlob)
		{
			dataBlob = null;
			
			try
			{
				P21Utils tempP21Utilities = new P21Utils(m_MIKSCCM);
				CommandType23h cmdType23h = new CommandType23h();
				
				string strCommandCounter;
				LANRAVANResult result = tempP21Utilities.UpdateP21CommandCounter(out strCommandCounter);
				if (result != LANRAVANResult.SUCCESS)
				{
					return result;
				}
				
				// Same unsigned 4-byte counter encoding as the 20h, 21h and 26h packets; a counter
				// beyond the UInt32 range throws and returns FAILED.
				byte[] rawCommandCounter = BitConverter.GetBytes(Convert.ToUInt32(strCommandCounter));
				
				cmdType23h.osRecoveryCounter = rawCommandCounter;
				// Convert.ToByte on a byte returns it unchanged, so 0x1F is stored as 0x1F and
				// 0x10 as 0x10.
				cmdType23h.provisionType = Convert.ToByte(prProvisionType);
				
				// A failure in serialization is caught below and returned as FAILED with dataBlob
				// left null.
				dataBlob = P21Data.StructureToByteArray(cmdType23h);
				return LANRAVANResult.SUCCESS;
			}
			catch (Exception exception)
			{
				log.Error("Unable to generate CommandType23h packet", exception);
				return LANRAVANResult.FAILED;
			}
		}
    }
}
