/*
 * Turns a plugin property dictionary into compliance settings for a firmware signing-key policy,
 * one PluginComplianceData per property, and hands the set to AddDataToCIPropertiesDictionary.
 * Most properties get a discovery script that just echoes their value. A P21CommandType entry is
 * routed to a provision, update or deprovision handler. Each handler goes through
 * GenerateP21DataBlob, which calls UpdateP21CommandCounter to get the counter value, builds a
 * counter-and-modulus blob, signs it through P21Utils and wraps the parameters in a SIAM exec XML.
 * That XML and a SIAM get XML for the "Provisioned" resource are passed to the PS generator, which
 * must be initialised before any property is handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Management;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using IXVEVO.Server.LANRAVAN.Common;

namespace IXVEVO.Server.LANRAVAN.SDK.Plugins
{
    internal class P21ProvisionPlugin : LANRAVANPlugin
    {
        /// <summary>
        /// Only fills the provider table; featureType, the script template names and the password
        /// attribute name keep whatever values the base constructor gives them.
        /// </summary>
        public P21ProvisionPlugin()
            : base()
        {
            FillProviderInfo();
        }

        /// <summary>
        /// Sets the feature type before SetPluginName, because the plugin name is derived from it.
        /// </summary>
        public P21ProvisionPlugin(MIKSCCM lanravanSCCM, string sBaselineName = "")
            : base(lanravanSCCM, sBaselineName)
        {
            featureType = FeatureType.P21_PROVISION_POLICY;
            SetPluginName(featureType, sBaselineName);
            sPluginDescription = "LANRAVAN P21 Provision Policy";
            sProgressMessageSubString = "P21 Provision Policy";
            sTemplateResourceNameDiscoveryScript = String.Format("{0}.Scripts.Templates.P21Provision-Discovery.ps1", typeof(LANRAVANPlugin).Namespace);
            sTemplateResourceNameRemediationScript = String.Format("{0}.Scripts.Templates.P21Provision-Remediation.ps1", typeof(LANRAVANPlugin).Namespace);
            FillProviderInfo();
            // Key under which the plain-text firmware password is read from the property
            // dictionary; InitializeCISettingsDictionary fails when the key is absent.
            sPasswordAttributeName = "withPasswordPlainText";
            // Registers FeatureType, PolicyGUID and PolicyVersion, which
            // InitializeCISettingsDictionary adds to the dictionary itself, and P21MethodInvoker,
            // the key it uses for the remediation setting.
            addOnPluginPropertiesStoreList.Add("FeatureType", 1);
            addOnPluginPropertiesStoreList.Add("PolicyGUID", 1);
            addOnPluginPropertiesStoreList.Add("PolicyVersion", 1);
            addOnPluginPropertiesStoreList.Add("P21MethodInvoker", 1);
        }
        /// <summary>
        /// Both constructors call this, and Dictionary.Add throws on a duplicate key, so a repeated
        /// call is logged here instead of aborting construction.
        /// </summary>
        public override void FillProviderInfo()
        {
            try
            {
                providerInfoDictionary.Add("SW_HPHEPCore", new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "SW_HPHEPCore", "exec"));
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
            }

        }
        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, dynamic> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
        {
            // The generator is created once and reused; a positive return code from its
            // initialisation fails the whole call before any setting is built.
            if (psGenerator == null)
            {
                psGenerator = new PSGenerator(this);
                int rc = psGenerator.InitializePSGenerator();
                if (rc > 0)
                {
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.FAILED;
                }
            }
            if (!pluginPropertiesDictionary.ContainsKey("FeatureType"))
            {
                pluginPropertiesDictionary.Add("FeatureType", GetPluginName(featureType));
            }
            bool unmanage = IsPluginUnmanaged(pluginPropertiesDictionary);
            // An empty GUID means a new policy. The version starts at "1" or is bumped from the
            // one passed in, e.g. "3" becomes "4"; a non-numeric version makes int.Parse throw.
            if (policyGUID == "")
            {
                policyGUID = pluginPropertiesDictionary.ContainsKey("PolicyGUID") ? Convert.ToString(pluginPropertiesDictionary["PolicyGUID"]) : Guid.NewGuid().ToString();
            }
            if (policyVersion == "")
            {
                policyVersion = "1";
            }
            else
            {
                int version = int.Parse(policyVersion);
                version++;
                policyVersion = version.ToString();
            }
            // A PolicyGUID already in the dictionary is kept over the argument, while
            // PolicyVersion is always overwritten with the computed value.
            if (!pluginPropertiesDictionary.ContainsKey("PolicyGUID"))
            {
                pluginPropertiesDictionary.Add("PolicyGUID", policyGUID);
            }
            if (!pluginPropertiesDictionary.ContainsKey("PolicyVersion"))
            {
                pluginPropertiesDictionary.Add("PolicyVersion", policyVersion);
            }
            else
            {
                pluginPropertiesDictionary["PolicyVersion"] = policyVersion;
            }
            string plainTextPassword = "";
            // The key must exist but its value may be empty; update and deprovision then leave out
            // the password parameter, while initial provision always sends it.
            if (pluginPropertiesDictionary.ContainsKey(sPasswordAttributeName))
            {
                plainTextPassword = pluginPropertiesDictionary[sPasswordAttributeName];
            }
            else
            {
                log.Error("BIOS Password missing from plugin dictionary");
                return ReturnType.FAILED;
            }
            Dictionary<string, PluginComplianceData> ciSettingsDictionary = new Dictionary<string, PluginComplianceData>();
            foreach (KeyValuePair<string, dynamic> pair in pluginPropertiesDictionary)
            {
                string sMethodName = pair.Key;
                dynamic sMethodValue = pair.Value;
                // Always the string "False"; it is passed on to the remediation generator
                // unchanged.
                string strPathInfo = false.ToString();
                if (pluginPropertiesIgnoreList.ContainsKey(sMethodName))
                {
                    continue;
                }
                ProviderInfo providerInfo = null;
                // The loop stops at the first entry, so only one provider is ever used;
                // FillProviderInfo adds exactly one.
                foreach (KeyValuePair<string, ProviderInfo> kv in providerInfoDictionary)
                {
                    providerInfo = kv.Value;
                    break;
                }
                if (providerInfo == null)
                {
                    log.Error("Unable to retrieve the provider information");
                    return ReturnType.FAILED;
                }
                string sPluginSettingAsXml = "";
                string encodedScripts = "";
                // The single | makes an unmanaged policy send every property, P21CommandType
                // included, down this echo-only branch, so no counter update, signing or
                // remediation script happens then.
                if ((sMethodName.Equals("FeatureType") || sMethodName.Equals("Unmanage")) | unmanage)
                {
                    string sPluginSettingAsPowerShell = string.Format("Write-Host \"{0}\"", sMethodValue);
                    string discoPSScript1 = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                    ciSettingsDictionary.Add(sMethodName, new PluginComplianceData(sMethodName, sMethodValue, sPluginSettingAsPowerShell, discoPSScript1));
                }
                else if (sMethodName.Equals("P21CommandType"))
                {
                    string sPluginSettingAsPowerShell = string.Format("Write-Host \"{0}\"", sMethodValue);
                    string discoPSScript1 = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                    ciSettingsDictionary.Add(sMethodName, new PluginComplianceData(sMethodName, sMethodValue, sPluginSettingAsPowerShell, discoPSScript1));
                    // The value is checked by its runtime type name; a P21CommandType of any other
                    // type, such as a string, is logged as an invalid command and fails the call.
                    if (sMethodValue.GetType().Name.Equals("P21Commands"))
                    {
                        LANRAVANSiamXml lanravanSiamXml;
                        string sResourceType;
                        switch ((P21Commands)sMethodValue)
                        {
                            case P21Commands.INITIAL_PROVISION:
                                LANRAVANResult lanravanResult = HandleInitialP21Provision(plainTextPassword, out lanravanSiamXml);
                                if (lanravanResult != LANRAVANResult.SUCCESS)
                                {
                                    return ReturnType.FAILED;
                                }
                                // Renaming the key makes the remediation entry added after the
                                // switch distinct from the P21CommandType entry already added, so
                                // both entries coexist without a duplicate-key exception.
                                sMethodName = "P21MethodInvoker";
                                sMethodValue = "Initial Provision";
                                encodedScripts = FormatXMLString(lanravanSiamXml.GetXMLString());
                                break;
                            case P21Commands.UPDATE_PROVISION:
                                lanravanResult = HandleUpdateP21Provision(plainTextPassword, out lanravanSiamXml);
                                if (lanravanResult != LANRAVANResult.SUCCESS)
                                {
                                    return ReturnType.FAILED;
                                }
                                sMethodName = "P21MethodInvoker";
                                sMethodValue = "Update Provision";
                                encodedScripts = FormatXMLString(lanravanSiamXml.GetXMLString());
                                break;
                            case P21Commands.DE_PROVISION:
                                try
                                {
                                    lanravanResult = HandleP21Deprovision(plainTextPassword, out lanravanSiamXml);
                                    if (lanravanResult != LANRAVANResult.SUCCESS)
                                    {
                                        return ReturnType.FAILED;
                                    }
                                }
                                catch (LANRAVANCertificateFetchException ex)
                                {
                                    throw ex;
                                }
                                sMethodName = "P21MethodInvoker";
                                sMethodValue = "De-Provision";
                                encodedScripts = FormatXMLString(lanravanSiamXml.GetXMLString());
                                break;
                            // An unlisted command skips the remediation entry; only the echo entry
                            // for P21CommandType remains.
                            default:
                                continue;
                        }
                        // The exec XML has already been captured in encodedScripts, so the
                        // variable is reused for the get query that becomes the setting XML.
                        lanravanSiamXml = new LANRAVANSiamXml();
                        sResourceType = "Provisioned";
                        lanravanSiamXml.CreateSiamGetXml(sResourceType);
                        sPluginSettingAsXml = FormatXMLString(lanravanSiamXml.GetXMLString());
                        // The reported value is fixed as "Non-Compliant" for every command.
                        sPluginSettingAsPowerShell = string.Format("Write-Host \"Non-Compliant\"");
                        // The generated script replaces encodedScripts, taking the formatted exec
                        // XML as one of its inputs.
                        encodedScripts = psGenerator.GeneratePSRemediationContent(featureType, sPluginName, providerInfo, sPluginSettingAsXml, encodedScripts, sMethodName, sMethodValue, strPathInfo, policyGUID, policyVersion);
                        ciSettingsDictionary.Add(sMethodName, new PluginComplianceData(sMethodName, sMethodValue, sPluginSettingAsPowerShell, encodedScripts));
                    }
                    else
                    {
                        log.Error("Invalid command");
                        return ReturnType.FAILED;
                    }
                }
                else
                {
                    // Only an empty string is replaced; a non-string value compares unequal to ""
                    // and is echoed as is.
                    if (sMethodValue.Equals(""))
                    {
                        sMethodValue = "NULL";
                    }
                    string sPluginSettingAsPowerShell = string.Format("Write-Host \"{0}\"", sMethodValue);
                    string discoPSScript1 = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                    ciSettingsDictionary.Add(sMethodName, new PluginComplianceData(sMethodName, sMethodValue, sPluginSettingAsPowerShell, discoPSScript1));
                }
            }
            return AddDataToCIPropertiesDictionary(ciSettingsDictionary);
        }

        /// <summary>
        /// Sends the key-exchange certificate, the signed data blob and the password. The out XML
        /// stays null only when there is no SCCM connection; on later failures it is a partly built
        /// object that the caller does not use.
        /// </summary>
        private LANRAVANResult HandleInitialP21Provision(string plainTextPassword, out LANRAVANSiamXml lanravanSiamXmlExec)
        {
            lanravanSiamXmlExec = null;
            
            if (m_MIKSCCM == null)
            {
                log.Error("SCCM Connection object is not present");
                return LANRAVANResult.FAILED_TO_CONNECT_WITH_SCCM_SERVER;
            }

            lanravanSiamXmlExec = new LANRAVANSiamXml();

            P21Utils p21UtilsObj = new P21Utils(m_MIKSCCM);
            byte[] kekCertData;

            LANRAVANResult lanravanResult = p21UtilsObj.RetrieveP21Certificate(P21Data.sP21CertificateKEKey, out kekCertData);

            if (lanravanResult != LANRAVANResult.SUCCESS)
            {
                return lanravanResult;
            }
            
            // Re-exporting yields DER-encoded certificate bytes, which are Base64-encoded for the
            // XML parameter.
            X509Certificate p21KEK = new X509Certificate(kekCertData);
            byte[] p21data = p21KEK.Export(X509ContentType.Cert);
            string kekValue = Convert.ToBase64String(p21data);

            byte[] dataBlob;
            // Passing false puts the current signing-key modulus into the blob.
            lanravanResult = GenerateP21DataBlob(false, out dataBlob);
            if (lanravanResult != LANRAVANResult.SUCCESS)
            {
                return lanravanResult;
            }

            string dataValue = Convert.ToBase64String(dataBlob);

            byte[] signature;
            // The signature covers exactly the same bytes as the "data" parameter, so the blob
            // must not be changed after this call.
            lanravanResult = p21UtilsObj.SignP21Data(P21Data.sP21CertificateKEKey, dataBlob, out signature);
            if (lanravanResult != LANRAVANResult.SUCCESS)
            {
                return lanravanResult;
            }

            string signValue = Convert.ToBase64String(signature);

            string sPluginName = "set-blackjack-initial-provision";
            lanravanSiamXmlExec.CreateSiamExecXml(sPluginName);
            lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("kek", kekValue);
            lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("data", dataValue);
            lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("sign", signValue);
            lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("password", plainTextPassword);

            return LANRAVANResult.SUCCESS;
        }

        /// <summary>
        /// Unlike initial provision it sends no "kek" parameter, only the newly built data blob and
        /// its signature.
        /// </summary>
        private LANRAVANResult HandleUpdateP21Provision(string plainTextPassword, out LANRAVANSiamXml lanravanSiamXmlExec)
        {
            lanravanSiamXmlExec = null;

            if (m_MIKSCCM == null)
            {
                log.Error("SCCM Connection object is not present");
                return LANRAVANResult.FAILED_TO_CONNECT_WITH_SCCM_SERVER;
            }

            lanravanSiamXmlExec = new LANRAVANSiamXml();

            P21Utils p21UtilsObj = new P21Utils(m_MIKSCCM);
            
            byte[] dataBlob;
            LANRAVANResult lanravanResult = GenerateP21DataBlob(false, out dataBlob); 
            if (lanravanResult != LANRAVANResult.SUCCESS)
            {
                return lanravanResult;
            }

            string dataValue = Convert.ToBase64String(dataBlob);

            byte[] signature;
            lanravanResult = p21UtilsObj.SignP21Data(P21Data.sP21CertificateKEKey, dataBlob, out signature);
            if (lanravanResult != LANRAVANResult.SUCCESS)
            {
                return lanravanResult;
            }

            string signValue = Convert.ToBase64String(signature);

            string sPluginName = "set-blackjack-update-provision";
            lanravanSiamXmlExec.CreateSiamExecXml(sPluginName);
            lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("data", dataValue);
            lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("sign", signValue);

            // The password parameter is omitted when the password is empty rather than sent empty.
            if (!plainTextPassword.Equals(""))
            {
                lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("password", plainTextPassword);
            }

            return LANRAVANResult.SUCCESS;
        }

        /// <summary>
        /// Builds the blob with a zeroed modulus and signs it with the same key-exchange
        /// certificate as the other handlers.
        /// </summary>
        private LANRAVANResult HandleP21Deprovision(string plainTextPassword, out LANRAVANSiamXml lanravanSiamXmlExec)
        {
            lanravanSiamXmlExec = null;

            if (m_MIKSCCM == null)
            {
                log.Error("SCCM Connection object is not present");
                return LANRAVANResult.FAILED_TO_CONNECT_WITH_SCCM_SERVER;
            }

            lanravanSiamXmlExec = new LANRAVANSiamXml();

            P21Utils p21UtilsObj = new P21Utils(m_MIKSCCM);

            byte[] dataBlob;
            // Passing true skips the signing-key lookup so the blob carries an all-zero modulus.
            LANRAVANResult lanravanResult = GenerateP21DataBlob(true, out dataBlob);
            if (lanravanResult != LANRAVANResult.SUCCESS)
            {
                return lanravanResult;
            }

            string dataValue = Convert.ToBase64String(dataBlob);

            byte[] signature;
            try
            {
                lanravanResult = p21UtilsObj.SignP21Data(P21Data.sP21CertificateKEKey, dataBlob, out signature);
                if (lanravanResult != LANRAVANResult.SUCCESS)
                {
                    return lanravanResult;
                }
            }
            catch (LANRAVANCertificateFetchException ex)
            {
                throw ex;
            }

            string signValue = Convert.ToBase64String(signature);

            string sPluginName = "set-blackjack-deprovision";
            lanravanSiamXmlExec.CreateSiamExecXml(sPluginName);
            lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("data", dataValue);
            lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("sign", signValue);

            if (!plainTextPassword.Equals(""))
            {
                lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("password", plainTextPassword);
            }

            return LANRAVANResult.SUCCESS;
        }

        /// <summary>
        /// Builds the blob that the handlers both send and sign. The counter is fetched first, so a
        /// counter failure returns before the signing-key certificate is read. With resetSignKey
        /// set, no certificate is needed at all.
        /// </summary>
        private LANRAVANResult GenerateP21DataBlob(bool resetSignKey, out byte[] dataBlob)
        {
            dataBlob = null;
            // A new P21Utils is created here as well, separate from the one the calling handler
            // uses for signing.
            P21Utils p21UtilsObj = new P21Utils(m_MIKSCCM);
            CommandType12h cmdTypeInfo = new CommandType12h();

            string p21Counter;
            LANRAVANResult lanravanResult = p21UtilsObj.UpdateP21CommandCounter(out p21Counter);
            if (lanravanResult != LANRAVANResult.SUCCESS)
            {
                return lanravanResult;
            }
            
            // The counter string is parsed to Int32 and split into four bytes in machine byte
            // order, e.g. "5" becomes 05 00 00 00 on little-endian hardware; a non-numeric counter
            // makes Convert.ToInt32 throw.
            byte[] p21CounterData = System.BitConverter.GetBytes(Convert.ToInt32(p21Counter));

            byte[] publicKeyModulus;
            if (!resetSignKey)
            {
                lanravanResult = p21UtilsObj.GetPublicKeyModulus(P21Data.sP21CertificateSKKey, out publicKeyModulus);
                if (lanravanResult != LANRAVANResult.SUCCESS)
                {
                    return lanravanResult;
                }
            }
            else
            {
                // 256 zero bytes, i.e. 2048 bits, in place of the modulus.
                publicKeyModulus = new byte[256];
            }
            cmdTypeInfo.p21Counter = p21CounterData;
            cmdTypeInfo.p21SignPublicKeyModulus = publicKeyModulus;
            // The two fields are serialised together into the single byte array that is later
            // Base64-encoded and signed.
            dataBlob = P21Data.StructureToByteArray(cmdTypeInfo);
            
            return LANRAVANResult.SUCCESS; 
        }
    }
}
