/*
 * Exposes each BIOS setting listed in an embedded alias file as a WMI instance. Each instance is
 * keyed by the setting's name and carries its category and physical-presence flag as read-only
 * properties. The static enumerator and bind methods load the alias definitions, read the current
 * BIOS settings through a BiosConfiguration, and build one instance for each definition the BIOS
 * can read. On an instance, the get, put and exec tasks decode an XML request into directives,
 * pass each directive to an item evaluator, and serialize the per-item results back to XML. Only a
 * get of Name returns data; every put item and exec method is answered as not found.
 */
using System;
using System.Collections.Generic;
using System.Management.Instrumentation;
using System.Diagnostics;
using com.hp.siam.models;
using com.hp.siam.core;
using System.Collections;
using com.hp.siam.contracts;
using com.hp.dfm.bioswmi;
using System.Management;
using System.Reflection;
using com.hp.dfm.biosalias;


namespace com.hp.siam.biosconfig
{
    /// <summary>
    /// Registers the class with WMI under this name; the Management attributes on the members pick
    /// the key, the properties, the bind and enumerator methods, and the callable tasks.
    /// </summary>
    [ManagementEntity(Name = "HP_BIOSSettingInstance")]
    [ManagementQualifier("Description", Value = "HP BIOS Settings Instance Provider")]

    public class BIOSSettingInstance: SW_ManagedServiceBase,IzGenericInstanceServiceContract
    {
        /// <summary>
        /// These three constants are what the Description, ID and Publisher overrides report, so
        /// every instance shows the same provider identity.
        /// </summary>
        internal const string name = "HP_SettingsInstanceProvider";
        internal const string correlationId = "1B02AEA3-0449-4FCD-A698-3372B0B1E61B";
        internal const string publisher = "HP Inc.";
        /// <summary>
        /// Per-instance state is set only by the constructor, read back by Name, Category and
        /// PhysicalPresenceRequired, and returned by a get of NAME.
        /// </summary>
        string _setname = "";
        string _category = "";
        bool _physicalPresence = false;

        public BIOSSettingInstance(string name,string cat,bool phyreq)
        {
           
            _setname = name;
            _category = cat;
            _physicalPresence = phyreq;
        }

        /// <summary>
        /// The WMI methods create instances only through this factory, and they pass the alias
        /// definition's own spelling of the name rather than the caller's, so a lookup of "foo" can
        /// return an instance named "Foo".
        /// </summary>
        private static BIOSSettingInstance make_property(string aliasname, string category, bool phyReq)
        {
            return new BIOSSettingInstance(aliasname, category, phyReq);
        }

        #region WMI binding implementation

        /// <summary>
        /// WMI calls this to resolve one instance from its Name key. It walks every definition of
        /// every alias entry and returns the first one that matches and that the BIOS can read;
        /// otherwise it throws.
        /// </summary>
        [ManagementBind]
        public static BIOSSettingInstance GetInstance(
            [ManagementName("Name")] string name)
        {
            try
            {
                using (var biosConfiguration = new BiosConfiguration())
                {
                    // The alias definitions are loaded before ReadSettings, so each definition can
                    // be checked against the settings the BIOS actually holds.
                    CollectionOf<AliasSetting> aliasSettings = new Builder(string.Empty).FromEmbeddedAliasFile(false);
                    biosConfiguration.ReadSettings();
                    State.logger.verbose("Alias Name {0}", aliasSettings != null ? aliasSettings.ToString() : "null");
                    if (aliasSettings != null)
                    {
                        foreach (AliasSetting aliasSetting in aliasSettings)
                        {

                            foreach (AliasSetting.SettingDefinition settingDefinition in aliasSetting.Settings)
                            {
                                try
                                {
                                    // The match ignores case, and a definition also needs a
                                    // non-null ReadSetting result. A read that throws is logged
                                    // and the search moves on to the next definition instead of
                                    // ending.
                                    if (string.Equals(settingDefinition.Name, name, StringComparison.OrdinalIgnoreCase) && biosConfiguration.ReadSetting(settingDefinition.Name) != null)
                                        return make_property(settingDefinition.Name, aliasSetting.Category, aliasSetting.PhysicalPresenceRequired);
                                }
                                catch (Exception e)
                                {
                                    State.logger.verbose("GetInstance: " + e.Message);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                State.logger.verbose("GetInstance: " + e.Message);
                State.logger.verbose(e.StackTrace);
            }

            // Reached when nothing matches, when the alias file yields null, or after an outer
            // exception is logged, so each of these outcomes appears to WMI as a missing instance.
            throw new InstanceNotFoundException();
        }



        [ManagementKey]
        [ManagementQualifier("Description", Value = "Name of the BIOS Setting")]
        public string Name
        {
            get { return _setname; }
        }

        /// <summary>
        /// Lazily yields one instance per alias definition whose setting can be read, in alias-file
        /// order, so a setting the BIOS lacks is left out of the enumeration.
        /// </summary>
        [ManagementEnumerator]
        public static IEnumerable Instances()
        {
            State.logger.verbose("Before creating the BCU object");
            // Because the yields sit inside this using, the BiosConfiguration stays open while the
            // caller iterates. It is disposed when the enumeration finishes or the enumerator is
            // disposed.
            using (var biosConfiguration = new BiosConfiguration())
            {
                // read alias file
                var aliasSettings = new Builder(string.Empty).FromEmbeddedAliasFile(false);
                biosConfiguration.ReadSettings();
                State.logger.verbose("Alias Name {0}", aliasSettings != null ? aliasSettings.ToString() : "null");
                if (aliasSettings != null)
                {
                    foreach (AliasSetting aliasSetting in aliasSettings)
                    {

                        foreach (AliasSetting.SettingDefinition settingDefinition in aliasSetting.Settings)
                        {
                            try
                            {
                                // This read is only a probe and its value is discarded. A throw
                                // skips the definition, but a null result still yields an
                                // instance, unlike GetInstance, which also requires non-null.
                                biosConfiguration.ReadSetting(settingDefinition.Name);
                            }
                            catch (Exception e)
                            {
                                State.logger.verbose("Instance Exception {0}", e.Message.ToString());
                                continue;
                            }
                            yield return make_property(settingDefinition.Name, aliasSetting.Category, aliasSetting.PhysicalPresenceRequired);
                        }
                    }
                }
            }
        }

        [ManagementProbe]
        [ManagementQualifier("Description", Value = "BIOS Category")]
        public string Category
        {
            get { return _category; }
        }

        [ManagementProbe]
        [ManagementQualifier("Description", Value = "BIOS Label")]
        public string Label { get; internal set; }

        [ManagementProbe]
        [ManagementQualifier("Description", Value = "BIOS Physical Presence Required")]
        public bool PhysicalPresenceRequired
        {
            get { return _physicalPresence; }
        }

        [ManagementProbe]
        [ManagementQualifier("Description", Value = "Provider description")]
        public override string Description
        {
            get { return BIOSSettingInstance.name; }
        }

        [ManagementProbe]
        [ManagementQualifier("Description", Value = "provider id")]
        public override string ID
        {
            get { return BIOSSettingInstance.correlationId; }
        }

        [ManagementProbe]
        [ManagementQualifier("Description", Value = "Publisher name")]
        public override string Publisher
        {
            get { return BIOSSettingInstance.publisher; }
        }

        [ManagementProbe]
        [ManagementQualifier("Description", Value = "Provider version")]
        public string Version
        {
            get
            {
                // Reports the product version stored in the file of the assembly running this
                // code, read on each access rather than cached.
                return FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).ProductVersion;
            }
        }
        #endregion

        #region InstanceProviderContract implementation

        /// <summary>
        /// Returns 0, and sets sResult to 0, when at least one alias definition has a non-empty
        /// name; otherwise both are 1, including when the alias file yields null.
        /// </summary>
        [ManagementTask]
        public int ToNativeProperty(out int sResult)
        {
            sResult = 1;
            List<AliasSetting> aliasSettings = new Builder(string.Empty).FromEmbeddedAliasFile(false);
            if (aliasSettings != null)
            {
                
                foreach (AliasSetting aliasSetting in aliasSettings)
                {
                        foreach (AliasSetting.SettingDefinition settingDefinition in aliasSetting.Settings)
                        {
                            // For example, an alias entry with one definition named "" and another
                            // named "X" ends with sResult 0, because a later empty name never sets
                            // it back to 1.
                            if (settingDefinition.Name != string.Empty)
                            sResult = 0;
                        }                     
                }
            }
            return sResult;
        }

        [ManagementTask]
        public int get(string xmlDocument, out string xmlResponse)
        {
            State.logger.verbose("Received I0 - get");

            DocumentParser documentParser = new DocumentParser();
            List<SiamDirective> directives;
            bool rollbackreq = false;
            // A non-success code from decoding the XML is returned as is, with an empty response,
            // and no directive is evaluated.
            DocumentDispositionCode dispositionCode = documentParser.DecodeRequestDirectives(xmlDocument, out directives, out rollbackreq, SiamRequestDirectiveType.Get);
            if (dispositionCode != DocumentDispositionCode.Success)
            {
                State.logger.verbose("getRequestDirective failed to process input");
                xmlResponse = "";
                return (int)dispositionCode;
            }

            // A request that asks for rollback is refused as a whole, before any item is read.
            if (rollbackreq)
            {
                State.logger.verbose("Rollback not supported on a get operation");
                xmlResponse = "";
                return (int)DocumentDispositionCode.OperationFailed;
            }

            SiamGetResponse response = new SiamGetResponse();
            response.responses = new List<SiamGetItemResponse>();

            foreach (SiamDirective directive in directives)
            {
                // The cast relies on the parser having been told Get, so it produces only get
                // directives here.
                SiamGet operation = (SiamGet)directive;
                response.responses.Add(evaluateGetOperation(operation));
            }

            // Per-item failures go into the item codes, so the method's return value is whatever
            // toXml reports for serializing the response.
            return (int)response.toXml(DocumentDispositionCode.Success, out xmlResponse);
        }

        [ManagementTask]
        public int put(string xmlDocument, out string xmlResponse)
        {
            State.logger.verbose("Received I0 - put");

            bool rollbackreq = false;
            List<SiamDirective> directives;
            // Decoding follows the same path as get: a failure code is returned directly, and a
            // rollback request fails the whole put.
            DocumentDispositionCode dispositionCode = new DocumentParser().DecodeRequestDirectives(xmlDocument, out directives, out rollbackreq, SiamRequestDirectiveType.Put);
            if (dispositionCode != DocumentDispositionCode.Success)
            {
                State.logger.verbose("putRequestDirectives failed to process input");
                xmlResponse = "";
                return (int)dispositionCode;
            }

            if (rollbackreq)
            {
                State.logger.verbose("We don't support rollback currently, failing the request.");
                xmlResponse = "";
                return (int)DocumentDispositionCode.OperationFailed;
            }

            SiamPutResponse response = new SiamPutResponse();
            response.responses = new List<SiamPutItemResponse>();

            foreach (SiamDirective directive in directives)
            {
                // Every put item is evaluated even though each one is answered as not found, so
                // the response holds one entry per directive, in request order.
                SiamPut operation = (SiamPut)directive;
                response.responses.Add(evaluatePutOperation(operation));
            }

            return (int)response.toXml(DocumentDispositionCode.Success, out xmlResponse);
        }

        [ManagementTask]
        public int exec(string xmlDocument, out string xmlResponse)
        {
            bool commitreq = false;
            DocumentParser documentParser = new DocumentParser();
            State.logger.verbose("Received I0 - exec");
            List<SiamDirective> Directives;
            // For exec the parser's flag lands in commitreq, and a set flag is refused the same
            // way a rollback is refused in get and put.
            DocumentDispositionCode dispositionCode = documentParser.DecodeRequestDirectives(xmlDocument, out Directives, out commitreq, SiamRequestDirectiveType.Exec);
            
            if (dispositionCode != DocumentDispositionCode.Success)
            {
                State.logger.verbose("execRequestDirectives failed to process input");
                xmlResponse = "";
                return (int)dispositionCode;
            }

            if (commitreq)
            {
                State.logger.verbose("We don't support rollback currently, failing the request.");
                xmlResponse = "";
                return (int)DocumentDispositionCode.OperationFailed;
            }

            SiamExecResponse response = new SiamExecResponse();
            response.responses = new List<SiamExecResponseMethodItem>();

            foreach (SiamDirective directive in Directives)
            {
                SiamExec stexec = (SiamExec)directive;
                response.responses.Add(evaluateExecOperation(stexec));
            }

            return (int)response.toXml(DocumentDispositionCode.Success, out xmlResponse);
        }

        #endregion

        #region Dispatching Methods
        
        /// <summary>
        /// Answers every put item with parameterNameNotFound, echoing the caller's name, so no BIOS
        /// setting is written through this path.
        /// </summary>
        private SiamPutItemResponse evaluatePutOperation(SiamPut operation)
        {
            string name = operation.Name.ToUpper();
            State.logger.verbose("Put item not recognized: " + operation.Name);
            return new SiamPutItemResponse()
            {
                Code = (int)ItemDispositionCode.parameterNameNotFound,
                Name = operation.Name,
                Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.parameterNameNotFound]
            };
        }

        private SiamGetItemResponse evaluateGetOperation(SiamGet operation)
        {
            string name = operation.Name.ToUpper();
            // The name is upper-cased before the switch, so "name", "Name" and "NAME" all match
            // the single recognized item.
            switch (name)
            {
                case "NAME":
                    {    
                        ItemDispositionCode code = ItemDispositionCode.Success;
                        return new SiamGetItemResponse()
                        {
                            Code = (int)code,
                            Name = operation.Name,
                            Value = _setname,
                            InterpretAs = "string",
                            Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.Success]
                        };
                    }

                // Any other item name gets parameterNameNotFound and an empty value, rather than
                // an exception, so the remaining items in the request are still answered.
                default:
                    {
                        State.logger.verbose("Get item not recognized: " + operation.Name);
                        return new SiamGetItemResponse()
                        {
                            Code = (int)ItemDispositionCode.parameterNameNotFound,
                            Name = operation.Name,
                            Value = "",
                            Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.parameterNameNotFound]
                        };
                    }
            }
        }

        /// <summary>
        /// Answers every exec method with parameterNameNotFound, echoing the method name as given.
        /// </summary>
        private SiamExecResponseMethodItem evaluateExecOperation(SiamExec operation)
        {
            string method = operation.Method.ToUpper();
            State.logger.verbose("Exec item not recognized: " + operation.Method);
            return new SiamExecResponseMethodItem()
            {
                Code = (int)ItemDispositionCode.parameterNameNotFound,
                Method = operation.Method,
                Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.parameterNameNotFound]
            };
        }
        #endregion
    }
}
