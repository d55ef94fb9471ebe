/*
 * Turns a dictionary of plugin properties into compliance entries, each holding a discovery script
 * and a remediation script. Most properties just echo their value and do nothing when remediated.
 * HEPEnabled also adds a HEPMethodInvoker entry whose remediation script carries signed command
 * packets: provision plus configure when the value is "Enabled", deprovision otherwise. Each
 * packet builder advances the shared command counter before serializing its structure. The counter
 * is then read back and passed to the script generator.
 */
using IXVEVO.Server.LANRAVAN.Common;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace IXVEVO.Server.LANRAVAN.SDK.Plugins
{
    /// <summary>
    /// Plugin for the HEP_POLICY feature type. The inherited dictionaries and lists it fills here
    /// are what InitializeCISettingsDictionary later reads.
    /// </summary>
    class HEPPlugin : LANRAVANPlugin
    {
        /// <summary>
        /// Only registers the provider, leaving featureType, the name, the description and the
        /// script templates at their inherited defaults.
        /// </summary>
        public HEPPlugin()
        {
            FillProviderInfo();
        }

        /// <summary>
        /// The settings are set before FillProviderInfo, and the store list is filled last.
        /// </summary>
        public HEPPlugin(MIKSCCM lanravanSCCM, string sBaselineName = "")
            : base(lanravanSCCM, sBaselineName)
        {
            featureType = FeatureType.HEP_POLICY;
            SetPluginName(featureType, sBaselineName);

            sPluginDescription = "LANRAVAN HEP Policy";
            sProgressMessageSubString = "HEP Policy";

            // Resources are looked up under LANRAVANPlugin's namespace, so for a namespace "X" the
            // discovery template is "X.Scripts.Templates.HEP-Discovery.ps1".
            sTemplateResourceNameDiscoveryScript = String.Format("{0}.Scripts.Templates.HEP-Discovery.ps1", typeof(LANRAVANPlugin).Namespace);
            sTemplateResourceNameRemediationScript = String.Format("{0}.Scripts.Templates.HEP-Remediation.ps1", typeof(LANRAVANPlugin).Namespace);

            FillProviderInfo();

            // Property key that Generate03hPacket reads to decide whether the WITH-PASSWORD flag
            // is set.
            sPasswordAttributeName = "withPasswordPlainText";

            // Adding a key twice to a Dictionary throws, so each of these names must be absent
            // from the list before this constructor runs.
            addOnPluginPropertiesStoreList.Add("FeatureType", 0x01);
            addOnPluginPropertiesStoreList.Add("PolicyGUID", 0x01);
            addOnPluginPropertiesStoreList.Add("PolicyVersion", 0x01);
            addOnPluginPropertiesStoreList.Add("HEPMethodInvoker", 0x01);
        }

        /// <summary>
        /// Registers the single provider whose entry InitializeCISettingsDictionary later picks.
        /// </summary>
        public override void FillProviderInfo()
        {
            try
            {
                // Both constructors call this, so a second call can meet an existing key;
                // Dictionary.Add then throws and the catch only logs it, leaving the first entry
                // in place.
                providerInfoDictionary.Add("SW_HPHepAgent", new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "SW_HPHepAgent", "exec"));
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
            }
        }

        /// <summary>
        /// Returns FAILURE if the script generator cannot start, if no provider is registered, or
        /// if any packet cannot be built; otherwise it returns the result of
        /// AddDataToCIPropertiesDictionary.
        /// </summary>
        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary,
                                                                  string policyGUID = "", string policyVersion = "")
        {
            // The generator is created once and reused on later calls; an InitializePSGenerator
            // result above zero counts as failure.
            if (psGenerator == null)
            {
                psGenerator = new PSGenerator(this);
                int rc = psGenerator.InitializePSGenerator();
                if (rc > 0)
                {
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.FAILURE;
                }
            }

            // Added before IsPluginUnmanaged runs and before the loop, so FeatureType always gets
            // its own echo entry.
            if (!pluginPropertiesDictionary.ContainsKey(("FeatureType")))
            {
                pluginPropertiesDictionary.Add("FeatureType", LANRAVANPlugin.GetPluginName(featureType));
            }
            // When this is true, every property takes the plain echo branch, so no packets are
            // built and the counter is not advanced.
            bool bIsUnmanagedCall = IsPluginUnmanaged(pluginPropertiesDictionary);

            // An empty GUID takes the one already stored in the dictionary, or else a fresh one.
            if (policyGUID == "")
            {
                policyGUID = pluginPropertiesDictionary.ContainsKey("PolicyGUID") ? Convert.ToString(pluginPropertiesDictionary["PolicyGUID"]) : Guid.NewGuid().ToString();
            }

            // The version passed in is the previous one: "" becomes "1" and "3" becomes "4".
            if (policyVersion == "")
            {
                policyVersion = "1";
            }
            else
            {
                // A non-numeric version makes Int32.Parse throw, and no handler in this method
                // catches it.
                int n = Int32.Parse(policyVersion);
                n++;
                policyVersion = n.ToString();
            }

            if (!pluginPropertiesDictionary.ContainsKey(("PolicyGUID")))
            {
                pluginPropertiesDictionary.Add("PolicyGUID", policyGUID);
            }

            if (!pluginPropertiesDictionary.ContainsKey(("PolicyVersion")))
            {
                pluginPropertiesDictionary.Add("PolicyVersion", policyVersion);
            }
            else
            {
                // Overwritten so that the incremented version replaces any value the caller
                // stored.
                pluginPropertiesDictionary["PolicyVersion"] = policyVersion;
            }

            Dictionary<string, PluginComplianceData> pluginCIPropertiesDictionary = new Dictionary<string, PluginComplianceData>();
            foreach (KeyValuePair<string, object> pair in pluginPropertiesDictionary)
            {
                string parameterName = pair.Key;
                dynamic parameterValue = pair.Value;
                // Always the string "False"; it is passed to the remediation generator for the
                // invoker entry.
                string isCompliant = false.ToString();

                if (pluginPropertiesIgnoreList.ContainsKey(parameterName))
                {
                    continue;
                }

                ProviderInfo providerInformation = null;
                // Takes whichever entry the dictionary yields first and stops; with only the
                // provider from FillProviderInfo registered, that is SW_HPHepAgent.
                foreach (var item in providerInfoDictionary)
                {
                    providerInformation = item.Value;
                    break;
                }

                if (providerInformation == null)
                {
                    log.Error("Unable to retrieve the provider information");
                    return ReturnType.FAILURE;
                }

                // SIAM Get Xml Generation
                LANRAVANSiamXml encodingSiamXml = new LANRAVANSiamXml();
                encodingSiamXml.CreateSiamGetXml(parameterName);

                // Base64 & SIAM Get Xml Conversion
                string base64 = FormatXMLString(encodingSiamXml.GetXMLString());

                // Read Content Placeholder
                string readContent = "";

                if (parameterName.Equals("FeatureType") || parameterName.Equals("Unmanage") || bIsUnmanagedCall)
                {
                    // Execute Content Placeholder
                    readContent = string.Format("Write-Host \"{0}\"", parameterValue);

                    // Write Content Placeholder
                    string writeContent = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";

                    // Populate CI Compliance Dictionary for 'FEATURE TYPE' and 'UNMANAGE / MANAGE' 
                    pluginCIPropertiesDictionary.Add(parameterName, new PluginComplianceData(parameterName, parameterValue, readContent, writeContent));
                }
                else if (parameterName.Equals("HEPEnabled"))
                {
                    // Execute Content Placeholder
                    readContent = string.Format("Write-Host \"{0}\"", parameterValue);

                    // Write Content Placeholder
                    string writeContent = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";

                    // Populate CI Compliance Dictionary for 'HEP ENABLED'
                    pluginCIPropertiesDictionary.Add(parameterName, new PluginComplianceData(parameterName, parameterValue, readContent, writeContent));

                    // Provision must succeed before configure runs, and both write into the same
                    // encodingSiamXmlExec, whose final XML becomes base64Exec.
                    if (parameterValue.Equals("Enabled"))
                    {
                        // Replace P21 Commands with HEP PlugIn Commands
                        LANRAVANSiamXml encodingSiamXmlExec = new LANRAVANSiamXml();

                        // HEP Provision Method
                        LANRAVANResult rc = HandleHEPProvision(pluginPropertiesDictionary, ref encodingSiamXmlExec);
                        // An early return skips AddDataToCIPropertiesDictionary, so none of the
                        // entries built so far are stored.
                        if (rc != LANRAVANResult.SUCCESS)
                        {
                            return ReturnType.FAILURE;
                        }

                        // HEP Configure Method
                        rc = HandleHEPConfigure(pluginPropertiesDictionary, ref encodingSiamXmlExec);
                        if (rc != LANRAVANResult.SUCCESS)
                        {
                            return ReturnType.FAILURE;
                        }

                        // Retrieve P21 Command Counter for POST
                        P21Utils p21Utils = new P21Utils(m_MIKSCCM);
                        // The "0" is only an initial value; the out parameter always replaces it.
                        string hepCommandCounter = "0";
                        // Read after the packet builders have each called UpdateP21CommandCounter
                        // (twice on this path), so the value passed on reflects those updates.
                        p21Utils.RetrieveP21CommandCounter(out hepCommandCounter);

                        // Reused as the key of a second entry, so one HEPEnabled property yields
                        // two compliance entries.
                        parameterName = "HEPMethodInvoker";

                        // The get XML in base64 and this exec XML are both embedded in the
                        // remediation script.
                        string base64Exec = FormatXMLString(encodingSiamXmlExec.GetXMLString());

                        // A fixed Non-Compliant result means the remediation script is always
                        // triggered.
                        readContent = string.Format("Write-Host \"Non-Compliant\"");
                        // Passes the provider, both XML payloads, the policy GUID and version, and
                        // the counter so that the generated script can carry out the signed exec
                        // call.
                        writeContent = psGenerator.GeneratePSRemediationContent(featureType, sPluginName, providerInformation, base64, base64Exec, parameterName, parameterValue, isCompliant, policyGUID, policyVersion, hepCommandCounter);
                        pluginCIPropertiesDictionary.Add(parameterName, new PluginComplianceData(parameterName, parameterValue, readContent, writeContent));
                    }
                    else
                    {
                        // Replace P21 Commands with HEP PlugIn Commands
                        LANRAVANSiamXml encodingSiamXmlExec = new LANRAVANSiamXml();

                        // HEP Deprovision Method
                        LANRAVANResult rc = HandleHEPDeprovision(pluginPropertiesDictionary, ref encodingSiamXmlExec);
                        // Returns before the invoker entry is created, so a failed deprovision
                        // packet adds nothing for this property.
                        if (rc != LANRAVANResult.SUCCESS)
                        {
                            return ReturnType.FAILURE;
                        }

                        // Retrieve P21 Command Counter for POST
                        P21Utils p21Utils = new P21Utils(m_MIKSCCM);
                        // On the deprovision path only Generate04hPacket has advanced the counter
                        // before it is read here.
                        string hepCommandCounter = "0";
                        p21Utils.RetrieveP21CommandCounter(out hepCommandCounter);

                        // Same key as on the enabled path, so the script generator receives the
                        // same parameter name in both cases.
                        parameterName = "HEPMethodInvoker";

                        string base64Exec = FormatXMLString(encodingSiamXmlExec.GetXMLString());

                        // Like the enabled path, the invoker is always reported as Non-Compliant,
                        // so its remediation runs.
                        readContent = string.Format("Write-Host \"Non-Compliant\"");
                        writeContent = psGenerator.GeneratePSRemediationContent(featureType, sPluginName, providerInformation, base64, base64Exec, parameterName, parameterValue, isCompliant, policyGUID, policyVersion, hepCommandCounter);
                        pluginCIPropertiesDictionary.Add(parameterName, new PluginComplianceData(parameterName, parameterValue, readContent, writeContent));
                    }
                }
                else if (parameterName.Equals("Manifest"))
                {
                    // Base64 keeps quotes and line breaks in the manifest out of the Write-Host
                    // string; for example "ab" becomes "YWI=", and the encoded form is also stored
                    // as the expected value.
                    string parameterValueBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(parameterValue));
                    readContent = string.Format("Write-Host \"{0}\"", parameterValueBase64);

                    // Write Content Placeholder
                    string writeContent = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";

                    // Populate CI Compliance Dictionary for Specified Parameter
                    pluginCIPropertiesDictionary.Add(parameterName, new PluginComplianceData(parameterName, parameterValueBase64, readContent, writeContent));
                }
                else
                {
                    // Execute Content Placeholder
                    readContent = string.Format("Write-Host \"{0}\"", parameterValue);

                    // Write Content Placeholder
                    string writeContent = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";

                    // Populate CI Compliance Dictionary for Specified Parameter
                    pluginCIPropertiesDictionary.Add(parameterName, new PluginComplianceData(parameterName, parameterValue, readContent, writeContent));
                }
            }
            // Only reached after every property has been handled; the collected entries are handed
            // over in one call.
            return AddDataToCIPropertiesDictionary(pluginCIPropertiesDictionary);
        }

        /// <summary>
        /// Builds one signed "set-hep-provision" exec call with data and sign parameters.
        /// </summary>
        private LANRAVANResult HandleHEPProvision(Dictionary<string, object> pluginPropertiesDictionary, ref LANRAVANSiamXml lanravanSiamXmlExec)
        {
            if (m_MIKSCCM == null)
            {
                return LANRAVANResult.FAILED;
            }

            // Returns FAILED when there is no configuration manager object, before any counter is
            // advanced.
            byte[] dataBlob;
            // Its failure code is passed straight back to the caller.
            LANRAVANResult rc = Generate03hPacket(pluginPropertiesDictionary, out dataBlob);

            if (rc != LANRAVANResult.SUCCESS)
            {
                return rc;
            }

            // The signature covers the raw packet bytes, not their base64 text.
            string data = Convert.ToBase64String(dataBlob);
            byte[] signedData;
            P21Utils p21Utils = new P21Utils(m_MIKSCCM);
            rc = p21Utils.SignP21Data(P21Data.sP21CertificateSKKey, dataBlob, out signedData);
            if (rc != LANRAVANResult.SUCCESS)
            {
                return rc;
            }
            string sign = Convert.ToBase64String(signedData);

            // The name and parameter order written here form the exec XML that the remediation
            // script carries.
            string execMethod = "set-hep-provision";
            lanravanSiamXmlExec.CreateSiamExecXml(execMethod);
            lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("data", data);
            lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("sign", sign);

            return LANRAVANResult.SUCCESS;
        }

        private LANRAVANResult HandleHEPConfigure(Dictionary<string, object> pluginPropertiesDictionary, ref LANRAVANSiamXml lanravanSiamXmlExec)
        {
            if (m_MIKSCCM == null)
            {
                return LANRAVANResult.FAILED;
            }

            byte[] infoBlob;
            byte[] manifestBlob;
            // Yields two buffers: the fixed-size info structure and the compressed manifest.
            LANRAVANResult rc = Generate07hPacket(pluginPropertiesDictionary, out infoBlob, out manifestBlob);

            if (rc != LANRAVANResult.SUCCESS)
            {
                return rc;
            }

            string info = Convert.ToBase64String(infoBlob);
            string data = Convert.ToBase64String(manifestBlob);
            byte[] signedData;
            P21Utils p21Utils = new P21Utils(m_MIKSCCM);
            // Only infoBlob is signed, and it contains the SHA-256 digest of the compressed
            // manifest, so the manifest is covered through that digest.
            rc = p21Utils.SignP21Data(P21Data.sP21CertificateSKKey, infoBlob, out signedData);
            if (rc != LANRAVANResult.SUCCESS)
            {
                return rc;
            }
            string sign = Convert.ToBase64String(signedData);

            string execMethod = "set-hep-configure";
            lanravanSiamXmlExec.CreateSiamExecXml(execMethod);
            lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("info", info);
            lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("data", data);
            lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("sign", sign);

            return LANRAVANResult.SUCCESS;
        }

        private LANRAVANResult HandleHEPDeprovision(Dictionary<string, object> pluginPropertiesDictionary, ref LANRAVANSiamXml lanravanSiamXmlExec)
        {
            if (m_MIKSCCM == null)
            {
                return LANRAVANResult.FAILED;
            }

            string execMethod = "hep-deprovision";
            byte[] dataBlob;
            // Deprovision always sends DEACTIVATE_HEP; the plugin properties are not read.
            HEPCommand command = HEPCommand.DEACTIVATE_HEP;

            // Unlike the other handlers, this builds the packet from the command alone.
            LANRAVANResult rc = Generate04hPacket(command, out dataBlob);
            if (rc != LANRAVANResult.SUCCESS)
            {
                return rc;
            }

            string data = Convert.ToBase64String(dataBlob);
            byte[] signedData;
            P21Utils p21Utils = new P21Utils(m_MIKSCCM);
            p21Utils.SignP21Data(P21Data.sP21CertificateSKKey, dataBlob, out signedData);
            string sign = Convert.ToBase64String(signedData);

            lanravanSiamXmlExec.CreateSiamExecXml(execMethod);
            lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("data", data);
            lanravanSiamXmlExec.CreateSiamExecXmlMethodParameter("sign", sign);

            return LANRAVANResult.SUCCESS;
        }

        private LANRAVANResult Generate03hPacket(Dictionary<string, object> pluginPropertiesDictionary, out byte[] dataBlob)
        {
            dataBlob = null;
            try
            {
                P21Utils p21Utils = new P21Utils(m_MIKSCCM);
                CommandType03h computeCommand = new CommandType03h();
                // Stays empty when the password key is missing, which leaves the flag byte
                // unchanged.
                string passwordPlainText = "";

                if (pluginPropertiesDictionary.ContainsKey(sPasswordAttributeName))
                {
                    // The cast goes through dynamic, so a non-string value fails at run time and
                    // lands in the catch below.
                    passwordPlainText = (dynamic)pluginPropertiesDictionary[sPasswordAttributeName];
                }

                // The counter is advanced before serialization, so each packet built consumes a
                // new value even if a later step fails.
                string hepCommandCounter;
                LANRAVANResult rc = p21Utils.UpdateP21CommandCounter(out hepCommandCounter);

                if (rc != LANRAVANResult.SUCCESS)
                {
                    return rc;
                }

                // A counter string of "5" becomes the four bytes 05 00 00 00 on little-endian
                // hardware; non-numeric text or a negative value throws and returns FAILED.
                byte[] hepCommandCounterBytes = BitConverter.GetBytes(Convert.ToUInt32(hepCommandCounter));
                // Field widths are fixed by the conversions: four bytes for each timeout, two for
                // the restart maximum.
                byte[] hep1stHeartbeatTimeoutBytes = BitConverter.GetBytes(Convert.ToInt32(P21Data.hep1stHeartbeatTimeout));
                byte[] hepHeartbeatTimeoutBytes = BitConverter.GetBytes(Convert.ToInt32(P21Data.hepHeartbeatTimeout));
                // A value outside the Int16 range overflows here and ends in the catch.
                byte[] hepRestartMaxBytes = BitConverter.GetBytes(Convert.ToInt16(P21Data.hepRestartMax));
                byte[] hepForcedShutdownTimeoutBytes = BitConverter.GetBytes(Convert.ToInt32(P21Data.hepForcedShutdownTimeout));

                computeCommand.hepCommandCounter = hepCommandCounterBytes;
                computeCommand.hep1stHeartbeatTimeout = hep1stHeartbeatTimeoutBytes;
                computeCommand.hepHeartbeatTimeout = hepHeartbeatTimeoutBytes;
                computeCommand.hepRestartMax = hepRestartMaxBytes;

                // Bit 0x10 is ORed in when a password is present, so a base value of 0x03 would
                // become 0x13; the other bits of P21Data.hepFlags are copied as they are.
                byte flags = P21Data.hepFlags;
                if (!passwordPlainText.Equals(""))
                {
                    // Set the WITH-PASSWORD flag
                    computeCommand.flags = (byte)(flags | 0x10);
                }
                else
                {
                    computeCommand.flags = flags;
                }
                computeCommand.forcedShutdownTimeout = hepForcedShutdownTimeoutBytes;

                // The structure is serialized field by field into the byte blob that is later
                // signed.
                dataBlob = P21Data.StructureToByteArray(computeCommand);
                return LANRAVANResult.SUCCESS;
            }
            catch (Exception ex)
            {
                log.Error("Unable to generate CommandType03h packet", ex);
                return LANRAVANResult.FAILED;
            }
        }

        private LANRAVANResult Generate07hPacket(Dictionary<string, object> pluginPropertiesDictionary, out byte[] infoBlob, out byte[] manifestBlob)
        {
            infoBlob = null;
            manifestBlob = null;
            try
            {
                P21Utils p21Utils = new P21Utils(m_MIKSCCM);
                CommandType07h computeCommand = new CommandType07h();

                string hepCommandCounter;
                LANRAVANResult rc = p21Utils.UpdateP21CommandCounter(out hepCommandCounter);

                if (rc != LANRAVANResult.SUCCESS)
                {
                    return rc;
                }

                byte[] hepCommandCounterBytes = BitConverter.GetBytes(Convert.ToUInt32(hepCommandCounter));

                // Blob Manipulation
                string hepManifest = "";
                // A missing manifest fails the whole configure step, and with it the enabled path
                // of InitializeCISettingsDictionary.
                if (pluginPropertiesDictionary.ContainsKey("Manifest"))
                {
                    hepManifest = (dynamic)pluginPropertiesDictionary["Manifest"];
                }
                else
                {
                    log.Error("HEP Manifest Data Missing");
                    return LANRAVANResult.FAILED;
                }

                // The size and the digest below are both taken from these compressed bytes, not
                // from the UTF-8 text.
                byte[] hepCompressedManifestBytes = ManifestHelper.CompressManifest(Encoding.UTF8.GetBytes(hepManifest), true);
                // The size field is two bytes, so a compressed manifest over 65535 bytes (say
                // 70000) overflows here and returns FAILED.
                byte[] hepManifestSizeBytes = BitConverter.GetBytes(Convert.ToUInt16(hepCompressedManifestBytes.Length));
                SHA256 sha = SHA256.Create();
                // Produces a 32-byte SHA-256 digest of exactly the bytes sent as the data
                // parameter.
                byte[] hepManifestHashBytes = sha.ComputeHash(hepCompressedManifestBytes);

                computeCommand.hepManifestCounter = hepCommandCounterBytes;
                computeCommand.hepTotalManifestSize = hepManifestSizeBytes;
                computeCommand.hepSHA256ManifestDigest = hepManifestHashBytes;

                infoBlob = P21Data.StructureToByteArray(computeCommand);
                manifestBlob = hepCompressedManifestBytes;
                return LANRAVANResult.SUCCESS;
            }
            catch (Exception ex)
            {
                log.Error("Unable to generate CommandType21h packet", ex);
                return LANRAVANResult.FAILED;
            }
        }

        /// <summary>
        /// Builds the deprovision packet: the advanced counter plus the command code.
        /// </summary>
        private LANRAVANResult Generate04hPacket(HEPCommand command, out byte[] dataBlob)
        {
            dataBlob = null;
            try
            {
                P21Utils p21Utils = new P21Utils(m_MIKSCCM);
                CommandType04h computeCommand = new CommandType04h();

                string hepCommandCounter;
                LANRAVANResult rc = p21Utils.UpdateP21CommandCounter(out hepCommandCounter);

                if (rc != LANRAVANResult.SUCCESS)
                {
                    return rc;
                }

                byte[] hepCommandCounterBytes = BitConverter.GetBytes(Convert.ToUInt32(hepCommandCounter));
                // The enum value is narrowed to two bytes; a value above 65535 would throw and
                // return FAILED.
                byte[] hepCommandBytes = BitConverter.GetBytes(Convert.ToUInt16(command));

                computeCommand.hepCommandCounter = hepCommandCounterBytes;
                computeCommand.hepCommand = hepCommandBytes;

                dataBlob = P21Data.StructureToByteArray(computeCommand);
                return LANRAVANResult.SUCCESS;
            }
            catch (Exception ex)
            {
                log.Error("Unable to generate CommandType03h packet", ex);
                return LANRAVANResult.FAILED;
            }
        }
    }
}
