/*
 * Publishes BIOS settings through WMI as two provider classes. BIOSPropertyInstance yields one
 * instance per setting name from the embedded alias file that the BIOS configuration can actually
 * read. Its property getters re-read that setting on each call to pick type-dependent results, and
 * Set writes through the same per-instance configuration object. BIOSCommandInstance yields one
 * instance per alias group name and reads no BIOS data. In both classes, get, put and exec parse
 * an XML request document, reject parse failures and rollback requests, and answer each directive
 * with an unsupported-item response serialized back to XML; GetInstance binds by key
 * case-insensitively or throws InstanceNotFoundException.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management;
using System.Management.Instrumentation;
using com.hp.dfm.bioswmi;
using com.hp.siam;
using com.hp.siam.contracts;
using com.hp.siam.core;
using com.hp.siam.models;
using com.hp.dfm.biosalias;
using com.hp.dfm.bioswmi.Models;
using BiosSetting = com.hp.dfm.bioswmi.Models.BiosSetting;

namespace com.hp.siam.biosconfig
{
    #region Settings Property Instance Provider
//
//    The SETTINGNAME for HP_BIOSPropertyInstanceProvider indicates a “WMIPropertyProvider” which deals with
//  Settings that have a value: Integer, String (and Ordered List in the case of Ordered Elements and their Values).
//
    [ManagementEntity(Name = "HP_BIOSPropertyInstance")]
    [ManagementQualifier("Description", Value = "HP BIOS Settings Property Instance Provider")]
    public class BIOSPropertyInstance : SW_ManagedServiceBase, IzGenericInstanceServiceContract
    {
        /// <summary>
        /// The three constants are returned unchanged by the Description, ID and Publisher
        /// overrides below.
        /// </summary>
        internal const String name = "HP_BIOSPropertyInstanceProvider";
        internal const String correlationId = "E4FB7062-47A5-47A1-B140-59D9EA2DFFF0";
        internal const String publisher = "HP Inc.";

        /// <summary>
        /// Min and Max come from the alias definition via Convert.ToUInt32 at construction; the Min
        /// and Max properties return them only for Integer, Password and String settings.
        /// </summary>
        private uint _minValue;
        private uint _maxValue;
        /// <summary>
        /// HasValue falls back to this field only for setting types outside the five it names
        /// explicitly.
        /// </summary>
        private bool _hasValue;
        /// <summary>
        /// Key of the instance and the setting name passed to every ReadSetting and WriteSetting
        /// call this instance makes.
        /// </summary>
        String sLableName = "";
        /// <summary>
        /// Each instance owns its own configuration object, created with the instance; it is
        /// separate from the short-lived one that Instances and GetInstance create, so those
        /// disposals do not affect it.
        /// </summary>
        BiosConfiguration biosconfSettings = new BiosConfiguration();

        public BIOSPropertyInstance(String name, uint propMinValue, uint propMaxValue)
        {
            sLableName = name;
            _minValue = propMinValue;
            _maxValue = propMaxValue;
        }

        /// <summary>
        /// Shared factory used by Instances and GetInstance, so enumeration and binding build
        /// instances the same way from an alias definition.
        /// </summary>
        private static BIOSPropertyInstance make_property(String name, uint minValue, uint maxValue)
        {
            return new BIOSPropertyInstance(name, minValue, maxValue);
        }


            /// <summary>
            /// Iterator: the configuration object stays alive across yields, and the finally block
            /// runs when enumeration ends or the consumer disposes the enumerator early. For an
            /// alias with definitions A and B where reading B throws, only A is yielded. A null
            /// alias collection yields nothing.
            /// </summary>
            [ManagementEnumerator]
        public static IEnumerable Instances()
        {
            BiosConfiguration biosconf = null;
            try
            {
				State.logger.verbose("Before creating the BCU object");
                biosconf = new BiosConfiguration();
                // The alias collection gives the candidate setting names together with their Min
                // and Max bounds.
                CollectionOf<AliasSetting> aliasSettings = new Builder(string.Empty).FromEmbeddedAliasFile(false);
				
				// Settings are read in bulk once before the per-name lookups below.
				biosconf.ReadSettings();
				State.logger.verbose("Alias Name {0}", Convert.ToString(aliasSettings));
                
                if (aliasSettings != null)
                {
                    foreach (AliasSetting alias in aliasSettings)
                    {
                        foreach (AliasSetting.SettingDefinition sd in alias.Settings)
                        {
                            // Each name is probed in its own try so one unreadable setting is
                            // logged and skipped without stopping the rest.
                            try {
                                biosconf.ReadSetting(sd.Name);
                            }
							catch(Exception e) {
								State.logger.verbose("Instance Exception {0}", e.Message.ToString());
								continue;
							}

                            // The conversions sit outside the inner try, so a Min or Max that
                            // cannot convert to uint throws out of the iterator and ends
                            // enumeration after the finally block disposes the configuration.
                            yield return make_property(sd.Name, Convert.ToUInt32(sd.Min), Convert.ToUInt32(sd.Max));
                        }
                    }
                }
            } finally
            {
                // The null check covers a failure inside the BiosConfiguration constructor, where
                // nothing was assigned to dispose.
                if (null != biosconf)
                {
                    biosconf.Dispose();
                }
            }
        }


        /// <summary>
        /// Retrieves provider version information
        /// </summary>
        [ManagementProbe()]
        [ManagementQualifier("Description", Value = "Provider version")]
		public String Version
        {
            get
            {
                // Reports the product version stamped on the assembly file that contains this
                // code.
                return (FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion);
            }
        }

        /// <summary>
        /// Retrieves provider description information
        /// </summary>
        [ManagementProbe()]
        [ManagementQualifier("Description", Value = "Provider description")]
        public override String Description
        {
            get { return BIOSPropertyInstance.name; }
        }

        #region Properties

        /// <summary>
        /// Re-reads the setting on every get to learn its type. A non-null _value for a Password is
        /// masked as "****". A null _value maps to an empty string for Password and String, or to
        /// "Invalid Argument" for Integer, Enumeration and OrderedList. Otherwise _value is
        /// returned as is. Example: before any set, _value is String.Empty, so a Password returns
        /// "****" and every other type returns an empty string.
        /// </summary>
        [ManagementProbe]
        [ManagementQualifier("Description", Value = "BIOS Setting Value")]
        public String Value
        {
            get
            {
                BiosSetting settingValue = biosconfSettings.ReadSetting(sLableName);

                if (_value != null && settingValue.Type == BiosSettingType.Password)
                {
                    return "****";
                } else if (_value == null)
                {
                    if (settingValue.Type == BiosSettingType.Password || settingValue.Type == BiosSettingType.String)
                    {
                        return string.Empty;
                    } else if (settingValue.Type == BiosSettingType.Integer || settingValue.Type == BiosSettingType.Enumeration || settingValue.Type == BiosSettingType.OrderedList)
                    {
                        return "Invalid Argument";
                    }
                }
                return _value;
            }

            // The stored value is taken from the setting's current value as read back from the
            // configuration, converted with ToString for Integer, Enumeration and OrderedList. For
            // any other type it becomes null, which the getter then maps according to the type.
            set
            {
                BiosSetting current = biosconfSettings.ReadSetting(sLableName);
                if (current.Type == BiosSettingType.Integer)
                {
                    BiosNumericSetting setting = biosconfSettings.ReadSetting(sLableName) as BiosNumericSetting;
                    _value = setting.Value.ToString();
                } else if (current.Type == BiosSettingType.Enumeration)
                {
                    BiosEnumerationSetting setting1 = biosconfSettings.ReadSetting(sLableName) as BiosEnumerationSetting;
                    _value = setting1.Value.ToString();
                } else if (current.Type == BiosSettingType.OrderedList)
                {
                    BiosOrderedListSetting setting3 = biosconfSettings.ReadSetting(sLableName) as BiosOrderedListSetting;
                    _value = setting3.Value.ToString();
                } else
                {
                    _value = null;
                }
            }
        }

        
        /// <summary>
        /// Starts as String.Empty rather than null, so the getter's null branch is reached only
        /// after the setter has run on a setting whose type is not Integer, Enumeration or
        /// OrderedList.
        /// </summary>
        private string _value = String.Empty;

        /// <summary>
        /// Re-reads the setting's type on every call. Example: an Enumeration setting whose alias
        /// definition had Min 1 reports 0, while an Integer setting with the same definition
        /// reports 1.
        /// </summary>
        [ManagementProbe]
        [ManagementQualifier("Description", Value = "Minimum Value")]
        public uint Min
        {
            get
            {
                BiosSetting settingValue = biosconfSettings.ReadSetting(sLableName);

                if (settingValue.Type == BiosSettingType.Integer || settingValue.Type == BiosSettingType.Password || settingValue.Type == BiosSettingType.String)
                {
                    return this._minValue;
                }
                return 0;
            }

        }

        /// <summary>
        /// Same type rule as Min: the stored maximum for Integer, Password and String, and 0 for
        /// every other type.
        /// </summary>
        [ManagementProbe]
        [ManagementQualifier("Description", Value = "Maximum Value")]
        public uint Max
        {
            get
            {
                BiosSetting settingValue = biosconfSettings.ReadSetting(sLableName);

                if (settingValue.Type == BiosSettingType.Integer || settingValue.Type == BiosSettingType.Password || settingValue.Type == BiosSettingType.String)
                {
                    return this._maxValue;
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns false for OrderedList, Integer and Enumeration, true for Password and String,
        /// and the stored field for any other type.
        /// </summary>
        [ManagementProbe]
        [ManagementQualifier("Description", Value = "Has Value")]
        public bool HasValue
        {
            get
            {
                BiosSetting settingValue = biosconfSettings.ReadSetting(sLableName);

                if (settingValue.Type == BiosSettingType.OrderedList || settingValue.Type == BiosSettingType.Integer || settingValue.Type == BiosSettingType.Enumeration)
                {
                    return false;
                } else if (settingValue.Type == BiosSettingType.Password || settingValue.Type == BiosSettingType.String)
                {
                    return true;
                } else
                {
                    return this._hasValue;
                }
            }
        }

        [ManagementProbe]
        [ManagementQualifier("Description", Value = "Publisher name")]
        public override string Publisher
        {
            get { return BIOSPropertyInstance.publisher; }
        }
        #endregion Properties

        #region Instance Manipulation and Enumeration

        /// <summary>
        /// Binds by key. The name comparison runs before ReadSetting, so thanks to &amp;&amp; the
        /// BIOS is read only for matching names, and the first match whose read returns non-null
        /// wins. The instance carries the alias file's spelling: "boot order" binds to a definition
        /// named "Boot Order" and reports "Boot Order" as its key.
        /// </summary>
        [ManagementBind]
        public static BIOSPropertyInstance GetInstance([ManagementName("SettingsLable")] String settingsLable)
        {
            try
            {
                // The using block disposes this temporary configuration even when returning from
                // inside the loops.
                using (BiosConfiguration biosconf = new BiosConfiguration())
                {
                    CollectionOf<AliasSetting> aliasSettings = new Builder(string.Empty).FromEmbeddedAliasFile(false);
                    if (aliasSettings != null)
                    {
                        foreach (AliasSetting alias in aliasSettings)
                        {
                            foreach (AliasSetting.SettingDefinition sd in alias.Settings)
                            {
                                try
                                {
                                    // A read that throws for a matching name is logged, and the
                                    // search continues with the remaining definitions.
                                    if (string.Equals(sd.Name, settingsLable, StringComparison.OrdinalIgnoreCase) && biosconf.ReadSetting(sd.Name) != null)
                                    {
                                        return make_property(sd.Name, Convert.ToUInt32(sd.Min), Convert.ToUInt32(sd.Max));
                                    }
                                } catch(Exception e)
                                {
                                    State.logger.verbose("GetInstance: " + e.Message);
                                }
                            }
                        }
                    }
                }

            } catch (System.Exception e) {
                State.logger.verbose("GetInstance: " + e.Message);
                State.logger.verbose(e.StackTrace);
            }
            // Reached when no definition matches, when the alias collection is null, or after any
            // exception caught above; callers see the same not-found result in each case.
            throw new InstanceNotFoundException();
        }

        /// <summary>
        /// WMI key property; it must equal the name GetInstance matched so a bound instance
        /// round-trips to the same key.
        /// </summary>
        [ManagementKey]
        [ManagementQualifier("Description", Value = "HP BIOS Lable")]
        public String SettingsLable
        {
            get { return this.sLableName; }
        }

        /// <summary>
        /// Retrieves provider Id
        /// </summary>
        [ManagementProbe()]
        [ManagementQualifier("Description", Value = "provider id")]
        public override string ID
        {
            get { return BIOSPropertyInstance.correlationId; }
        }
        #endregion Instance Manipulation and Enumeration

        #region Method Invocations
		
		/// <summary>
		/// Writes through this instance's configuration object using the stored setting name,
		/// passing existvalue through (empty by default). The backend's return code is cast to uint
		/// and returned unchanged.
		/// </summary>
		[ManagementTask]
        public uint Set(String value, String existvalue="")
        {
            return (uint)biosconfSettings.WriteSetting(sLableName, value, existvalue);
        }

        /// <summary>
        /// The parse check comes before the rollback check, so the rollback flag is consulted only
        /// for a document that decoded successfully. Either failure returns an empty response
        /// string with the matching disposition code.
        /// </summary>
        [ManagementTask]
        public int get(string xmlDocument, out string xmlResponse)
        {
            State.logger.verbose("Received I0 - get");
            var parser = new DocumentParser();
            List<SiamDirective> directives;
            bool requestWantsRollback;

            DocumentDispositionCode result = parser.DecodeRequestDirectives(xmlDocument, out directives, out requestWantsRollback,
                                                                            SiamRequestDirectiveType.Get);
            if (result != DocumentDispositionCode.Success)
            {
                State.logger.verbose("getRequestDirective failed to process input");
                xmlResponse = "";
                return (int)result;
            }

            if (requestWantsRollback == true)
            {
                State.logger.verbose("Rollback not supported on a get operation");
                xmlResponse = "";
                return (int)DocumentDispositionCode.RollbackRequestNotValidForThisRequestMethod;
            }

            var getResultsDoc = new SiamGetResponse
            {
                responses = new List<SiamGetItemResponse>()
            };

            // The foreach casts each element to SiamGet, so it relies on the parser returning only
            // that type for a Get request; any other element type throws InvalidCastException.
            foreach (SiamGet directive in directives)
            {
                getResultsDoc.responses.Add(evaluateGetOperation(directive));
            }


            // The returned code comes from serialization with Success, not from the per-item
            // codes. A well-formed request therefore succeeds as a whole even though every item
            // reports unsupported.
            result = getResultsDoc.toXml(DocumentDispositionCode.Success, out xmlResponse);

            return (int)result;
        }

        
        /// <summary>
        /// Same flow as get but decoded as a Put request; each directive is cast to SiamPut and
        /// answered by evaluatePutOperation.
        /// </summary>
        [ManagementTask]
        public int put(string xmlDocument, out string xmlResponse)
        {
            State.logger.verbose("Received I0 - put");
            bool rollback = false;


            var parser = new DocumentParser();
            List<SiamDirective> directives;
            DocumentDispositionCode processingResult = parser.DecodeRequestDirectives(xmlDocument, out directives,
                                                                                      out rollback,
                                                                                      SiamRequestDirectiveType.Put);
            if (processingResult != DocumentDispositionCode.Success)
            {
                State.logger.verbose("putRequestDirectives failed to process input");
                xmlResponse = "";
                return (int)processingResult;
            }

            if (rollback)
            {
                State.logger.verbose("We don't support rollback currently, failing the request.");
                xmlResponse = "";
                return (int)DocumentDispositionCode.RollbackRequestNotValidForThisRequestMethod;
            }

            // Create a directive result object for transient results
            var putResultsDoc = new SiamPutResponse
            {
                responses = new List<SiamPutItemResponse>()
            };



            foreach (SiamPut directive in directives)
            {
                putResultsDoc.responses.Add(evaluatePutOperation(directive));
            }


            processingResult = putResultsDoc.toXml(DocumentDispositionCode.Success, out xmlResponse);

            return (int)processingResult;
        }

        
        /// <summary>
        /// Same flow as get but decoded as an Exec request; each directive is cast to SiamExec and
        /// answered by evaluateExecOperation.
        /// </summary>
        [ManagementTask]
        public int exec(string xmlDocument, out string xmlResponse)
        {
            bool rollback = false;
            var parser = new DocumentParser();
            State.logger.verbose("Received I0 - exec");
            List<SiamDirective> directives;
            DocumentDispositionCode processingResult = parser.DecodeRequestDirectives(xmlDocument, out directives,
                                                                                      out rollback,
                                                                                      SiamRequestDirectiveType.Exec);
            if (processingResult != DocumentDispositionCode.Success)
            {
                State.logger.verbose("execRequestDirectives failed to process input");
                xmlResponse = "";
                return (int)processingResult;
            }

            if (rollback)
            {
                State.logger.verbose("We don't support rollback currently, failing the request.");
                xmlResponse = "";
                return (int)DocumentDispositionCode.RollbackRequestNotValidForThisRequestMethod;
            }

            // Create a directive result object for transient results
            var execResultsDoc = new SiamExecResponse
            {
                responses = new List<SiamExecResponseMethodItem>()
            };



            foreach (SiamExec directive in directives)
            {
                execResultsDoc.responses.Add(evaluateExecOperation(directive));
            }


            processingResult = execResultsDoc.toXml(DocumentDispositionCode.Success, out xmlResponse);

            return (int)processingResult;
        }

        /// <summary>
        /// Every exec item gets the unsupported code, echoes the requested method name and takes
        /// its Info text from the shared disposition-code dictionary.
        /// </summary>
        private SiamExecResponseMethodItem evaluateExecOperation(SiamExec operation)
        {
            operation.Method.ToUpper();

            State.logger.verbose("Exec item not recognized: " + operation.Method);

            return new SiamExecResponseMethodItem()
            {
                Code = (int)ItemDispositionCode.VirtualTriggerMethodInvocationUnsupported,
                Method = operation.Method,
                Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.VirtualTriggerMethodInvocationUnsupported]
            };
        }

        /// <summary>
        /// Every get item gets the unsupported code, echoes the name, has an empty Value and takes
        /// its Info text from the shared dictionary.
        /// </summary>
        private SiamGetItemResponse evaluateGetOperation(SiamGet operation)
        {
            operation.Name.ToUpper();
            State.logger.verbose("Get item not recognized: " + operation.Name);

            return new SiamGetItemResponse()
            {
                Code = (int)ItemDispositionCode.VirtualTriggerMethodInvocationUnsupported,
                Name = operation.Name,
                Value = "",
                Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.VirtualTriggerMethodInvocationUnsupported]
            };
        }

        /// <summary>
        /// Every put item gets the unsupported code, echoes the name and takes its Info text from
        /// the shared dictionary; the response carries no value field.
        /// </summary>
        private SiamPutItemResponse evaluatePutOperation(SiamPut operation)
        {
            operation.Name.ToUpper();
            State.logger.verbose("Put item not recognized: " + operation.Name);

            return new SiamPutItemResponse()
            {
                Code = (int)ItemDispositionCode.VirtualTriggerMethodInvocationUnsupported,
                Name = operation.Name,
                Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.VirtualTriggerMethodInvocationUnsupported]
            };
        }


        #endregion Method Invocations
    }
    #endregion Settings Property Instance Provider
	    
    #region Settings Command Instance Provider
//
//    The SETTINGNAME for the HP_BIOSCommandInstanceProvider indicates a “WMI CommandProvider” which deals with the
//  Settings that have no values such as named Orders e.g.:
//      Settings.Lable,Settings.value
//
    [ManagementEntity(Name = "HP_BIOSCommandInstance")]
    [ManagementQualifier("Description", Value = "HP BIOS Settings Command Instance provider")]
    public class BIOSCommandInstance : SW_ManagedServiceBase, IzGenericInstanceServiceContract
    {
        /// <summary>
        /// The three constants are returned unchanged by the ID, Description and Publisher
        /// overrides below.
        /// </summary>
        internal const String name = "HP_BIOSCommandInstanceProvider";
        internal const String correlationId = "F0F766FA-9FCF-4EB4-AB74-0B0DF8DEB710";
        internal const String publisher = "HP Inc.";

        /// <summary>
        /// Alias group name, used as the WMI key of this instance.
        /// </summary>
        private String _settingsProperty;

        public BIOSCommandInstance(String name)
        {
            _settingsProperty = name;
        }

        private static BIOSCommandInstance make_property(String aliasname)
        {
            return new BIOSCommandInstance(aliasname);
        }

        /// <summary>
        /// Yields one instance per alias group without touching the BIOS, so groups are listed even
        /// when their settings are unreadable, unlike the property enumerator. No try surrounds the
        /// alias load, so a failure there propagates to the caller, and a null collection yields
        /// nothing.
        /// </summary>
        [ManagementEnumerator]
        public static IEnumerable Instances()
        {
            CollectionOf<AliasSetting> aliasSettings = new Builder(string.Empty).FromEmbeddedAliasFile(false);
			
			State.logger.verbose("Alias Name {0}", Convert.ToString(aliasSettings));
            
			if (aliasSettings != null)
			{
				foreach (AliasSetting alias in aliasSettings)
				{
					yield return make_property(alias.Name);					
				}
			}
        }

        /// <summary>
        /// Retrieves provider Id
        /// </summary>
        [ManagementProbe()]
        [ManagementQualifier("Description", Value = "provider id")]
        public override string ID
        {
            get { return BIOSCommandInstance.correlationId; }
        }

        [ManagementKey]
        [ManagementQualifier("Description", Value = "HP BIOS Setting")]
        public String SettingsProperty
        {
            // Returns the alias spelling stored at construction, which GetInstance also uses, so
            // keys stay consistent between enumeration and binding.
            get { return this._settingsProperty; }
        }

        /// <summary>
        /// Retrieves provider description information
        /// </summary>
        [ManagementProbe()]
        [ManagementQualifier("Description", Value = "Provider description")]
        public override String Description
        {
            get { return BIOSCommandInstance.name; }
        }

        [ManagementProbe]
        [ManagementQualifier("Description", Value = "Publisher name")]
        public override string Publisher
        {
            get { return BIOSCommandInstance.publisher; }
        }
        /// <summary>
        /// Retrieves provider version information
        /// </summary>
        [ManagementProbe()]
        [ManagementQualifier("Description", Value = "Provider version")]
        public String Version
        {
            // Reports the product version stamped on the assembly file that contains this code.
            get
            {
                return (FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion);
            }
        }

        /// <summary>
        /// Matches the requested key against alias group names case-insensitively and returns the
        /// first match under the alias file's spelling. No BIOS read is involved. No match, a null
        /// collection or a caught exception all end in InstanceNotFoundException.
        /// </summary>
        [ManagementBind]
        public static BIOSCommandInstance GetInstance([ManagementName("SettingsProperty")] String prop)
        {
            try
            {
                CollectionOf<AliasSetting> aliasSettings = new Builder(string.Empty).FromEmbeddedAliasFile(false);
				State.logger.verbose("Alias Name {0}", Convert.ToString(aliasSettings));
				
                if (aliasSettings != null)
                {
                    foreach (AliasSetting alias in aliasSettings)
                    {
						if (string.Equals(alias.Name, prop, StringComparison.OrdinalIgnoreCase))
						{
							return make_property(alias.Name);
						}
                    }
                }
            }
            catch (System.Exception e)
            {
                State.logger.verbose("GetInstance: " + e.Message);
                State.logger.verbose(e.StackTrace);
            }
            throw new InstanceNotFoundException();
        }

        #region Method Invocations

        /// <summary>
        /// Same decode, rollback rejection and per-directive unsupported responses as the property
        /// provider's get; the overall code comes from serialization.
        /// </summary>
        [ManagementTask]
        public int get(string xmlDocument, out string xmlResponse)
        {
            State.logger.verbose("Received I0 - get");
            var parser = new DocumentParser();
            List<SiamDirective> directives;
            bool requestWantsRollback;

            DocumentDispositionCode result = parser.DecodeRequestDirectives(xmlDocument, out directives, out requestWantsRollback,
                                                                            SiamRequestDirectiveType.Get);
            if (result != DocumentDispositionCode.Success)
            {
                State.logger.verbose("getRequestDirective failed to process input");
                xmlResponse = "";
                return (int)result;
            }

            if (requestWantsRollback == true)
            {
                State.logger.verbose("Rollback not supported on a get operation");
                xmlResponse = "";
                return (int)DocumentDispositionCode.RollbackRequestNotValidForThisRequestMethod;
            }

            var getResultsDoc = new SiamGetResponse
            {
                responses = new List<SiamGetItemResponse>()
            };

            foreach (SiamGet directive in directives)
            {
                getResultsDoc.responses.Add(evaluateGetOperation(directive));
            }


            result = getResultsDoc.toXml(DocumentDispositionCode.Success, out xmlResponse);

            return (int)result;
        }

        /// <summary>
        /// Every get item gets the unsupported code, echoes the name, has an empty Value and takes
        /// its Info text from the shared dictionary.
        /// </summary>
        private SiamGetItemResponse evaluateGetOperation(SiamGet operation)
        {
            operation.Name.ToUpper();
            State.logger.verbose("Get item not recognized: " + operation.Name);

            return new SiamGetItemResponse()
            {
                Code = (int)ItemDispositionCode.VirtualTriggerMethodInvocationUnsupported,
                Name = operation.Name,
                Value = "",
                Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.VirtualTriggerMethodInvocationUnsupported]
            };
        }

        
        /// <summary>
        /// Same flow as get but decoded as a Put request; each directive is cast to SiamPut, and
        /// the overall code comes from serialization with Success.
        /// </summary>
        [ManagementTask]
        public int put(string xmlDocument, out string xmlResponse)
        {
            State.logger.verbose("Received I0 - put");
            bool rollback = false;


            var parser = new DocumentParser();
            List<SiamDirective> directives;
            DocumentDispositionCode processingResult = parser.DecodeRequestDirectives(xmlDocument, out directives,
                                                                                      out rollback,
                                                                                      SiamRequestDirectiveType.Put);
            if (processingResult != DocumentDispositionCode.Success)
            {
                State.logger.verbose("putRequestDirectives failed to process input");
                xmlResponse = "";
                return (int)processingResult;
            }

            if (rollback)
            {
                State.logger.verbose("We don't support rollback currently, failing the request.");
                xmlResponse = "";
                return (int)DocumentDispositionCode.RollbackRequestNotValidForThisRequestMethod;
            }

            // Create a directive result object for transient results
            var putResultsDoc = new SiamPutResponse
            {
                responses = new List<SiamPutItemResponse>()
            };



            foreach (SiamPut directive in directives)
            {
                putResultsDoc.responses.Add(evaluatePutOperation(directive));
            }


            processingResult = putResultsDoc.toXml(DocumentDispositionCode.Success, out xmlResponse);

            return (int)processingResult;
        }

        /// <summary>
        /// Every put item gets the unsupported code, echoes the name and takes its Info text from
        /// the shared dictionary.
        /// </summary>
        private SiamPutItemResponse evaluatePutOperation(SiamPut operation)
        {
            operation.Name.ToUpper();
            State.logger.verbose("Put item not recognized: " + operation.Name);

            return new SiamPutItemResponse()
            {
                Code = (int)ItemDispositionCode.VirtualTriggerMethodInvocationUnsupported,
                Name = operation.Name,
                Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.VirtualTriggerMethodInvocationUnsupported]
            };
        }

        
        /// <summary>
        /// Same flow as get but decoded as an Exec request; each directive is cast to SiamExec and
        /// answered by evaluateExecOperation.
        /// </summary>
        [ManagementTask]
        public int exec(string xmlDocument, out string xmlResponse)
        {
            bool rollback = false;
            var parser = new DocumentParser();
            State.logger.verbose("Received I0 - exec");
            List<SiamDirective> directives;
            DocumentDispositionCode processingResult = parser.DecodeRequestDirectives(xmlDocument, out directives,
                                                                                      out rollback,
                                                                                      SiamRequestDirectiveType.Exec);
            if (processingResult != DocumentDispositionCode.Success)
            {
                State.logger.verbose("execRequestDirectives failed to process input");
                xmlResponse = "";
                return (int)processingResult;
            }

            if (rollback)
            {
                State.logger.verbose("We don't support rollback currently, failing the request.");
                xmlResponse = "";
                return (int)DocumentDispositionCode.RollbackRequestNotValidForThisRequestMethod;
            }

            // Create a directive result object for transient results
            var execResultsDoc = new SiamExecResponse
            {
                responses = new List<SiamExecResponseMethodItem>()
            };



            foreach (SiamExec directive in directives)
            {
                execResultsDoc.responses.Add(evaluateExecOperation(directive));
            }


            processingResult = execResultsDoc.toXml(DocumentDispositionCode.Success, out xmlResponse);

            return (int)processingResult;
        }

        /// <summary>
        /// Every exec item gets the unsupported code, echoes the method name and takes its Info
        /// text from the shared dictionary.
        /// </summary>
        private SiamExecResponseMethodItem evaluateExecOperation(SiamExec operation)
        {
            operation.Method.ToUpper();

            State.logger.verbose("Exec item not recognized: " + operation.Method);

            return new SiamExecResponseMethodItem()
            {
                Code = (int)ItemDispositionCode.VirtualTriggerMethodInvocationUnsupported,
                Method = operation.Method,
                Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.VirtualTriggerMethodInvocationUnsupported]
            };
        }

        [ManagementTask]
        public uint Execute(uint enumdata, string password)
        {
            return 1;
        }
		
		#endregion Method Invocations
    }
	#endregion Settings Command Instance Provider
}
