/*
 * Exposes BIOS setting reads and writes as a singleton WMI management entity. Its static get, put
 * and exec tasks each take an XML request document, decode it into directives with DocumentParser,
 * and return an XML response with one item response per directive. Get items go through
 * evaluateGetOperation to GetBiosSettingValue, which reads through a BiosWmiAdapter and maps
 * native values to alias values. Put items go through evaluatePutOperation to SetBiosSettingValue,
 * which maps alias values back to native ones and writes them. The static
 * AliasValuesToNativeValuesDictionary links the two: boot-order reads fill it, and boot-order
 * writes can only translate values already in it. Exec can run nested put documents and route
 * managed-mode requests, while Reset and FromNativeProperty are separate tasks.
 */
using System;
using System.Security.Principal;
using System.Collections.Generic;
using System.Linq;
using System.Management.Instrumentation;
using System.Reflection;
using System.ComponentModel;

using com.hp.dfm.biosalias;
using com.hp.dfm.bioswmi;
using com.hp.dfm.bioswmimik;
using com.hp.siam.contracts;
using com.hp.siam.models;
using com.hp.siam.core;
using com.hp.siam.utilities;

using System.Runtime.InteropServices;
using System.Management;
using System.Xml.Linq;



namespace com.hp.siam.biosconfig
{
    /// <summary>
    /// Declared as a WMI singleton, so there is one instance and the bind constructor below takes
    /// no key parameters.
    /// </summary>
    [ManagementEntity(Name = "HP_BIOSConfig", Singleton = true)]
    [ManagementQualifier("Description", Value = "HP BIOS Configuration")]
    public class HP_BIOSConfig : SW_ManagedServiceBase, IzGenericSingletonServiceContract
    {
        // Provider item static members
        internal const string name = "HP_BIOSConfigProvider";
        internal const string identifier = "hp-bios-config-provider";
        /// <summary>
        /// Returned as ID and passed to State.Register as the correlation identifier.
        /// </summary>
        internal const string correlationId = "1AEA8D13-F8F7-4F18-A4FE-BFFAFA7AC2BC"; // hp-bios-config-provider ID 
        internal const string publisher = "HP Inc.";

        /// <summary>
        /// These three native names select the boot-order path in both GetBiosSettingValue and
        /// SetBiosSettingValue. On that path a value is a comma-separated device list translated
        /// entry by entry through AliasValuesToNativeValuesDictionary, not a single alias value.
        /// </summary>
        private const string LEGACY_BOOT_ORDER = "Legacy Boot Order"; // OHCI Latest Design Spec
        private const string UEFI_BOOT_ORDER = "UEFI Boot Order";
        private const string HBMA_PRIORITY_LIST = "HBMA Priority List";

        /// <summary>
        /// Process-wide map from an alias device value to its native device value, filled by
        /// getAliasValueCreateDictionary during boot-order reads and consulted by
        /// SetBiosSettingValue during boot-order writes. The code here only adds entries, and an
        /// alias keeps the first native value recorded for it.
        /// </summary>
        internal static Dictionary<string, string> AliasValuesToNativeValuesDictionary = new Dictionary<string, string>() { };

        [ManagementBind]
        public HP_BIOSConfig() : base()
        {
            // WMI calls this bind constructor for each access, so it must stay cheap and
            // repeatable.
            State.logger.tracein();

            // This serves as the runtime constructor, since the installer does not invoke a constructor.
            // Use this to register the instance in the WMI namespace
            this.ID = correlationId;

            // The State.IsRegistered guard makes repeated binds register the provider only once.
            // Registration uses the assembly version and the manifest module's version GUID.
            if (!State.IsRegistered)
            {
                Assembly ai = Assembly.GetExecutingAssembly();
                string v = ai.GetName().Version.ToString();
                Guid g = ai.ManifestModule.ModuleVersionId;
                State.Register(identifier, name, v, publisher, correlationId, g);
            }

            State.logger.traceout();
        }

        #region IzProviderItemIBase Implementation
        [ManagementProbe]
        [ManagementQualifier("Description", Value = "Provider ID")]
        public override string ID { get { return correlationId; } }

        [ManagementProbe]
        [ManagementQualifier("Description", Value = "BIOS Config Provider")]
        public override string Description { get { return name; } }

        [ManagementProbe]
        [ManagementQualifier("Description", Value = "HP Inc.")]
        public override string Publisher { get { return publisher; } }

        /// <summary>
        /// Constant: every setting change is reported as needing a reboot to take effect.
        /// </summary>
        [ManagementProbe]
        [ManagementQualifier("Description", Value = "Reboot Required to apply Settings")]
        public bool RebootRequired { get { return true; } }

        /// <summary>
        /// Read from the executing assembly on every access, so it always matches the loaded
        /// binary.
        /// </summary>
        [ManagementProbe]
        [ManagementQualifier("Description", Value = "Provider version")]
        public string Version { get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); } }
        #endregion

        #region Singleton Synthetic HP_BIOSConfig Member Properties
        /// <summary>
        /// A read passes State.IsManaged straight through. A write is dropped without error unless
        /// State.IsI1Allowed is true at that moment.
        /// </summary>
        [ManagementConfiguration]
        [ManagementQualifier("Description", Value = "Allows user to access and modify managed mode")]
        public bool IsManaged { get { return State.IsManaged; } set { if (State.IsI1Allowed) State.IsManaged = value; } }
        #endregion
	
        #region Helper methods
        //SIAM 2.1 - NEW
        //This function evaluates the fsget operation and calls the respective function
        //to fulfill the request based on the item name
        private static SiamGetItemResponse evaluateGetOperation(SiamGet operation)
        {
            // Only the name VERSION is matched, and only case-insensitively; every other name is
            // treated as a BIOS setting. A nonzero code from the BIOS read is not passed back. The
            // caller gets the generic Unrecognized response instead, without the adapter's subcode
            // or subcodeInfo.
            State.logger.tracein("operation.Name = '{0}'", operation.Name);
            SiamGetItemResponse response = new SiamGetItemResponse();
            switch (operation.Name.ToUpper())
            {
                // Answers Success with no Value and without touching the BIOS.
                case "VERSION":
                    return new SiamGetItemResponse
                    {
                        Code = 0,
                        Name = operation.Name,
                        InterpretAs = "string",
                        Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.Success]
                    };
                // Any other name is read from the BIOS, and only a zero (Success) code returns
                // that response as is.
                default:
                    response = GetBiosSettingValue(operation.Name);
                    State.logger.tracein("Ra Ra.Name = '{0}'", response.Value.ToString());
                    if (response.Code == 0)
                    {
                        return response;
                    }
                    break;
            }

            // Reached only when the BIOS read returned a nonzero code.
            State.logger.verbose("Get item not recognized: " + operation.Name);
            return new SiamGetItemResponse
            {
                Code = (int)ItemDispositionCode.Unrecognized,
                Name = operation.Name,
                Value = "",
                Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.Unrecognized]
            };
        }

        //this method logs the runtime added alias values and their native values.
        public static void DisplayDictionary()
        {
            // Logs every cached alias/native pair at verbose level, so the cache can be checked
            // after each boot-order read.
            State.logger.tracein("DisplayDictionary, start");
            foreach (var item in AliasValuesToNativeValuesDictionary)
            {
                State.logger.verbose("aliasVal = {0} and nativeVal = {1}", item.Key, item.Value);
            }
            State.logger.traceout("DisplayDictionary, end");
        }

        /// <summary>
        /// This api is used to retrive alias value for the passed in native value.eg., For NIC.Slot.1, this api will return NIC.Embedded.1-1-1 as alias value.
        /// for storage device, sNativeValue for this api is set to empty and value is fetched from sorted default settigs values.
        /// </summary>
        private static string getBootOrderDeviceAliasValue(string sAliasName, string sNativeValue)
        {
            // Reverse lookup from a native device ID to its alias value name. The embedded alias
            // file is loaded again on every call, which means once per device in a boot-order
            // list. The result is empty when either argument is empty, the alias file yields null,
            // no setting or device matches, or an exception is caught and logged.
            State.logger.verbose("Alias setting name = '{0}' sNativeValue = '{1}'", sAliasName, sNativeValue);
            string sAliasSettingValue = String.Empty;

            try
            {
                if (sAliasName != string.Empty && sNativeValue != string.Empty)
                {
                    CollectionOf<AliasSetting> aliasSettings = new Builder("").FromEmbeddedAliasFile(false);
                    if (aliasSettings is null)
                    {
                        State.logger.error("Failed in FromEmbeddedAliasFile(), aliasSettings is invalid");
                        return sAliasSettingValue;
                    }
                    // The alias setting name is matched ignoring case, and the first match is
                    // used. The device ID below is matched exactly and is case-sensitive.
                    AliasSetting aliasSetting = aliasSettings.Where(p => string.Compare(p.Name, sAliasName, true) == 0).FirstOrDefault();
                    if (aliasSetting is not null)
                    {
                        bool found = false;
                        // Only the values of the first setting definition are searched. Each
                        // SettingValue lists one or more native device IDs under one alias name.
                        foreach (SettingValue settingValue in aliasSetting.Settings[0].Values)
                        {
                            foreach (string DevID in settingValue.Values)
                            {
                                if (DevID == sNativeValue)
                                {
                                    State.logger.verbose("Found nativeval = '{0}', sNativeValue = '{1}'", DevID, sNativeValue);
                                    found = true;
                                    break;
                                }
                            }
                            // The found flag carries the inner break out to the outer loop, so the
                            // first SettingValue that lists the device wins.
                            if (found)
                            {
                                sAliasSettingValue = settingValue.Name;
                                State.logger.verbose("sAliasSettingValue = '{0}', sNativeValue = '{1}'", sAliasSettingValue, sNativeValue);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                State.logger.verbose($"getBootOrderDeviceAliasValue(), Exception encounterted {e}");
            }
            State.logger.verbose("sAliasSettingValue = '{0}'", sAliasSettingValue);
            return sAliasSettingValue;
        }

        /// <summary>
        /// Turns a native device list into a comma-separated alias list and records each new
        /// alias-to-native pair in the shared dictionary. Each native value is trimmed before
        /// lookup, and values with no alias are dropped, not passed through. Example: for [" A ",
        /// "B", "C"], where A has alias X, C has alias Z and B has none, the result is "X,Z", and
        /// X→A and Z→C are added if those aliases are new.
        /// </summary>
        private static string getAliasValueCreateDictionary(string sSettingName, string[] asValues)
        {
            string sValue = String.Empty;
            try
            {
                foreach (String value in asValues)
                {
                    string strVal = value.Trim();
                    string strAliasVal = getBootOrderDeviceAliasValue(sSettingName, strVal);
                    if (strAliasVal != string.Empty)
                    {
                        // An alias already present keeps its earlier native value, so a later read
                        // that pairs the same alias with a different native value does not update
                        // the cache.
                        if (AliasValuesToNativeValuesDictionary.ContainsKey(strAliasVal) == false)
                        {
                            AliasValuesToNativeValuesDictionary[strAliasVal] = strVal;
                            State.logger.verbose("Adding new entry in AliasValuesToNativeValuesDictionary, sAliasVal = '{0}' and sNativeVal = {1}", strAliasVal, strVal);
                        }
                        else
                        {
                            State.logger.verbose("AliasValuesToNativeValuesDictionary already contains sAliasVal = '{0}' and sNativeVal = {1}", strAliasVal, strVal);
                        }
                        sValue += strAliasVal;
                        sValue += ",";
                    }
                }
                // An empty input or one with no matches yields an empty string.
                sValue = sValue.TrimEnd(','); // Trim the trailing comma
                State.logger.verbose("After trim ending comma from comma separated alias values, sValue= '{0}'", sValue);
            }
            catch (Exception e)
            {
                // An exception ends the loop early. sValue then keeps whatever was built before
                // it, and the trailing-comma trim is skipped.
                State.logger.warning($"GetBiosSettingValue(), Exception encountered {e}");
            }

            // The whole dictionary is logged after every call, not just the entries added now.
            DisplayDictionary();

            return sValue;
        }

        //This method is used to identify the boot order settings 
        //and caches the native value and its corresponding alias values
        private static SiamGetItemResponse GetBiosSettingValue(string sSettingName)
        {
            // sSettingName is the name as requested; the response keeps it, while the native name
            // from AliasUtils.GetActualSettingName is used for the WMI read.
            State.logger.tracein("Setting name = '{0}'", sSettingName);
            string actualName = AliasUtils.GetActualSettingName(sSettingName);

            // A fresh WmiAss adapter is created for each read, and no BIOS password is set for it.
            BiosWmiAbstract adapter = new BiosWmiAdapter(AdapteeType.WmiAss);

            ItemDispositionCode code;

            string policyValue = String.Empty;
            string subcodeInfo = String.Empty;
            int subcode = 0;
            string[] policyValues;

            string translatedValue = String.Empty;

            // Boot-order settings are lists and go through the shared alias cache; every other
            // setting is a single value translated by AliasUtils.
            if (actualName == LEGACY_BOOT_ORDER || actualName == UEFI_BOOT_ORDER || actualName == HBMA_PRIORITY_LIST) // OHCI Latest Design Spec
            {
                State.logger.verbose("GetBiosSettingValue(), Its Boot Order Setting, name = '{0}'  sName = {1}", sSettingName, actualName);
                // The list read leaves subcode at 0 and subcodeInfo empty in the response.
                code = adapter.GetBiosSettingValue(actualName, out policyValues);
                // Translation runs before the code is checked. This fills
                // AliasValuesToNativeValuesDictionary, which SetBiosSettingValue depends on, even
                // when the result is not returned.
                policyValue = getAliasValueCreateDictionary(sSettingName, policyValues);

                State.logger.verbose("Setting name is '{0}' and sValue = '{1}'", actualName, policyValue);
                // Value stays empty unless the read succeeded.
                if (code == ItemDispositionCode.Success)
                {
                    translatedValue = policyValue;
                    State.logger.verbose("Translated setting value = '{0}'", translatedValue);
                }
            }
            else
            {
                // The single-value read also supplies subcode and subcodeInfo, which pass through
                // to the response unchanged.
                code = adapter.GetBiosSettingValue(actualName, out policyValue, out subcode, out subcodeInfo);
                if (code == ItemDispositionCode.Success)
                {
                    State.logger.verbose("Raw policy value = '{0}'", policyValue);
                    // Maps the raw native value to the alias value defined for the requested
                    // setting name.
                    translatedValue = AliasUtils.GetAliasSettingValue(sSettingName, policyValue);
                    State.logger.verbose("Translated setting value = '{0}'", translatedValue);
                }
            }

            State.logger.traceout("SiamGetItemResponse.code = {0}.  Value = '{1}'", code, translatedValue);
            return new SiamGetItemResponse
            {
                Code = (int)code,
                Name = sSettingName,
                Value = translatedValue,
                InterpretAs = "string",
                Subcode = subcode,
                SubcodeInfo = subcodeInfo,
                Info = SiamDirective.ItemDispositionCodeDictionary[code]
            };
        }

        /// <summary>
        /// Each put item is written separately, and its result becomes one item response.
        /// </summary>
        private static SiamPutItemResponse evaluatePutOperation(SiamPut operation)
        {
            State.logger.tracein("operation.Name = '{0}'", operation.Name);
            SiamPutItemResponse response;

            // No BEAM-free password is passed, so the WmiAss path falls back to
            // State.wmi.EncodedBap.
            response = SetBiosSettingValue(operation.Name, operation.Value, operation.BeamParams, null);
            
            State.logger.traceout("SiamPutItemResponse.Code = {0}", response.Code);
            return response;
        }

        //Keeps password values out of the log
        private static string loggableValue(string sSettingName, string sSettingValue)
        {
            return AliasUtils.LoggableValue(sSettingName, sSettingValue);
        }

        /// <summary>
        /// Writes one setting and reports the outcome. With a non-empty BEAMParams list, a BEAM
        /// adapter tries each parameter in order. Otherwise a WmiAss adapter, given biosPassword
        /// through setBAP, writes the native name and native value(s) derived from the requested
        /// alias name and value. The response has no Value. It carries the requested name, except
        /// in BEAM mode, where it carries the last parameter name that matched a known setting.
        /// </summary>
        private static SiamPutItemResponse SetBiosSettingValue(string sSettingName, string sSettingValue, List<BeamParam>? BEAMParams, string? biosPassword)

        {
            State.logger.tracein("Policy name = '{0}'.  New value: '{1}'", sSettingName, loggableValue(sSettingName, sSettingValue));
            BiosWmiAdapter adapter;

            bool isBeamSupported = false;

            // BEAM mode is used only for a non-null list with at least one entry; an empty list
            // takes the WmiAss path.
            if (BEAMParams != null && BEAMParams.Count > 0)
            {
                isBeamSupported = true;
            }

            if (isBeamSupported)
            {
                adapter = new BiosWmiAdapter(AdapteeType.BeamAdapter);
                State.logger.tracein("Beam is enabled");
            }
            else
            {
                adapter = new BiosWmiAdapter(AdapteeType.WmiAss);
                // Reset passes the password it received after
                // BiosPasswordHelper.CreateBase64String; put passes null and relies on the stored
                // State.wmi.EncodedBap.
                if (biosPassword == null)
                {
                    adapter.setBAP(State.wmi.EncodedBap);
                }
                else
                {
                    adapter.setBAP(biosPassword);
                }
                State.logger.tracein("Legacy bios password used");
            }

            ItemDispositionCode code = ItemDispositionCode.Success;
            int subcode = 0;
            string subcodeInfo = string.Empty;
            string sValue = string.Empty;
            string aliasCommaSepratedVal = string.Empty;
            List<string> sValueList = new List<string>();

            if (isBeamSupported)
            {
                string beamSettingName = "";
                // The defaults are Unrecognized with subcode 1, so if no parameter names a setting
                // known to AliasUtils, the response reports the setting as not supported.
                code = ItemDispositionCode.Unrecognized;
                subcode = 1;
                subcodeInfo = "WMI result code - Setting is not supported on system.";
                foreach (var BEAMParam in BEAMParams)
                {
                    sSettingName = BEAMParam.Name;
                    // Only the "Setup Password" value gets the "<utf-16/>" prefix; other values
                    // are sent as given.
                    if (sSettingName == "Setup Password")
                    {
                        sSettingValue = "<utf-16/>" + BEAMParam.Value;
                    }
                    else
                    {
                        sSettingValue = BEAMParam.Value;
                    }

                    String authString = BEAMParam.AuthString;
                    // Parameters naming unknown settings are skipped. Each known one is written
                    // with "<BEAM/>" followed by its AuthString as adapter input. The first
                    // success stops the loop, so later parameters are not applied, and after a
                    // failure the code from the last attempt is reported.
                    if (AliasUtils.IsSettingPresent(sSettingName)) // OHCI latest design spec
                    {
                        beamSettingName = sSettingName;
                        State.logger.tracein("Beam mode. Evaluating setting name: {0} value: {1}", sSettingName, loggableValue(sSettingName, sSettingValue));
                        string adapterInput = String.Format(@"<BEAM/>{0}", authString);
                        code = adapter.SetBiosSettingValue(sSettingName, sSettingValue, adapterInput, out subcode, out subcodeInfo);
                        if (code == ItemDispositionCode.Success)
                        {
                            break;
                        }
                    }
                }
                // With no matched parameter, sSettingName keeps the name of the last parameter in
                // the list.
                if (beamSettingName != "")
                {
                    sSettingName = beamSettingName;
                }
            }
            else
            {
                string actualName = AliasUtils.GetActualSettingName(sSettingName);
                State.logger.tracein("Legacy mode. Evaluating setting name: {0} value: {1}", actualName, loggableValue(actualName, sSettingValue));
                // Boot-order writes map each requested alias back through the shared cache; every
                // other setting goes through AliasUtils value lists.
                if (actualName == LEGACY_BOOT_ORDER || actualName == UEFI_BOOT_ORDER || actualName == HBMA_PRIORITY_LIST)
                {
                    State.logger.verbose("SetBiosSettingValue(), Its Boot Order Setting, name = '{0}'  sName = {1}", sSettingName, actualName);
                    string nativeCommaSepratedVal = string.Empty;
                    // The read is made only to refresh the cache with this BIOS's current devices,
                    // and its response is ignored. Without it, aliases not yet read in this
                    // process could not be mapped back.
                    GetBiosSettingValue(sSettingName); // caches this BIOS's devices in AliasValuesToNativeValuesDictionary

                    // Each requested alias is trimmed and looked up, and unknown aliases are
                    // dropped, so the native list can be shorter than the request. Example: "X, Y,
                    // Z", with X→A and Z→C cached and Y unknown, yields the native list "A,C".
                    foreach (String value in sSettingValue.Split(','))
                    {
                        string strNativeNameVal = value.Trim();
                        if (AliasValuesToNativeValuesDictionary.ContainsKey(strNativeNameVal) == true)
                        {
                            nativeCommaSepratedVal += AliasValuesToNativeValuesDictionary[strNativeNameVal];
                            nativeCommaSepratedVal += ",";

                            aliasCommaSepratedVal += strNativeNameVal;
                            aliasCommaSepratedVal += ",";

                            State.logger.verbose("AliasValuesToNativeValuesDictionary contains strVal = '{0}', nativeCommaSepratedVal = '{1}'", strNativeNameVal, nativeCommaSepratedVal);
                            State.logger.verbose("AliasValuesToNativeValuesDictionary contains strVal = '{0}', aliasCommaSepratedVal = '{1}'", strNativeNameVal, aliasCommaSepratedVal);
                        }
                        else
                        {
                            State.logger.verbose("AliasValuesToNativeValuesDictionary doesnt contain strVal = '{0}'", strNativeNameVal);
                        }
                    }

                    nativeCommaSepratedVal = nativeCommaSepratedVal.TrimEnd(','); // Trim the trailing comma
                    aliasCommaSepratedVal = aliasCommaSepratedVal.TrimEnd(','); // Trim the trailing comma
                    State.logger.verbose("nativeCommaSepratedVal = '{0}'", nativeCommaSepratedVal);
                    State.logger.verbose("aliasCommaSepratedVal = '{0}'", aliasCommaSepratedVal);

                    // The native list is the value written; if no alias matched, an empty string
                    // is still sent to the adapter.
                    sValue = nativeCommaSepratedVal;

                    State.logger.verbose("Translated setting name = '{0}'", actualName);
                    State.logger.verbose("Translated setting value = '{0}'", sValue);
                    code = adapter.SetBiosSettingValue(actualName, sValue, out subcode, out subcodeInfo);

                    State.logger.verbose("SetBiosSettingValue() result, sName = '{0}', sValue = '{1}', code = '{2}'", actualName, sValue, code);
                }
                else
                {
                    // One alias value may map to several candidate native values, which are tried
                    // in list order.
                    sValueList = AliasUtils.GetActualSettingValueList(sSettingName, sSettingValue);

                    State.logger.verbose("sValueList.Count = '{0}'", sValueList.Count);
                    State.logger.verbose("Translated setting name = '{0}'", actualName);
                    foreach (String item in sValueList)
                    {
                        State.logger.verbose("Translated setting value = '{0}'", loggableValue(actualName, item));
                    }

                    foreach (var strValue in sValueList)
                    {
                        // "Setup Password" goes through SetBiosPassword with the candidate
                        // trimmed; other settings go through SetBiosSettingValue untrimmed.
                        if (actualName == "Setup Password")
                        {
                            code = adapter.SetBiosPassword(actualName, strValue.Trim(), out subcode, out subcodeInfo);

                            State.logger.verbose("SetBiosPassword() result, sName = '{0}', strValue.Trim = '{1}', code = '{2}'", actualName, loggableValue(actualName, strValue.Trim()), code);
                        }
                        else
                        {
                            code = adapter.SetBiosSettingValue(actualName, strValue, out subcode, out subcodeInfo);

                            State.logger.verbose("SetBiosSettingValue() result, sName = '{0}', strValue = '{1}', code = '{2}'", actualName, strValue, code);
                        }

                        // Success or Unrecognized ends the loop, and any other code moves on to
                        // the next candidate, so the response carries the last code returned. An
                        // empty list writes nothing and leaves code at its initial Success.
                        if (code == ItemDispositionCode.Success)
                        {
                            break;
                        }
                        else if (code == ItemDispositionCode.Unrecognized)
                        {
                            break;
                        }
                    }
                }
            }
            State.logger.traceout("SiamPutItemResponse.Code = {0}.", code);

            return new SiamPutItemResponse
            {
                Code = (int)code,
                Name = sSettingName,
                Subcode = subcode,
                SubcodeInfo = subcodeInfo,
                Info = SiamDirective.ItemDispositionCodeDictionary[code]
            };
        }
        //SIAM 2.1 - NEW
        //This function evaluates the exec operation and calls the respective function
        //to fulfill the request based on the method name
        private static SiamExecResponseMethodItem evaluateExecOperation(SiamExec operation)
        {
            // Only the exact, case-sensitive method name SetComponentManagedMode answers Success.
            // It does no work here, because exec calls State.managedMode before reaching this
            // point. Every other method is answered Unrecognized.
            State.logger.tracein("operation.Method = '{0}'", operation.Method);
            SiamExecResponseMethodItem response;

            switch (operation.Method)
            {
                case "SetComponentManagedMode":
                    response = new SiamExecResponseMethodItem
                    {
                        Code = (int)ItemDispositionCode.Success,
                        Method = operation.Method,
                        Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.Success]
                    };
                    break;
                default:
                    response = new SiamExecResponseMethodItem
                    {
                        Code = (int)ItemDispositionCode.Unrecognized,
                        Method = operation.Method,
                        Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.Unrecognized]
                    };

                    break;
            }
            State.logger.traceout("SiamExecResponseMethodItem.Code = {0}", response.Code);

            return response;
        }

        #endregion
        #region mimic Interfaces

        [ManagementTask]
        static public int get(string xmlDocument, out string xmlResponse)
        {
            // Returns a DocumentDispositionCode as an int. A decode failure returns that code with
            // an empty response, and a rollback request is refused as InvalidDocumentFormat.
            // Otherwise the code from toXml is returned, while failures of single items are
            // reported inside their item responses.
            State.logger.tracein();
            
            // using DocumentParser; DecodeRequestDirectives; = SiamGetResponse; and SiamGetResponse.toXml
            DocumentParser documentParser = new DocumentParser();
            int iRet;
            List<SiamDirective> requestDirectives;
            bool rollback = false;
            DocumentDispositionCode ec = documentParser.DecodeRequestDirectives(xmlDocument, out requestDirectives, out rollback, SiamRequestDirectiveType.Get);

            if (ec != DocumentDispositionCode.Success)
            {
                State.logger.verbose("DecodeRequestDirectives() failed to process input.  response = {0}", ec);
                xmlResponse = "";
                iRet = (int)ec;
            }
            else if (rollback) 
            {
                State.logger.warning("Rollback not supported on a get operation");
                xmlResponse = "";
                iRet = (int)DocumentDispositionCode.InvalidDocumentFormat;
            }
            else
            {
                SiamGetResponse siamGetResponse = new SiamGetResponse() // This is not a complete list
                {
                    responses = new List<SiamGetItemResponse>()
                };

                State.logger.verbose("Found {0} directives", requestDirectives.Count);
                foreach (SiamDirective instruction in requestDirectives) // a full SIAMdirective is returned, and cast to the SiamGet type
                {
                    // The Get directive type passed to DecodeRequestDirectives is what makes this
                    // cast hold; a directive of another type would throw InvalidCastException.
                    SiamGet item = (SiamGet)instruction;

                    State.logger.verbose("Ra Ra: Adding directive {0}", item.Name);
                    // Items are answered in request order, and an item that fails does not stop
                    // later ones.
                    siamGetResponse.responses.Add(evaluateGetOperation(item));
                }
                iRet = (int)siamGetResponse.toXml(DocumentDispositionCode.Success, out xmlResponse);
                State.logger.verbose("Ra Ra: {0}", iRet);

            }
            
            State.logger.traceout("iRet = {0}", iRet);
            return iRet;
        }

        [ManagementTask]
        static public int put(string xmlDocument, out string xmlResponse)
        {
            // Follows the same decode, rollback refusal and per-item pattern as get, but writes
            // settings. exec also calls it for nested put documents.
            State.logger.tracein();

            // using DocumentParser; DecodeRequestDirectives; = SiamPutResponse; and SiamPutResponse.toXml
            DocumentParser documentParser = new DocumentParser();
            int iRet;
            List<SiamDirective> requestDirectives;
            bool rollback = false;
            DocumentDispositionCode ec = documentParser.DecodeRequestDirectives(xmlDocument, out requestDirectives, out rollback, SiamRequestDirectiveType.Put);

            if (ec != DocumentDispositionCode.Success)
            {
                State.logger.verbose("DecodeRequestDirectives failed to process input. Response = {0}", ec);
                xmlResponse = "";
                iRet = (int)ec;
            }
            else if (rollback)
            {
                State.logger.warning("Rollback not supported");
                xmlResponse = "";
                iRet = (int)DocumentDispositionCode.InvalidDocumentFormat;
                
			}
            else
            {
                SiamPutResponse siamPutResponse = new SiamPutResponse()
                {
                    responses = new List<SiamPutItemResponse>()
                };

                State.logger.verbose("Found {0} directives", requestDirectives.Count);
                // Items are written one at a time in request order, and an item that fails does
                // not stop later ones. Each write goes through its own adapter.
                foreach (SiamDirective instruction in requestDirectives)
                {
                    SiamPut item = (SiamPut)instruction;
                    State.logger.verbose("Adding directive {0}", item.Name);
                    siamPutResponse.responses.Add(evaluatePutOperation(item));

                }

                // iRet reflects building the XML, not whether every setting was written; per-item
                // codes are inside xmlResponse.
                iRet = (int)siamPutResponse.toXml(DocumentDispositionCode.Success, out xmlResponse);

            }
            
            State.logger.traceout("iRet = {0}", iRet);
            return iRet;
        }

        [ManagementTask]
        static public int exec(string xmlDocument, out string xmlResponse)
        {
            // Handles each exec directive either by calling State.managedMode for
            // SetComponentManagedMode or by running the nested put documents in its parameters.
            // Rollback and decode failures return the same codes as get and put.
            State.logger.tracein();

            // using DocumentParser; DecodeRequestDirectives; = SiamExecResponse; and SiamPutResponse.toXml
            DocumentParser documentParser = new DocumentParser();
            int iRet;
            List<SiamDirective> requestDirectives;
            bool rollback = false;
            DocumentDispositionCode ec = documentParser.DecodeRequestDirectives(xmlDocument, out requestDirectives, out rollback, SiamRequestDirectiveType.Exec);

            if (ec != DocumentDispositionCode.Success)
            {
                State.logger.verbose("DecodeRequestDirectives failed to process input. Response = {0}", ec);
                xmlResponse = "";
                iRet = (int)ec;
            }
            else
            {

                SiamExecResponse siamExecResponse = new SiamExecResponse()
                {
                    responses = new List<SiamExecResponseMethodItem>()
                };

                // Rollback is checked only after the response object exists, but the result
                // matches get and put: an empty response and InvalidDocumentFormat.
                if (rollback)
				{
                    State.logger.warning("Rollback not supported");
                    xmlResponse = "";
                    iRet = (int)DocumentDispositionCode.InvalidDocumentFormat;
				}
                else
                {
                    State.logger.verbose("Found {0} directives", requestDirectives.Count);
                    foreach (SiamDirective instruction in requestDirectives)
                    {
                        SiamExec item = (SiamExec)instruction;
                        // putCode stays null unless a nested put ran; null means the item's answer
                        // comes from evaluateExecOperation.
                        ItemDispositionCode? putCode = null;
                        if (item.Method.Equals("SetComponentManagedMode"))
                        {
                            // When State.managedMode rejects the request, this item gets
                            // Unrecognized and continue moves on to the next directive. Later
                            // directives are still processed.
                            if (!State.managedMode.SetComponentManagedMode(item, State.RegisteredProviderCorrelationIdentifier))
                            {
                                // Do not invoke the rest of the commands if SetComponentManagedMode fails
                                SiamExecResponseMethodItem method_item = new SiamExecResponseMethodItem
                                {
                                    Code = (int)ItemDispositionCode.Unrecognized,
                                    Method = item.Method,
                                    Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.Unrecognized]
                                };
                                siamExecResponse.responses.Add(method_item);
                                continue;
                            }
                        }
                        else
                        {
                            // Invoke the commands of SIP
                            foreach (SiamExecParameter parameter in item.Parameters)
                            {
                                // Each parameter named exactly "put" with a non-empty value runs
                                // as a nested put document. With several of them, putCode holds
                                // the outcome of the last one only.
                                if (parameter.Name.Equals("put"))
                                {
                                    if (!string.IsNullOrEmpty(parameter.Value))
                                    {
                                        State.logger.verbose("SetComponentManagedMode(), b.Name = {0}", parameter.Name);
                                        string strPUTXMLDoc = parameter.Value;
                                        State.logger.verbose("SetComponentManagedMode(), strPUTXMLDoc of {0} characters", strPUTXMLDoc.Length); // its values may hold the setup password
                                        // Success needs both a Success code from put and a code
                                        // attribute of "0" on every child element of the response
                                        // root; anything else is Failure. A failed put leaves
                                        // xmlResponse empty, and the && skips parsing it. The
                                        // nested response is later overwritten by the exec
                                        // response.
                                        putCode = put(strPUTXMLDoc, out xmlResponse) == (int)DocumentDispositionCode.Success &&
                                            XElement.Parse(xmlResponse).Elements().All(putItem => (string)putItem.Attribute("code") == "0") ? ItemDispositionCode.Success : ItemDispositionCode.Failure;
                                    }
                                    else
                                    {
                                        State.logger.verbose("SetComponentManagedMode(), b.Value is empty");
                                    }
                                }
                            }
                        }

                        State.logger.verbose("Adding directive {0}", item.Method);
                        // A nested put result is reported under this method's name; otherwise
                        // evaluateExecOperation decides the answer.
                        siamExecResponse.responses.Add(putCode == null ? evaluateExecOperation(item) : new SiamExecResponseMethodItem
                        {
                            Code = (int)putCode,
                            Method = item.Method,
                            Info = SiamDirective.ItemDispositionCodeDictionary[putCode.Value]
                        });
                    }

                    iRet = (int)siamExecResponse.toXml(DocumentDispositionCode.Success, out xmlResponse);
                }
            }
            
            State.logger.traceout("iRet = {0}", iRet);
            return iRet;
        }
        #endregion

        #region Task Methods
        /// <summary>
        /// Reset acts only on All; every other value, including Settings and Security, returns
        /// InvalidDocumentFormat.
        /// </summary>
        public enum ResetOptions
        {
            Settings = 1,
            Security = 2,
            All = 3,
            Unknown = 4
        }
        /// <summary>
        /// Reset this instance to BIOS default settings.
        /// </summary>
        [ManagementTask]
        static public int Reset(int reset, string biosPassword)
        {
            SiamPutItemResponse siamPutResponse = null;
            // biosPassword is replaced in place by the result of
            // BiosPasswordHelper.CreateBase64String. SetBiosSettingValue then passes it to setBAP
            // instead of the stored State.wmi.EncodedBap.
            BiosPasswordHelper.CreateBase64String(biosPassword, ref biosPassword);
            switch (reset)
            {
                // Writes "_ResetFactoryDefaults" = "Yes", then the security reset only when the
                // alias map knows that setting.
                case (int)ResetOptions.All:
                    {
                        siamPutResponse = SetBiosSettingValue("_ResetFactoryDefaults", "Yes",null, biosPassword);

                        State.logger.verbose("SetBiosSettingValue() result, sName = '{0}', strValue = '{1}', code = '{2}'", "_ResetFactoryDefaults", "Yes", siamPutResponse);
                        //Reset Security defaults is not applicable for all products now.
                        string actualSettingName = AliasUtils.GetActualSettingName("_ResetSecurityDefaults");
                        // GetActualSettingName returning its input unchanged is taken to mean
                        // there is no native setting by that name, so the security reset is
                        // skipped.
                        if (actualSettingName != "_ResetSecurityDefaults")
                        {
                            siamPutResponse = SetBiosSettingValue("_ResetSecurityDefaults", "Enable",null, biosPassword);
                            State.logger.verbose("SetBiosSettingValue() result, sName = '{0}', strValue = '{1}', code = '{2}'", "_ResetSecurityDefaults", "Enable", siamPutResponse);
                        }
                    }
                    break;
                default:
                    {
                        return (int)DocumentDispositionCode.InvalidDocumentFormat;
                    }
            }
            // The code returned is that of the last write. A failed factory reset followed by a
            // successful security reset therefore reports success.
            return siamPutResponse.Code;
        }
        /// <summary>
        /// Locates the instance of interest based on the native BIOS setting name. Then uses the Alias file to find and return an associated display label for that setting.
        /// </summary>
        /// <param name="sSettingName">the native setting name of the instance of interest</param>
        /// <param name="sDisplayLabel">the associated display label for the instance of interest</param>
        [ManagementTask]
        static public void FromNativeProperty(string sSettingName, out string sDisplayLabel)
        {
            // Stays empty when no setting definition has this exact, case-sensitive native name.
            // The first match returns its "en" label.
            sDisplayLabel = "";
            foreach (AliasSetting aliasSettingObj in new Builder("").FromEmbeddedAliasFile(false))
            {
                foreach (AliasSetting.SettingDefinition settingDefinitionObj in aliasSettingObj.Settings)
                {
                    if (settingDefinitionObj.Name == sSettingName)
                    {
                        sDisplayLabel = aliasSettingObj.Labels["en"];
                        return;
                    }
                }
            }

        }
        #endregion
    }
}
