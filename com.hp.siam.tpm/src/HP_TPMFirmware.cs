/*
 * Exposes a singleton WMI provider that answers get, put and exec requests sent as XML documents,
 * and through exec flashes the machine's TPM firmware between 1.2 and 2.0 builds. Each public task
 * decodes its document with DocumentParser, rejects rollback, evaluates the directives in order
 * and serializes the collected item responses back to XML, returning the resulting code. The
 * UpdateTPMFirmware path runs a fixed chain: ExtractParameters, GetCurrentFirmwareVersion (a
 * Win32_Tpm query), ValidateOSRules and DetermineFirmwareBinFile. It then flashes through the
 * shared static tpmwmi instance, retries with alternate image files and can restart the machine at
 * once. Exit codes are mapped to enTPM_STATUS_CODE and then to text for the response item, while
 * registration, logging and managed mode all go through the shared State object.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Management.Instrumentation;
using System.Management;
using System.Collections.Generic;
using com.hp.siam.tpm;
using com.hp.siam.models;
using com.hp.siam.core;
using System.Runtime.Remoting.Contexts;
using com.hp.dfm.tpmwmi;


namespace com.hp.siam.tpm
{
    /// <summary>
    /// Singleton = true makes WMI expose a single keyless instance. The constructor pins its
    /// identity to correlationId and every handler below is static, so no per-instance state
    /// exists.
    /// </summary>
    [ManagementEntity(Name = "HP_TPMFirmware", Singleton = true)]
    [ManagementQualifier("Description", Value = "HP TPM Firmware")]
    public class HP_TPMFirmware : SW_ManagedServiceBase, com.hp.siam.contracts.IzGenericSingletonServiceContract
    {
        /// <summary>
        /// Reported as Description, returned by a get of DESCRIPTION, and passed as the display
        /// name when registering.
        /// </summary>
        internal const string name = "HP_TPMFirmware Provider";
        /// <summary>
        /// Used only as the identifier argument to State.Register.
        /// </summary>
        internal const string identifier = "hp-tpm-firmware-provider";
        /// <summary>
        /// Serves as the ID property, the value of a get of ID, and the correlation argument to
        /// State.Register. Changing it changes the identity the provider both registers and
        /// reports.
        /// </summary>
        internal const string correlationId = "9391f32e-0945-4ac7-ac29-e2ca053d4d1d";
        /// <summary>
        /// Reported as Publisher and returned by a get of PUBLISHER.
        /// </summary>
        internal const string publisher = "HP Inc.";

        /// <summary>
        /// One object shared by every exec call in the process; all flash attempts, including the
        /// alternate-file retries, go through it.
        /// </summary>
        internal static TpmFirmware tpmwmi = new TpmFirmware();

        /// <summary>
        /// Firmware builds recognized on the chip, named by family plus the Major.Minor string from
        /// Win32_Tpm.ManufacturerVersion; for example "7.61" becomes TPM20_761. UNKNOWN is the
        /// default left when the query fails or the string is unlisted, and these names appear
        /// verbatim in get responses.
        /// </summary>
        private enum enCURRENT_VER
        {
            UNKNOWN,
            TPM12_640,
            TPM12_641,
            TPM12_643,
            TPM20_740,
            TPM20_741,
            TPM20_760,
            TPM20_761,
            TPM20_762,
            TPM20_763,
        }

        /// <summary>
        /// Destination family parsed from the targetVersion parameter. UNKNOWN means the parameter
        /// was absent or not exactly "TPM1.2" or "TPM2.0".
        /// </summary>
        private enum enTARGET_VER
        {
            UNKNOWN,
            TPM12,
            TPM20,
        }

        /// <summary>
        /// Outcome of DetermineFirmwareBinFile. UpdateTPMFirmware flashes only on SUPPORTED_UPDATE,
        /// treats ALREADY_SUPPORTED_UPDATE as success without flashing, and treats anything else as
        /// unsupported versions; the shown code never returns UNKNOWN.
        /// </summary>
        private enum enDETERMINE_FIRMWARE_UPDATE_FILE
        {
            UNKNOWN,
            UNSUPPORTED_UPDATE,
            SUPPORTED_UPDATE,
            ALREADY_SUPPORTED_UPDATE,
        }

        /// <summary>
        /// WMI binds through this constructor. Registration happens only while State.IsRegistered
        /// is false, so repeated binds in the same process don't register again.
        /// </summary>
        [ManagementBind]
        public HP_TPMFirmware()
        {
            State.logger.tracein();

            // Our provider should be a singleton with only one instance
            this.ID = correlationId;

            if (!State.IsRegistered)
            {
                // Version and module ID both come from the executing assembly, so a rebuild
                // changes the ModuleVersionId passed to registration even when the version number
                // stays the same.
                Assembly thisAssembly = Assembly.GetExecutingAssembly();
                string myAssemblyVersion = thisAssembly.GetName().Version.ToString();
                Guid myAssemblyGuid = thisAssembly.ManifestModule.ModuleVersionId;

                // Register with SIAM
                State.Register(HP_TPMFirmware.identifier, HP_TPMFirmware.name, myAssemblyVersion, HP_TPMFirmware.publisher, HP_TPMFirmware.correlationId, myAssemblyGuid);
            }

            State.logger.traceout();
        }

        /// <summary>
        ///  Mandatory properties
        ///  
        /// There are mandatory properties for each SIAM provider.
        ///  
        /// The mandatory properties are:
        /// ID
        /// Description
        /// Publisher
        ///  
        /// The ManagementQualifier describes the property (maps directly to the SSM Describe method).
        /// The "Get" method will return the value of the property.
        /// </summary>
        [ManagementProbe]
        [ManagementQualifier("Description", Value = "Provider ID")]
        public override string ID
        {
            // Always the fixed correlationId, so the value assigned in the constructor and the
            // value read here agree.
            get
            {
                return correlationId;
            }
        }

        [ManagementProbe]
        [ManagementQualifier("Description", Value = "TPM Provider")]
        public override string Description
        {
            get
            {
                return name;
            }
        }

        [ManagementProbe]
        [ManagementQualifier("Description", Value = "HP Inc.")]
        public override string Publisher
        {
            get
            {
                return publisher;
            }
        }

        [ManagementProbe]
        [ManagementQualifier("Description", Value = "Provider version")]
        public string Version
        {
            // Gives the same string that a get of VERSION returns.
            get
            {
                // Get this AssemblyInfo.cs first property from the current executing assembly
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        [ManagementProbe]
        [ManagementQualifier("Description", Value = "Version of TPM firmware currently installed")]
        public string CurrentTPMVersion
        {
            // Each read runs the Win32_Tpm query again and ignores its success flag. A failed or
            // unrecognized query therefore reads as "UNKNOWN", and a recognized one as the enum
            // name, such as "TPM12_643".
            get
            {
                enCURRENT_VER eCurrentFirmwareVersion;
                GetCurrentFirmwareVersion(out eCurrentFirmwareVersion);
                return eCurrentFirmwareVersion.ToString();
            }
        }


        /// <summary>
        /// Process the Get method
        /// </summary>
        /// <param name="xmlDocument">The XML document from SSM</param>
        /// <param name="xmlResponse">The XML response document to be sent back to SSM</param>
        /// <returns></returns>
        [ManagementTask]
        public static int get(string xmlDocument, out string xmlResponse)
        {
            State.logger.tracein();
            // Starting value only; every branch below overwrites it with the parser's code, the
            // rollback code, or the code from toXml.
            int iRet = (int)DocumentDispositionCode.CSP_ErrorNotFound;

            DocumentParser siamDocumentParser = new DocumentParser();

            State.logger.verbose("Received GET document: ", xmlDocument);

            List<SiamDirective> directives;

            // Is rollback enabled (must be false for a "get" request.
            bool bRollbackEnabled = false;
            // The Get type tells the parser which directive kind to build. The casts to SiamGet in
            // the loop below rely on it.
            DocumentDispositionCode response = siamDocumentParser.DecodeRequestDirectives(xmlDocument, out directives, out bRollbackEnabled, SiamRequestDirectiveType.Get);
            // On a parse failure the parser's disposition code is returned as is and the response
            // text is empty, so the caller gets no item results at all.
            if (response != DocumentDispositionCode.Success)
            {
                State.logger.verbose("DecodeRequestDirectives() failed to process input.  response = {0}", response);
                xmlResponse = "";
                iRet = (int)response;
            }
            else
            {
                // Rollback must be false for a "get" request
                if (bRollbackEnabled)
                {
                    State.logger.warning("Rollback not supported on a get operation");
                    xmlResponse = "";
                    iRet = (int)DocumentDispositionCode.CSP_ErrorInvalidOperationsInHistory;
                }
                else
                {
                    // The result of each operation (where "operation" is a GET/PUT/EXEC) will yield a code and possibly other data depending upon the operation.
                    // We'll need to aggregate that into a list that will be returned to the SIAM Supervisor

                    SiamGetResponse siamGetResponse = new SiamGetResponse();
                    siamGetResponse.responses = new List<SiamGetItemResponse>();

                    State.logger.verbose("Found {0} directives", directives.Count);

                    // Items are added in directive order, one per directive. An unrecognized name
                    // still yields a Failure item instead of stopping the loop, and zero
                    // directives give an empty list.
                    foreach (SiamDirective siamDirective in directives)
                    {
                        SiamGet getDirective = (SiamGet)siamDirective;
                        State.logger.verbose("Adding directive {0}", getDirective.Name);
                        siamGetResponse.responses.Add(evaluateGetOperation(getDirective));
                    }

                    // The request-level code is Success even when items failed, because per-item
                    // codes carry those failures; the returned int is whatever toXml reports.
                    iRet = (int)siamGetResponse.toXml(DocumentDispositionCode.Success, out xmlResponse);
                }
            }

            State.logger.traceout("iRet = {0}", iRet);
            return iRet;
        }

        /// <summary>
        /// This function handles the evaluation of an individual 'Get' operation in the event that there was more than one.
        /// 
        /// An example Get request looks like this:
        /// 
        /// <HP_Sys_siam>
        ///     <Directives>
        ///         <Operation class="get">
        ///             <Property name="Name">
        ///                 <OPtions Specified="true" />
        ///             </Property>
        ///         </Operation>
        ///         <Operation class="get">
        ///             <Property name="Version">
        ///                 <OPtions Specified="true" />
        ///             </Property>
        ///         </Operation>
        ///     </Directives>
        /// </HP_Sys_siam>
        /// 
        /// 
        /// </summary>
        /// <param name="operation"></param>
        /// <returns></returns>
        private static SiamGetItemResponse evaluateGetOperation(SiamGet operation)
        {
            // Matching is case-insensitive through ToUpper, while the reply echoes the name as
            // sent. For example, "version" hits the VERSION case and comes back with Name
            // "version" and the assembly version as Value.
            State.logger.tracein("operation.Name = '{0}'", operation.Name);
            SiamGetItemResponse siamGetResponseItem = new SiamGetItemResponse();

            switch (operation.Name.ToUpper())
            {
                // The lookup's success flag is ignored here, so a machine without a recognized TPM
                // still gets a Success item whose Value is "UNKNOWN".
                case "CURRENTTPMVERSION":
                    enCURRENT_VER eCurrentFirmwareVersion;
                    GetCurrentFirmwareVersion(out eCurrentFirmwareVersion);

                    siamGetResponseItem = new SiamGetItemResponse
                    {
                        Code = (int)ItemDispositionCode.Success,
                        Name = operation.Name,
                        Value = eCurrentFirmwareVersion.ToString(),
                        Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.Success]
                    };
                    break;
                // ID, DESCRIPTION and PUBLISHER return the same constants as the matching probe
                // properties, so both routes report identical values.
                case "ID":
                    siamGetResponseItem = new SiamGetItemResponse
                    {
                        Code = (int)ItemDispositionCode.Success,
                        Name = operation.Name,
                        Value = HP_TPMFirmware.correlationId,
                        Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.Success]
                    };
                    break;
                case "DESCRIPTION":
                    siamGetResponseItem = new SiamGetItemResponse
                    {
                        Code = (int)ItemDispositionCode.Success,
                        Name = operation.Name,
                        Value = HP_TPMFirmware.name,
                        Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.Success]
                    };
                    break;
                case "PUBLISHER":
                    siamGetResponseItem = new SiamGetItemResponse
                    {
                        Code = (int)ItemDispositionCode.Success,
                        Name = operation.Name,
                        Value = HP_TPMFirmware.publisher,
                        Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.Success]
                    };
                    break;
                // Same value as the Version property. Convert.ToInt32 gives the same number as the
                // (int) casts in the other cases.
                case "VERSION":
                    siamGetResponseItem = new SiamGetItemResponse
                    {
                        Code = Convert.ToInt32(ItemDispositionCode.Success),
                        Name = operation.Name,
                        Value = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                        Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.Success]
                    };
                    break;
                // An unknown name fails only its own item, with an empty Value; the request as a
                // whole still reports Success.
                default:
                    State.logger.verbose("Item not recognized: " + operation.Name);
                    siamGetResponseItem = new SiamGetItemResponse
                    {
                        Code = Convert.ToInt32(ItemDispositionCode.Failure),
                        Name = operation.Name,
                        Value = "",
                        Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.Failure]
                    };
                    break;
            }

            State.logger.traceout("SiamGetItemResponse.Code = {0}", siamGetResponseItem.Code);
            return siamGetResponseItem;
        }

        /// <summary>
        /// Process the Put method
        /// </summary>
        /// <param name="xmlDocument">The XML document from SSM</param>
        /// <param name="xmlResponse">The XML response document to be sent back to SSM</param>
        /// <returns></returns>
        [ManagementTask]
        public static int put(string xmlDocument, out string xmlResponse)
        {
            // Follows the same decode, rollback and aggregation steps as get, over SiamPut
            // directives. exec also calls it for nested "put" parameters, so changes here affect
            // both entry points.
            State.logger.tracein();
            DocumentParser siamDocumentParser = new DocumentParser();
            int iRet;

            List<SiamDirective> directives;

            // Is rollback enabled (must be false for a put request.
            bool bRollbackEnabled = false;
            // The Put type makes the parser build SiamPut items, which the casts in the loop below
            // rely on.
            DocumentDispositionCode response = siamDocumentParser.DecodeRequestDirectives(xmlDocument, out directives, out bRollbackEnabled, SiamRequestDirectiveType.Put);
            if (response != DocumentDispositionCode.Success)
            {
                State.logger.verbose("DecodeRequestDirectives failed to process input. Response = {0}", response);
                xmlResponse = "";
                iRet = (int)response;
            }
            else
            {
                // Rollback should be false, as we have no inventory to roll back in this case
                if (bRollbackEnabled)
                {
                    // Rollback rejects the whole put request before any directive is evaluated;
                    // the response text is empty.
                    State.logger.warning("Rollback not supported");
                    xmlResponse = "";
                    iRet = (int)DocumentDispositionCode.CSP_ErrorInvalidOperationsInHistory;
                }
                else
                {
                    // The result of each operation (where "operation" is a GET/PUT/EXEC) will yield a code and possibly other data depending upon the operation.
                    // We'll need to aggregate that into a list that will be returned to the SIAM Supervisor

                    SiamPutResponse siamPutResponse = new SiamPutResponse();
                    siamPutResponse.responses = new List<SiamPutItemResponse>();

                    State.logger.verbose("Found {0} directives", directives.Count);

                    foreach (SiamDirective siamDirective in directives)
                    {
                        SiamPut putDirective = (SiamPut)siamDirective;
                        State.logger.verbose("Adding directive {0}", putDirective.Name);
                        siamPutResponse.responses.Add(evaluatePutOperation(putDirective));
                    }

                    // Request-level Success is returned even though every item below reports
                    // Failure.
                    iRet = (int)siamPutResponse.toXml(DocumentDispositionCode.Success, out xmlResponse);
                }
            }

            State.logger.traceout("iRet = {0}", iRet);
            return iRet;
        }

        /// <summary>
        /// This function handles the evaluation of an individual 'Put' operation in the event that there was more than one.
        /// 
        /// An example Put request looks like this:
        /// 
        /// Not Used.
        /// 
        /// 
        /// </summary>
        /// <param name="operation"></param>
        /// <returns></returns>
        private static SiamPutItemResponse evaluatePutOperation(SiamPut operation)
        {
            // No property can be written. The switch has only a default branch, so every put
            // directive, whatever its name, gets a Failure item with no Value.
            State.logger.tracein("operation.Name = '{0}'", operation.Name);

            switch (operation.Name.ToUpper())
            {
                default:
                    State.logger.verbose("Item not recognized: " + operation.Name);
                    SiamPutItemResponse siamPutResponseItemDef = new SiamPutItemResponse
                    {
                        Code = Convert.ToInt32(ItemDispositionCode.Failure),
                        Name = operation.Name,
                        Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.Failure]
                    };
                    State.logger.traceout("SiamPutItemResponse.Code = {0}", siamPutResponseItemDef.Code);
                    return siamPutResponseItemDef;
            }

        }

        /// <summary>
        /// Process the Execute method
        /// </summary>
        /// <param name="xmlDocument">The XML document from SSM</param>
        /// <param name="xmlResponse">The XML response document to be sent back to SSM</param>
        /// <returns></returns>
        [ManagementTask]
        public static int exec(string xmlDocument, out string xmlResponse)
        {
            // Unlike get and put, exec handles managed-mode switching inline and can forward
            // nested put documents before evaluating each directive.
            State.logger.tracein();
            DocumentParser siamDocumentParser = new DocumentParser();
            int iRet;

            List<SiamDirective> directives;

            // Is rollback enabled (must be false for an exec request.
            bool bRollbackEnabled = false;
            DocumentDispositionCode response = siamDocumentParser.DecodeRequestDirectives(xmlDocument, out directives, out bRollbackEnabled, SiamRequestDirectiveType.Exec);
            if (response != DocumentDispositionCode.Success)
            {
                State.logger.verbose("DecodeRequestDirectives failed to process input. Response = {0}", response);
                xmlResponse = "";
                iRet = (int)response;
            }
            else
            {
            
                // The result of each operation (where "operation" is a GET/PUT/EXEC) will yield a code and possibly other data depending upon the operation.
                // We'll need to aggregate that into a list that will be returned to the SIAM Supervisor

                SiamExecResponse siamExecResponse = new SiamExecResponse();
                // The list is created before the rollback test, so on rollback it is simply
                // dropped and an empty response text is returned.
                siamExecResponse.responses = new List<SiamExecResponseMethodItem>();

                // As in get and put, rollback fails the whole request without touching any
                // directive.
                if (bRollbackEnabled)
                {
                    // Rollback should be false, as we have no inventory to roll back in this case

                    State.logger.warning("Rollback not supported");
                    xmlResponse = "";
                    iRet = (int)DocumentDispositionCode.CSP_ErrorInvalidOperationsInHistory;
                }
                else
                {
                    State.logger.verbose("Found {0} directives", directives.Count);

                    foreach (SiamDirective siamDirective in directives)
                    {
                        SiamExec execDirective = (SiamExec)siamDirective;
                        // Method names are compared case-sensitively. A failed managed-mode change
                        // adds a Failure item and skips evaluateExecOperation via continue; a
                        // successful one falls through to it, which adds a Success item. Either
                        // way each directive yields one item.
                        if (execDirective.Method.Equals("SetComponentManagedMode"))
                        {
                            // The correlation identifier registered in State is passed, not this
                            // class's constant.
                            if (!State.managedMode.SetComponentManagedMode(execDirective, State.RegisteredProviderCorrelationIdentifier))
                            {
                                SiamExecResponseMethodItem siamExecResponseItemDef = new SiamExecResponseMethodItem
                                {
                                    Code = Convert.ToInt32(ItemDispositionCode.Failure),
                                    Method = execDirective.Method,
                                    Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.Failure]
                                };
                                siamExecResponse.responses.Add(siamExecResponseItemDef);
                                continue;
                            }
                        }
                        else
                        {
                            // For any other method, each parameter named "put" with a non-empty
                            // value runs as a full put request before the directive itself is
                            // evaluated. That put's response text lands in xmlResponse and is
                            // replaced when the exec response is serialized below, so it never
                            // reaches the caller. The parameter stays in the directive, so
                            // ExtractParameters later logs it as unknown.
                            foreach (SiamExecParameter execPar in execDirective.Parameters)
                            {
                                if (execPar.Name.Equals("put"))
                                {
                                    if (!String.IsNullOrEmpty(execPar.Value))
                                    {
                                        State.logger.verbose("SetComponentManagedMode(), b.Name = {0}", execPar.Name);
                                        State.logger.verbose("SetComponentManagedMode(), b.Name = {0}", execPar.Value);
                                        // The parameter value must itself be a complete put
                                        // document, because it goes through DocumentParser again
                                        // inside put.
                                        string strPUTXMLDoc = execPar.Value;
                                        State.logger.verbose("SetComponentManagedMode(), strPUTXMLDoc = {0}", strPUTXMLDoc);
                                        put(strPUTXMLDoc, out xmlResponse);
                                    }
                                    else
                                    {
                                        State.logger.verbose("SetComponentManagedMode(), b.Value is empty");
                                    }
                                }
                            }
                        }

                        State.logger.verbose("Adding directive {0}", execDirective.Method);
                        // Reached for every directive except a failed SetComponentManagedMode,
                        // which has already added its own item.
                        siamExecResponse.responses.Add(evaluateExecOperation(execDirective));
                    }

                    // As with get, the request-level code is Success and individual failures sit
                    // in the items.
                    iRet = (int)siamExecResponse.toXml(DocumentDispositionCode.Success, out xmlResponse);
                }


            }

            State.logger.traceout("iRet = {0}", iRet);
            return iRet;
        }

        /// <summary>
        /// This function handles the evaluation of an individual 'Exec' operation in the event that there was more than one.
        /// 
        /// An example Exec request looks like this:
        /// 
        /// <HP_Sys_siam>
        ///     <Directives>
        ///         <Operation class="exec">
        ///             <Method name="UpdateTPMFirmware" />
        ///         </Operation>
        ///     </Directives>
        /// </HP_Sys_siam>
        /// 
        /// 
        /// </summary>
        /// <param name="operation"></param>
        /// <returns></returns>
        private static SiamExecResponseMethodItem evaluateExecOperation(SiamExec operation)
        {
            // Exact, case-sensitive match on Method. For example, "updatetpmfirmware" falls to
            // default and fails, unlike get names, which are upper-cased first.
            State.logger.tracein("operation.Method = '{0}'", operation.Method);
            SiamExecResponseMethodItem siamExecMethodResponse;

            switch (operation.Method)
            {
                case "UpdateTPMFirmware":
                    siamExecMethodResponse = UpdateTPMFirmware(operation);
                    break;

                // Reaching here means exec has already applied the managed-mode change
                // successfully, since a failure there skips this call.
                case "SetComponentManagedMode":
                    siamExecMethodResponse = new SiamExecResponseMethodItem
                    {
                        Code = Convert.ToInt32(ItemDispositionCode.Success),
                        Method = operation.Method,
                        Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.Success]
                    };
                    break;

                default:
                    siamExecMethodResponse = new SiamExecResponseMethodItem
                    {
                        Code = Convert.ToInt32(ItemDispositionCode.Failure),
                        Method = operation.Method,
                        Info = SiamDirective.ItemDispositionCodeDictionary[ItemDispositionCode.Failure]
                    };
                    break;
            }

            State.logger.traceout("SiamExecResponseMethodItem.Code = {0}", siamExecMethodResponse.Code);
            return siamExecMethodResponse;
        }

        /// <summary>
        /// Each guard maps its own failure to one status code, in order: missing parameters,
        /// unreadable current version, OS rules, then an unsupported version pair. Only a
        /// SUPPORTED_UPDATE reaches the flash. The final enTPM_STATUS_CODE, not an
        /// ItemDispositionCode, becomes the item's Code, and its text becomes Info.
        /// </summary>
        private static SiamExecResponseMethodItem UpdateTPMFirmware(SiamExec operation)
        {
            State.logger.tracein();
            enTPM_STATUS_CODE eStatusCode = enTPM_STATUS_CODE.TPM_STATUS_SUCCESS;
            SiamExecResponseMethodItem siamExecMethodResponse;
            enTARGET_VER eTargetVer;
            bool bReboot = false;

            // Both targetVersion and reboot must be present and valid; without them nothing else
            // in the chain runs.
            if (ExtractParameters(operation, out eTargetVer, out bReboot))
            {
                enCURRENT_VER eCurrentFirmwareVersion;
                // A false result covers no Win32_Tpm instance, a WMI error and an unlisted
                // ManufacturerVersion alike. All three are reported as
                // CURRENT_VERSION_NOT_SUPPORTED.
                if (GetCurrentFirmwareVersion(out eCurrentFirmwareVersion))
                {
                    if (ValidateOSRules(eCurrentFirmwareVersion, eTargetVer))
                    {
                        string sFirmwareFile;
                        // sFirmwareFile is a bare file name taken from the table, and it is handed
                        // straight to tpmwmi.
                        enDETERMINE_FIRMWARE_UPDATE_FILE eDetermineFirmwareUpdateFile = DetermineFirmwareBinFile(eCurrentFirmwareVersion, eTargetVer, out sFirmwareFile);
                        if (eDetermineFirmwareUpdateFile == enDETERMINE_FIRMWARE_UPDATE_FILE.SUPPORTED_UPDATE)
                        {
                            // The result is a raw exit code. GetTPMStatusCode translates it, and
                            // only TPM_STATUS_INVALID_IMAGE_INFO (275) triggers the retry below.
                            int iExitCode = tpmwmi.UpdateTPMFirmware(sFirmwareFile);

                            // for specific previous fimware version, the firmware files were released with different image info headers
                            // attempt to call the update function again with different firmware files
                            bool bProceedToAlternatePath = true;
                            if (enTPM_STATUS_CODE.TPM_STATUS_INVALID_IMAGE_INFO == GetTPMStatusCode(iExitCode))
                            {
                                string originalFirmwareFile = sFirmwareFile;
                                switch (sFirmwareFile)
                                {
                                    case "TPM12_6.41.197.0_to_TPM12_6.43.245.0.BIN":
                                        sFirmwareFile = "TPM12_6.41.198.0_to_TPM12_6.43.245.0.BIN";
                                        break;

                                    case "TPM12_6.41.197.0_to_TPM20_7.63.3353.0.BIN":
                                        sFirmwareFile = "TPM12_6.41.198.0_to_TPM20_7.63.3353.0.BIN";
                                        break;

                                    case "TPM12_6.43.243.0_to_TPM12_6.43.245.0.BIN":
                                        sFirmwareFile = "TPM12_6.43.244.0_to_TPM12_6.43.245.0.BIN";
                                        break;

                                    case "TPM12_6.43.243.0_to_TPM20_7.63.3353.0.BIN":
                                        sFirmwareFile = "TPM12_6.43.244.0_to_TPM20_7.63.3353.0.BIN";
                                        break;

                                    case "TPM20_7.63.3144.0_to_TPM12_6.43.245.0.BIN":
                                        sFirmwareFile = "TPM20_7.63.3353.0_to_TPM12_6.43.245.0.BIN";
                                        break;

                                    default:
                                        bProceedToAlternatePath = false;
                                        State.logger.verbose(String.Format("DetermineFirmwareBinFile(), {0} failed due to invalid image but there is no alternate firmware file to use", originalFirmwareFile));
                                        break;
                                }

                                if (bProceedToAlternatePath)
                                {
                                    State.logger.verbose(String.Format("DetermineFirmwareBinFile(), {0} failed due to invalid image, trying with {1}", originalFirmwareFile, sFirmwareFile));
                                    // The retry's exit code replaces the first one, so the first
                                    // attempt's result is lost from here on.
                                    iExitCode = tpmwmi.UpdateTPMFirmware(sFirmwareFile);

                                    // if both attempts fail then try with another
                                    if (enTPM_STATUS_CODE.TPM_STATUS_INVALID_IMAGE_INFO == GetTPMStatusCode(iExitCode) && sFirmwareFile == "TPM12_6.43.244.0_to_TPM20_7.63.3353.0.BIN")
                                    {
                                        State.logger.verbose("DetermineFirmwareBinFile(), TPM12_6.43.244.0_to_TPM20_7.63.3353.0.BIN failed due to invalid image, trying with TPM12_6.43.245.0_to_TPM20_7.63.3353.0.BIN");
                                        sFirmwareFile = "TPM12_6.43.245.0_to_TPM20_7.63.3353.0.BIN";
                                        iExitCode = tpmwmi.UpdateTPMFirmware(sFirmwareFile);
                                    }
                                }
                            }

                            // Whichever attempt ran last decides the status reported and whether a
                            // restart happens.
                            eStatusCode = GetTPMStatusCode(iExitCode);
                            // An invalid-image result remaining after all attempts is returned as
                            // is and never restarts the machine.
                            if (eStatusCode == enTPM_STATUS_CODE.TPM_STATUS_INVALID_IMAGE_INFO)
                            {
                                State.logger.verbose(String.Format("DetermineFirmwareBinFile(), {0} failed due to invalid image but there is no alternate firmware file to use", sFirmwareFile));
                            }
                            else
                            {
                                // A restart needs reboot=true plus one of the three success codes.
                                // For example, exit code 3010 maps to SUCCESS_REBOOT and restarts,
                                // while 259 maps to FLASH_FAILED and does not.
                                if (bReboot && (eStatusCode == enTPM_STATUS_CODE.TPM_STATUS_SUCCESS || eStatusCode == enTPM_STATUS_CODE.TPM_STATUS_SUCCESS_REBOOT || eStatusCode == enTPM_STATUS_CODE.TPM_STATUS_SUCCESS_ROLLBACK))
                                {
                                    State.logger.information("Restarting system to complete TPM firmware update.");
                                    // The restart is started before this method builds and returns
                                    // its response item.
                                    RebootSystem();
                                }
                            }
                        }
                        else if (eDetermineFirmwareUpdateFile == enDETERMINE_FIRMWARE_UPDATE_FILE.ALREADY_SUPPORTED_UPDATE)
                        {
                            State.logger.information("TPM firmware is already supported.");
                            eStatusCode = enTPM_STATUS_CODE.TPM_STATUS_SUCCESS;
                        }
                        else
                        {
                            State.logger.information("Requested TPM update original/new versions not supported.");
                            eStatusCode = enTPM_STATUS_CODE.TPM_STATUS_UPDATE_VERSIONS_NOT_SUPPORTED;
                        }
                    }
                    else
                    {
                        State.logger.information("Requested TPM update is not supported on the client OS.");
                        eStatusCode = enTPM_STATUS_CODE.TPM_STATUS_OS_NOT_SUPPORTED;
                    }
                }
                else
                {
                    State.logger.information("No update is available for current TPM version.");
                    eStatusCode = enTPM_STATUS_CODE.TPM_STATUS_CURRENT_VERSION_NOT_SUPPORTED;
                }
            }
            else
            {
                State.logger.information("Missing required parameters for UpdateTPMFirmware method.");
                eStatusCode = enTPM_STATUS_CODE.TPM_STATUS_MISSING_PARAMETERS;
            }

            // Code holds the numeric value of the status enum, so the caller sees TPM status
            // numbers here rather than the ItemDispositionCode values used by other items.
            siamExecMethodResponse = new SiamExecResponseMethodItem
            {
                Code = (int)eStatusCode,
                Method = operation.Method,
                Info = GetErrorTextForTPMStatusCode(eStatusCode)
            };

            State.logger.traceout("SiamExecResponseMethodItem.Code = {0}, Info = {1}", siamExecMethodResponse.Code, siamExecMethodResponse.Info);
            return siamExecMethodResponse;
        }

        /// <summary>
        /// Scans the parameters once and succeeds only when it sees both a recognized targetVersion
        /// and a parsable reboot. Names and targetVersion values are case-sensitive. For example,
        /// "TPM2.0" with reboot "True" gives TPM20 and true, while "tpm2.0" logs a warning and
        /// makes the call return false.
        /// </summary>
        private static bool ExtractParameters(SiamExec operation, out enTARGET_VER eTargetVer, out bool bReboot)
        {
            State.logger.tracein();
            bool bStatus = false;
            bool bTargetVersionParamFound = false;
            bool bRebootParamFound = false;

            // Outputs start at UNKNOWN and false, so on failure the caller sees these defaults
            // unless one parameter was already parsed.
            eTargetVer = enTARGET_VER.UNKNOWN;
            bReboot = false;

            foreach (SiamExecParameter methodParameter in operation.Parameters)
            {
                switch (methodParameter.Name)
                {
                    case "targetVersion":
                        if (methodParameter.Value == "TPM1.2")
                        {
                            eTargetVer = enTARGET_VER.TPM12;
                            bTargetVersionParamFound = true;
                        }
                        else if (methodParameter.Value == "TPM2.0")
                        {
                            eTargetVer = enTARGET_VER.TPM20;
                            bTargetVersionParamFound = true;
                        }
                        else
                        {
                            State.logger.warning("Unknown value '{0}' for parameter '{1}' in method '{2}'.  Please use 'TPM1.2' or 'TPM2.0'",
                                methodParameter.Value,
                                methodParameter.Name,
                                operation.Method);
                        }
                        break;

                    case "reboot":
                        // Boolean.TryParse accepts "true" or "false" in any case, with surrounding
                        // whitespace. On failure it sets bReboot to false, so a bad later reboot
                        // value clears an earlier true while bRebootParamFound stays true.
                        if (!Boolean.TryParse(methodParameter.Value, out bReboot))
                        {
                            State.logger.warning("Unable to parse '{0}' parameter value '{1}' as a Boolean in method '{2}'.  Please use 'true' or 'false'",
                                methodParameter.Name, 
                                methodParameter.Value, 
                                operation.Method);
                        }
                        else
                        {
                            bRebootParamFound = true;
                        }
                        break;

                    default:
                        State.logger.warning("Unknown parameter sent to {0} method: '{1}'",
                            operation.Method,
                            methodParameter.Name);
                        break;
                }

                // if both required parameters found, then break out the loop
                if (bTargetVersionParamFound && bRebootParamFound)
                {
                    break;
                }
            }

            if (bTargetVersionParamFound && bRebootParamFound)
            {
                bStatus = true;
            }
            else
            {
                State.logger.warning("Did not get both 'targetVersion' and 'reboot' parameters in method '{0}'",
                    operation.Method);
            }

            State.logger.traceout("bStatus = {0}.  targetVersion = '{1}', reboot = {2}",
                bStatus,
                eTargetVer.ToString(),
                bReboot);
            return bStatus;
        }

        /// <summary>
        /// Maps the exact ManufacturerVersion string of Win32_Tpm to enCURRENT_VER. It returns true
        /// only when at least one instance exists, every instance's string is listed, and no
        /// ManagementException is thrown.
        /// </summary>
        private static bool GetCurrentFirmwareVersion(out enCURRENT_VER eCurrentFirmwareVersion)
        {
            // https://msdn.microsoft.com/en-us/library/windows/desktop/aa394515(v=vs.85).aspx
            // ManufacturerVersion
            // Major.Minor
            State.logger.tracein();
            bool bStatus = true;
            eCurrentFirmwareVersion = enCURRENT_VER.UNKNOWN;

            try
            {
                string sQuery = "SELECT * FROM Win32_Tpm";
                // Both the searcher and the collection are disposed when the block ends, including
                // when an exception leaves it.
                using (ManagementObjectSearcher mosNamespace = new ManagementObjectSearcher(@"root\CIMV2\Security\MicrosoftTpm", sQuery))
                using (ManagementObjectCollection moc = mosNamespace.Get())
                {

                //throw exception if provider does not exists and return error code.
                if (moc.Count == 0)
                {
                    State.logger.error("Could not find class Win32_Tpm in namespace root\\CIMV2\\Security\\MicrosoftTpm");
                    bStatus = false;
                }
                else
                {
                    string sCurrentFirmwareVersion;
                    // With several instances each is checked in turn. The last recognized value is
                    // kept, and any unrecognized one makes the result false even if another is
                    // recognized.
                    foreach (ManagementObject mo in moc)
                    {
                        // Values must match exactly. "7.62" maps to TPM20_762, while "7.62.1" or a
                        // null property falls to default and leaves the previous value in place.
                        sCurrentFirmwareVersion = (string)mo["ManufacturerVersion"];
                        State.logger.verbose("Win32_Tpm.ManufacturerVersion = '{0}'", sCurrentFirmwareVersion);
                        switch(sCurrentFirmwareVersion)
                        {
                            case "6.40":
                                eCurrentFirmwareVersion = enCURRENT_VER.TPM12_640;
                                break;
                            case "6.41":
                                eCurrentFirmwareVersion = enCURRENT_VER.TPM12_641;
                                break;
                            case "6.43":
                                eCurrentFirmwareVersion = enCURRENT_VER.TPM12_643;
                                break;
                            case "7.40":
                                eCurrentFirmwareVersion = enCURRENT_VER.TPM20_740;
                                break;
                            case "7.41":
                                eCurrentFirmwareVersion = enCURRENT_VER.TPM20_741;
                                break;
                            case "7.60":
                                eCurrentFirmwareVersion = enCURRENT_VER.TPM20_760;
                                break;
                            case "7.61":
                                eCurrentFirmwareVersion = enCURRENT_VER.TPM20_761;
                                break;
                            case "7.62":
                                eCurrentFirmwareVersion = enCURRENT_VER.TPM20_762;
                                break;
                            case "7.63":
                                eCurrentFirmwareVersion = enCURRENT_VER.TPM20_763;
                                break;
                            default:
                                State.logger.warning("Unknown/unsupported initial TPM firmware version: {0}", sCurrentFirmwareVersion);
                                bStatus = false;
                                break;
                        }
                    }
                    State.logger.information("GetCurrentFirmwareVersion(), eCurrentFirmwareVersion = {0}", eCurrentFirmwareVersion);
                }
                }
            }
            catch (ManagementException e)
            {
                State.logger.error("Exception caught while trying to retrieve current TPM firmware version:" + e.Message);
                bStatus = false;
            }
            State.logger.traceout("bStatus = {0}.  eCurrentFirmwareVersion = {1}",
                bStatus,
                eCurrentFirmwareVersion.ToString());
            return bStatus;
        }

        /// <summary>
        /// Uses Environment.OSVersion, where Windows 7 is 6.1. It blocks anything older than 6.1
        /// and blocks 1.2-to-2.0 on 6.1 exactly. For example, TPM12_641 to TPM20 on 6.1 fails,
        /// TPM12_641 to TPM12 on 6.1 passes, and any pair on 5.1 fails.
        /// </summary>
        private static bool ValidateOSRules(enCURRENT_VER eCurrentVer, enTARGET_VER eTargetVer)
        {
            State.logger.tracein("eCurrentVer = {0}, eTargetVer = {1}",
                eCurrentVer.ToString(),
                eTargetVer.ToString());
            bool bStatus = true;
            Version winVersion = Environment.OSVersion.Version;

            // TPM firmware updates are not supported on OSes before Windows 7 (6.1)
            if ((winVersion.Major < 6) || (winVersion.Major == 6 && winVersion.Minor < 1))
            {
                State.logger.warning("TPM Firmware updates are not supported on OSes older than Windows 7 (6.1).  Detected: major: {0}, minor: {1}",
                    winVersion.Major,
                    winVersion.Minor);
                bStatus = false;
            }
            // TPM 1.2 to 2.0 updates not supported on Windows 7
            else if ((eCurrentVer == enCURRENT_VER.TPM12_640 || eCurrentVer == enCURRENT_VER.TPM12_641 || eCurrentVer == enCURRENT_VER.TPM12_643) &&
                (eTargetVer == enTARGET_VER.TPM20) &&
                (winVersion.Major == 6 && winVersion.Minor == 1))
            {
                State.logger.warning("TPM Firmware update from 1.2 to 2.0 is not supported on Windows 7");
                bStatus = false;
            }

            State.logger.traceout("bStatus = {0}", bStatus);
            return bStatus;
        }

        /// <summary>
        /// Looks up the source build in a table holding one file per target family. It then
        /// overrides the result to ALREADY_SUPPORTED_UPDATE when the chip already has the newest
        /// build of the requested family. For example, TPM20_760 with TPM12 yields
        /// "TPM20_7.60.2677.0_to_TPM12_6.43.245.0.BIN" and SUPPORTED_UPDATE.
        /// </summary>
        private static enDETERMINE_FIRMWARE_UPDATE_FILE DetermineFirmwareBinFile(enCURRENT_VER eCurrentVer, enTARGET_VER eTargetVer, out string sBinFile)
        {
            State.logger.tracein("DetermineFirmwareBinFile(), start");
            State.logger.verbose("eCurrentVer = {0}, eTargetVer = {1}",
                eCurrentVer.ToString(),
                eTargetVer.ToString());
            enDETERMINE_FIRMWARE_UPDATE_FILE eFirmwareUpdate = enDETERMINE_FIRMWARE_UPDATE_FILE.UNSUPPORTED_UPDATE;
            // The out parameter stays empty on any UNSUPPORTED_UPDATE result, since it is set only
            // when a table entry matches.
            sBinFile = "";

            var firmwareUpdateFiles = new Dictionary<enCURRENT_VER, List<Tuple<enTARGET_VER, String>>>()
            {
                { enCURRENT_VER.TPM12_640, new List<Tuple<enTARGET_VER, String>>() {
                                                new Tuple<enTARGET_VER, String>(enTARGET_VER.TPM12, "TPM12_6.40.190.0_to_TPM12_6.43.245.0.BIN"),
                                                new Tuple<enTARGET_VER, String>(enTARGET_VER.TPM20, "TPM12_6.40.190.0_to_TPM20_7.63.3353.0.BIN"), } },
                { enCURRENT_VER.TPM12_641, new List<Tuple<enTARGET_VER, String>>() {
                                                new Tuple<enTARGET_VER, String>(enTARGET_VER.TPM12, "TPM12_6.41.197.0_to_TPM12_6.43.245.0.BIN"),
                                                new Tuple<enTARGET_VER, String>(enTARGET_VER.TPM20, "TPM12_6.41.197.0_to_TPM20_7.63.3353.0.BIN"), } },
                { enCURRENT_VER.TPM12_643, new List<Tuple<enTARGET_VER, String>>() {
                                                new Tuple<enTARGET_VER, String>(enTARGET_VER.TPM12, "TPM12_6.43.243.0_to_TPM12_6.43.245.0.BIN"),
                                                new Tuple<enTARGET_VER, String>(enTARGET_VER.TPM20, "TPM12_6.43.243.0_to_TPM20_7.63.3353.0.BIN"), } },
                { enCURRENT_VER.TPM20_740, new List<Tuple<enTARGET_VER, String>>() {
                                                new Tuple<enTARGET_VER, String>(enTARGET_VER.TPM12, "TPM20_7.40.2098.0_to_TPM12_6.43.245.0.BIN"),
                                                new Tuple<enTARGET_VER, String>(enTARGET_VER.TPM20, "TPM20_7.40.2098.0_to_TPM20_7.63.3353.0.BIN"), } },
                { enCURRENT_VER.TPM20_741, new List<Tuple<enTARGET_VER, String>>() {
                                                new Tuple<enTARGET_VER, String>(enTARGET_VER.TPM12, "TPM20_7.41.2375.0_to_TPM12_6.43.245.0.BIN"),
                                                new Tuple<enTARGET_VER, String>(enTARGET_VER.TPM20, "TPM20_7.41.2375.0_to_TPM20_7.63.3353.0.BIN"), } },
                { enCURRENT_VER.TPM20_760, new List<Tuple<enTARGET_VER, String>>() {
                                                new Tuple<enTARGET_VER, String>(enTARGET_VER.TPM12, "TPM20_7.60.2677.0_to_TPM12_6.43.245.0.BIN"),
                                                new Tuple<enTARGET_VER, String>(enTARGET_VER.TPM20, "TPM20_7.60.2677.0_to_TPM20_7.63.3353.0.BIN"), } },
                { enCURRENT_VER.TPM20_761, new List<Tuple<enTARGET_VER, String>>() {
                                                new Tuple<enTARGET_VER, String>(enTARGET_VER.TPM12, "TPM20_7.61.2785.0_to_TPM12_6.43.245.0.BIN"),
                                                new Tuple<enTARGET_VER, String>(enTARGET_VER.TPM20, "TPM20_7.61.2785.0_to_TPM20_7.63.3353.0.BIN"), } },
                { enCURRENT_VER.TPM20_762, new List<Tuple<enTARGET_VER, String>>() {
                                                new Tuple<enTARGET_VER, String>(enTARGET_VER.TPM12, "TPM20_7.62.3126.0_to_TPM12_6.43.245.0.BIN"),
                                                new Tuple<enTARGET_VER, String>(enTARGET_VER.TPM20, "TPM20_7.62.3126.0_to_TPM20_7.63.3353.0.BIN"), } },
                { enCURRENT_VER.TPM20_763, new List<Tuple<enTARGET_VER, String>>() {
                                                new Tuple<enTARGET_VER, String>(enTARGET_VER.TPM12, "TPM20_7.63.3144.0_to_TPM12_6.43.245.0.BIN"),
                                                new Tuple<enTARGET_VER, String>(enTARGET_VER.TPM20, "TPM20_7.63.3144.0_to_TPM20_7.63.3353.0.BIN"), } } };

            List<Tuple<enTARGET_VER, String>> destinationVer;
            // Get destinations reachable from the current firmware version
            if (!firmwareUpdateFiles.TryGetValue(eCurrentVer, out destinationVer))
            {
                State.logger.error("Unsupported update: from eCurrentVer:{0} to eTargetVer:{1}", eCurrentVer.ToString(), eTargetVer.ToString());
                eFirmwareUpdate = enDETERMINE_FIRMWARE_UPDATE_FILE.UNSUPPORTED_UPDATE;
            }
            else
            {
                // A target of UNKNOWN matches neither entry, which leaves UNSUPPORTED_UPDATE and
                // an empty file name.
                foreach (Tuple<enTARGET_VER, String> ver in destinationVer)
                {
                    // check target version is found
                    if (eTargetVer == ver.Item1)
                    {
                        sBinFile = ver.Item2.ToString();
                        eFirmwareUpdate = enDETERMINE_FIRMWARE_UPDATE_FILE.SUPPORTED_UPDATE;
                    }
                    State.logger.verbose("eCurrentVer:{0}, eTargetVer:{1}, sBinFile:{2}",
                        eCurrentVer.ToString(),
                        eTargetVer.ToString(),
                        sBinFile);
                }
            }

            // Already at the latest firmware for the requested target version, nothing to flash
            if ((eCurrentVer == enCURRENT_VER.TPM12_643 && eTargetVer == enTARGET_VER.TPM12) ||
                (eCurrentVer == enCURRENT_VER.TPM20_763 && eTargetVer == enTARGET_VER.TPM20))
            {
                State.logger.verbose("System is already at the latest TPM {0} firmware version.  No flash necessary.", eTargetVer);
                eFirmwareUpdate = enDETERMINE_FIRMWARE_UPDATE_FILE.ALREADY_SUPPORTED_UPDATE;
            }

            State.logger.information("eFirmwareUpdate = {0}.  sBinFile = '{1}'", eFirmwareUpdate, sBinFile);
            State.logger.traceout("DetermineFirmwareBinFile(), end");
            return eFirmwareUpdate;
        }

        /// <summary>
        /// Launches shutdown with /r /t 0, a restart with no delay, in a hidden window. It neither
        /// waits for the process nor checks its outcome.
        /// </summary>
        private static void RebootSystem()
        {
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();

            startInfo.FileName = "shutdown";
            startInfo.Arguments = "/r /t 0";
            startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            process.StartInfo = startInfo;

            process.Start();
        }

        /// <summary>
        /// Translates a raw flash exit code into enTPM_STATUS_CODE, for example 3011 to
        /// SUCCESS_ROLLBACK, and 42 (unlisted) to UNKNOWN_ERROR.
        /// </summary>
        private static enTPM_STATUS_CODE GetTPMStatusCode(int iStatusCode)
        {
            // This default is overwritten by TryGetValue on both a hit and a miss, and a miss then
            // becomes UNKNOWN_ERROR.
            enTPM_STATUS_CODE eTPMStatusCode = enTPM_STATUS_CODE.TPM_STATUS_SUCCESS;

            // Keys are long while the exit code is int, so the lookup widens it. The unchecked key
            // is stored as the negative int that the literal wraps to, and an int exit code with
            // those bits matches it after widening.
            var statusCodes = new Dictionary<long, enTPM_STATUS_CODE>()
            {
                { 0, enTPM_STATUS_CODE.TPM_STATUS_SUCCESS },
                { 128, enTPM_STATUS_CODE.TPM_STATUS_INVALID_CMDLINE_OPTION },
                { 256, enTPM_STATUS_CODE.TPM_STATUS_NO_BIOS_SUPPORT },
                { 257, enTPM_STATUS_CODE.TPM_STATUS_NO_TPM_BIN_FILE },
                { 258, enTPM_STATUS_CODE.TPM_STATUS_CREATE_PARTITION_FAILED },
                { 259, enTPM_STATUS_CODE.TPM_STATUS_FLASH_FAILED },
                { 260, enTPM_STATUS_CODE.TPM_STATUS_NO_EFI_PARTITION },
                { 261, enTPM_STATUS_CODE.TPM_STATUS_BAD_EFI_PARTITION },
                { 262, enTPM_STATUS_CODE.TPM_STATUS_MAX_PARTITIONS_REACHED },
                { 263, enTPM_STATUS_CODE.TPM_STATUS_NOT_ENOUGH_SPACE },
                { 264, enTPM_STATUS_CODE.TPM_STATUS_NO_OS_SUPPORT },
                { 265, enTPM_STATUS_CODE.TPM_STATUS_ADMIN_IS_REQUIRED },
                { 273, enTPM_STATUS_CODE.TPM_STATUS_CHIPSET_NOT_SUPPORTED },
                { 274, enTPM_STATUS_CODE.TPM_STATUS_MAX_UPDATES_REACHED },
                { 275, enTPM_STATUS_CODE.TPM_STATUS_INVALID_IMAGE_INFO },
                { 290, enTPM_STATUS_CODE.TPM_STATUS_BITLOCKER_ENABLED },
                { 291, enTPM_STATUS_CODE.TPM_STATUS_BITLOCKER_UNKNOWN },
                { 292, enTPM_STATUS_CODE.TPM_STATUS_WINMAGIC_HPDE_ENABLED },
                { 293, enTPM_STATUS_CODE.TPM_STATUS_WINMAGIC_SECUREDOC_ENABLED },
                { 296, enTPM_STATUS_CODE.TPM_STATUS_NO_SYSTEM_INFO },
                { 305, enTPM_STATUS_CODE.TPM_STATUS_TXT_ENABLED },
                { 306, enTPM_STATUS_CODE.TPM_STATUS_VT_ENABLED },
                { 307, enTPM_STATUS_CODE.TPM_STATUS_SGX_ENABLED },
                { 1602, enTPM_STATUS_CODE.TPM_STATUS_USER_CANCELLED },
                { 3010, enTPM_STATUS_CODE.TPM_STATUS_SUCCESS_REBOOT },
                { 3011, enTPM_STATUS_CODE.TPM_STATUS_SUCCESS_ROLLBACK },
                { 3012, enTPM_STATUS_CODE.TPM_STATUS_FAILED_ROLLBACK },
                { unchecked((int)3760808089), enTPM_STATUS_CODE.TPM_STATUS_CANNOT_FIND_FIRMWARE_IMAGE },
                { -104, enTPM_STATUS_CODE.TPM_STATUS_MISSING_TPM_CONFIG },
                { -105, enTPM_STATUS_CODE.TPM_STATUS_UNSIGNED_TPM_CONFIG },
                { -106, enTPM_STATUS_CODE.TPM_STATUS_UNSIGNED_TPM_FIRMWARE },
            };

            // Any code not listed falls back to UNKNOWN_ERROR, whose text is "Unknown error".
            if (!statusCodes.TryGetValue(iStatusCode, out eTPMStatusCode))
            {
                State.logger.verbose("Unknows status code ({0}). Returning enTPM_STATUS_CODE.TPM_STATUS_UNKNOWN_ERROR. Consider adding an explicit mapping.", iStatusCode);
                eTPMStatusCode = enTPM_STATUS_CODE.TPM_STATUS_UNKNOWN_ERROR;
            }

            return eTPMStatusCode;
        }

        /// <summary>
        /// Maps a status to the Info text of the response item. For example,
        /// TPM_STATUS_NO_BIOS_SUPPORT gives "No BIOS support".
        /// </summary>
        private static string GetErrorTextForTPMStatusCode(enTPM_STATUS_CODE eTPMStatusCode)
        {
            string sTPMStatusString;

            // Rebuilt on every call. It also covers the statuses this class sets itself before any
            // flash, such as MISSING_PARAMETERS and OS_NOT_SUPPORTED.
            var statusString = new Dictionary<enTPM_STATUS_CODE, string>()
            {
                { enTPM_STATUS_CODE.TPM_STATUS_SUCCESS, "OK" },
                { enTPM_STATUS_CODE.TPM_STATUS_MISSING_PARAMETERS, "Missing required parameters for UpdateTPMFirmware method" },
                { enTPM_STATUS_CODE.TPM_STATUS_CURRENT_VERSION_NOT_SUPPORTED, "No update is available for current TPM version" },
                { enTPM_STATUS_CODE.TPM_STATUS_OS_NOT_SUPPORTED, "Requested TPM update is not supported on the client OS" },
                { enTPM_STATUS_CODE.TPM_STATUS_UPDATE_VERSIONS_NOT_SUPPORTED, "Requested TPM update original/new versions not supported" },
                { enTPM_STATUS_CODE.TPM_STATUS_UNKNOWN_ERROR, "Unknown error" },
                { enTPM_STATUS_CODE.TPM_STATUS_INVALID_CMDLINE_OPTION, "Invalid command-line option for TPMConfig.exe" },
                { enTPM_STATUS_CODE.TPM_STATUS_NO_BIOS_SUPPORT, "No BIOS support" },
                { enTPM_STATUS_CODE.TPM_STATUS_NO_TPM_BIN_FILE, "No TPM BIN file" },
                { enTPM_STATUS_CODE.TPM_STATUS_CREATE_PARTITION_FAILED, "Partition creation failed" },
                { enTPM_STATUS_CODE.TPM_STATUS_FLASH_FAILED, "Flash failed" },
                { enTPM_STATUS_CODE.TPM_STATUS_NO_EFI_PARTITION, "No EFI partition" },
                { enTPM_STATUS_CODE.TPM_STATUS_BAD_EFI_PARTITION, "Bad EFI partition" },
                { enTPM_STATUS_CODE.TPM_STATUS_MAX_PARTITIONS_REACHED, "Cannot create partition -- no more available" },
                { enTPM_STATUS_CODE.TPM_STATUS_NOT_ENOUGH_SPACE, "Not enough space for new partition" },
                { enTPM_STATUS_CODE.TPM_STATUS_NO_OS_SUPPORT, "OS not supported" },
                { enTPM_STATUS_CODE.TPM_STATUS_ADMIN_IS_REQUIRED, "Admin privilege is required" },
                { enTPM_STATUS_CODE.TPM_STATUS_CHIPSET_NOT_SUPPORTED, "Chipset is not supported" },
                { enTPM_STATUS_CODE.TPM_STATUS_MAX_UPDATES_REACHED, "No more TPM updates are allowed" },
                { enTPM_STATUS_CODE.TPM_STATUS_INVALID_IMAGE_INFO, "Invalid image info" },
                { enTPM_STATUS_CODE.TPM_STATUS_BITLOCKER_ENABLED, "TPM firmware update is not allowed when Bitlocker is enabled" },
                { enTPM_STATUS_CODE.TPM_STATUS_BITLOCKER_UNKNOWN, "TPM firmware update is not allowed when Bitlocker is in unknown state" },
                { enTPM_STATUS_CODE.TPM_STATUS_WINMAGIC_HPDE_ENABLED, "TPM firmware update is not allowed when WinMagic HP Drive Encryption is enabled" },
                { enTPM_STATUS_CODE.TPM_STATUS_WINMAGIC_SECUREDOC_ENABLED, "TPM firmware update is not allowed when WinMagic SecureDoc is enabled" },
                { enTPM_STATUS_CODE.TPM_STATUS_NO_SYSTEM_INFO, "No system info" },
                { enTPM_STATUS_CODE.TPM_STATUS_TXT_ENABLED, "Trusted Execution Technology (TXT) is enabled" },
                { enTPM_STATUS_CODE.TPM_STATUS_VT_ENABLED, "Virtualization Technology is enabled" },
                { enTPM_STATUS_CODE.TPM_STATUS_SGX_ENABLED, "Software Guard Extensions (SGX) is enabled" },
                { enTPM_STATUS_CODE.TPM_STATUS_CANNOT_FIND_FIRMWARE_IMAGE, "Cannot find the firmware image to switch between 1.2 and 2.0." },
                { enTPM_STATUS_CODE.TPM_STATUS_USER_CANCELLED, "User cancelled firmware update" },
                { enTPM_STATUS_CODE.TPM_STATUS_SUCCESS_REBOOT, "Success - reboot required" },
                { enTPM_STATUS_CODE.TPM_STATUS_SUCCESS_ROLLBACK, "Success rollback" },
                { enTPM_STATUS_CODE.TPM_STATUS_FAILED_ROLLBACK, "Rollback failed" },
                { enTPM_STATUS_CODE.TPM_STATUS_MISSING_TPM_CONFIG, "Could not find TPMConfig.exe utility.  Re-install LANRAVAN Client." },
                { enTPM_STATUS_CODE.TPM_STATUS_UNSIGNED_TPM_CONFIG, "TPMConfig.exe utility is not signed by HP.  Re-install LANRAVAN Client." },
                { enTPM_STATUS_CODE.TPM_STATUS_UNSIGNED_TPM_FIRMWARE, "TPM firmware is not signed by HP.  Re-install LANRAVAN Client."},
            };

            // An unmapped status still yields text: "Unknown status code: " followed by the enum's
            // ToString, which is its name or its number if undefined.
            if (!statusString.TryGetValue(eTPMStatusCode, out sTPMStatusString))
            {
                State.logger.verbose("Unknows status code ({0}). Consider adding an explicit mapping.", eTPMStatusCode);
                sTPMStatusString = "Unknown status code: " + eTPMStatusCode;
            }

            return sTPMStatusString;
        }
    }
}
