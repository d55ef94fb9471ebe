/*
 * Builds Configuration Manager task sequences through a ConnectionManagerBase connection.
 * CreateTaskSequence keeps an SMS_TaskSequence instance in a field. The step methods either append
 * embedded action objects to that instance's Steps array or pass the work to action objects
 * through a Get-then-Set pair. CreateTaskSequencePackage then saves the sequence through
 * SetSequence, and the remaining methods distribute and advertise the resulting packages.
 * CreateTaskSequence must run first for the methods that append to the field. The two obsolete
 * BIOS methods render an embedded PowerShell template, write it to a share on the site server,
 * package and distribute it, and wrap it in a Run Command Line step.
 */
using IXVEVO.Server.LANRAVAN.Logger;
using Microsoft.ConfigurationManagement.ManagementProvider;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    /// <summary>
    /// This class describes the different features of Microsoft Task Sequence feature available with Microsoft.
    /// </summary>
    public class LANRAVANTaskSequence
    {
        /// <summary>
        /// static reference to the logger
        /// </summary>
        private static ILogger log;
        /// <summary>
        /// connection manager reference provided by the core class
        /// </summary>
        private ConnectionManagerBase connection;
        /// <summary>
        /// variable used to create different types of steps for the task sequence.
        /// </summary>
        private IResultObject taskSequence;

        /// <summary>
        /// Comes from LANRAVANCore.GetInstance(connection) and supplies site queries, the site
        /// server name and BIOS password encoding. It stays null when the constructor receives a
        /// null connection.
        /// </summary>
        private LANRAVANCore lanravanCore;
        /// <summary>
        /// Appended to a UNC host prefix to form the script folder. A site server named
        /// cm01.site.local becomes \\cm01\SMS_SITE\Recipe.
        /// </summary>
        string recipeDownloadPath = @"\SMS_SITE\Recipe";

        /// <summary>
        /// The logger goes into a static field, so all instances share whichever logger was
        /// assigned last. With a null connection only an error is logged, and connection and
        /// lanravanCore stay null. Later calls then throw NullReferenceException: the try-wrapped
        /// methods turn this into null or false, while DistributeTaskSequencePackage and the
        /// condition builders pass it to the caller.
        /// </summary>
        public LANRAVANTaskSequence(ConnectionManagerBase connection)
        {
            // gets the application assembly logger object
            log = LogService.GetInstance();
            if (connection != null)
            {
                this.connection = connection;
                this.lanravanCore = LANRAVANCore.GetInstance(connection);
            }
            else
            {
                log.Error("Connection refrence is null in<AddPath>");
            }
        }

        /// <summary>
        /// The Dictionary has the list of all possible TaskSequence steps
        /// </summary>
        Dictionary<string, string> taskSequenceActionClass = new Dictionary
            <string, string>() {
                {"New Group","SMS_TaskSequence_Group" },
                {"Run Command Line", "SMS_TaskSequence_RunCommandLineAction" },
                {"Join Domain Or Workgroup", "SMS_TaskSequence_JoinDomainWorkgroupAction" },
                {"Connect To Network Folder","SMS_TaskSequence_ConnectNetworkFolderAction" },
                {"Restart Computer","SMS_TaskSequence_RebootAction" },
                {"Set TaskSequence Variable","SMS_TaskSequence_SetVariableAction" },
                {"Install Application","SMS_TaskSequence_InstallApplicationAction" },
                {"Install Package","SMS_TaskSequence_InstallSoftwareAction"  },
                {"Install Software Updates", "SMS_TaskSequence_InstallUpdateAction"},
                {"Format And Partition Disk","SMS_TaskSequence_PartitionDiskAction" },
                {"Convert Disk To Dynamic","SMS_TaskSequence_ConvertDiskAction" },
                {"Enable BitLocker","SMS_TaskSequence_EnableBitLockerAction" },
                {"Disable BitLocker","SMS_TaskSequence_DisableBitLockerAction" },
                {"PreProvision BitLocker","SMS_TaskSequence_OfflineEnableBitLockerAction" },
                {"Request State Store","SMS_TaskSequence_RequestStateStoreAction" },
                {"Capture User State","SMS_TaskSequence_CaptureUserStateAction" },
                {"Restore User State","SMS_TaskSequence_RestoreUserStateAction" },
                {"Release State Store","SMS_TaskSequence_ReleaseStateStoreAction" },
                {"Apply Operating System Image","SMS_TaskSequence_ApplyOperatingSystemAction" },
                {"Apply Data Image","SMS_TaskSequence_ApplyDataImageAction" },
                {"Setup Windows And ConfigMgr","SMS_TaskSequence_SetupWindowsAndSMSAction" },
                {"Install Deployment Tools","SMS_TaskSequence_InstallDeployToolsAction" },
                {"Prepare ConfigMgr Client For Capture","SMS_TaskSequence_PrepareSMSClientAction" },
                {"Prepare Windows For Capture","SMS_TaskSequence_PrepareOSAction" },
                {"Capture Operating System Image","SMS_TaskSequence_CaptureSystemImageAction" },
                {"Auto Apply Driver","SMS_TaskSequence_AutoApplyAction" },
                {"Apply Driver Package","SMS_TaskSequence_ApplyDriverPackageAction" },
                {"Capture Network Settings","SMS_TaskSequence_CaptureNetworkSettingsAction" },
                {"Capture Windows Settings","SMS_TaskSequence_CaptureWindowsSettingsAction" },
                {"Apply Windows Settings","SMS_TaskSequence_ApplyWindowsSettingsAction" },
                {"Apply Network Settings","SMS_TaskSequence_ApplyNetworkSettingsAction" },
                {"Run PowerShell Script","SMS_TaskSequence_RunPowerShellScriptAction" }
        };

        /// <summary>
        /// Get all possible TaskSequence Steps.
        /// </summary>
        public Array GetTaskList()
        {
            // Returns only the display names, as a string[] typed as Array. The WMI class names
            // they map to are not part of the result.
            return taskSequenceActionClass.Keys.ToArray<string>();
        }

        /// <summary>
        /// Escapes a value so that it can be placed inside a quoted WQL string.
        /// </summary>
        private static string EscapeWqlValue(string value)
        {
            // Backslashes are doubled before quotes are escaped. Reversing the order would double
            // the backslash just added before each quote. Example: O'Neil\x becomes O\'Neil\\x.
            // Null is returned as null, and String.Format renders it as an empty string inside the
            // quotes.
            return value == null ? value : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        #region Task Sequence
        /// <summary>
        /// This method creates TaskSequence within ConfigMgr Server
        /// </summary>
        public IResultObject CreateTaskSequence()
        {
            // The instance exists only locally and is not saved here. It reaches the server when
            // CreateTaskSequencePackage passes it to SetSequence.
            try
            {
                taskSequence = connection.CreateInstance("SMS_TaskSequence");

            }
            catch (Exception e)
            {
                log.Error("Could not create task sequence: " + e.Message);
                // Clears any earlier sequence. The step-appending methods will then throw on the
                // null field and return false until CreateTaskSequence succeeds.
                taskSequence = null;
            }
            return taskSequence;

        }

        /// <summary>
        /// This method is used to create a task sequence package for the newly created TaskSequence
        /// This method needs to invoked after the task sequence is created and saved with all the steps
        /// otherwise the calling of this method will result in error.
        /// </summary>
        public string CreateTaskSequencePackage(string name, string description, string category, IResultObject taskSeq = null)
        {
            try
            {
                // Holds the two in-parameters of the static SetSequence method: the sequence with
                // its steps, and the new package's metadata.
                Dictionary<string, Object> inputParams = new Dictionary<string, Object>();
                IResultObject taskSequencePackage = connection.CreateInstance("SMS_TaskSequencePackage");
                taskSequencePackage["Name"].StringValue = name;
                taskSequencePackage["Description"].StringValue = description;
                taskSequencePackage["Category"].StringValue = category;
                // A null taskSeq falls back to the sequence stored by CreateTaskSequence. That is
                // why the steps must be added before this call.
                if (taskSeq == null)
                {
                    inputParams.Add("TaskSequence", taskSequence);
                }
                else
                {
                    inputParams.Add("TaskSequence", taskSeq);
                }
                inputParams.Add("TaskSequencePackage", taskSequencePackage);
                // SavedTaskSequencePackagePath is a WMI relative path such as
                // SMS_TaskSequencePackage.PackageID="CM100012". Splitting on '=' keeps "CM100012"
                // with its quotes, and splitting that on '"' takes element 1, giving CM100012. A
                // path without '=' or quotes throws IndexOutOfRangeException, which ends in the
                // catch.
                return connection.ExecuteMethod("SMS_TaskSequencePackage", "SetSequence", inputParams)["SavedTaskSequencePackagePath"].StringValue.Split('=')[1].Split('"')[1];
            }
            catch (Exception e)
            {
                // Any failure (creating the instance, SetSequence or parsing the path) is logged
                // and ends in null, so callers must check for null before using the ID.
                log.Error(e.Message);
            }
            return null;
        }

        /// <summary>
        /// This method is used to create a application package assigned for Bare metal Support
        /// with all the required metadata
        /// </summary>
        public bool CreateSWDAdvertisement(string collection, string existingPackageID, string newAdvertisementName, string newAdvertisementComment,
             int newAdvertisementFlags = 12189696, string existingProgramName = "*")
        {
            try
            {
                // The collection lookup is stored on an SMS_Query object, saved with Put, reread
                // with Get, and its Expression text is then run through QueryProcessor. Saving
                // also leaves that query object on the server.
                IResultObject collectionQuery = connection.CreateInstance("SMS_Query");
                collectionQuery["Expression"].StringValue =
                    String.Format("SELECT SMS_Collection.CollectionID FROM SMS_Collection WHERE Name= '{0}'",
                    EscapeWqlValue(collection));
                collectionQuery.Put();
                collectionQuery.Get();
                IResultObject cq = connection.QueryProcessor.ExecuteQuery(collectionQuery["Expression"].StringValue);
                String collectionID = null;
                // When several collections share the name, the last row's ID wins. When none
                // match, collectionID stays null and is assigned to the advertisement as it is.
                foreach (IResultObject resultObject in cq)
                {
                    collectionID = resultObject["CollectionID"].StringValue;
                }
                IResultObject newAdvert = connection.CreateInstance("SMS_Advertisement");
                newAdvert["CollectionID"].StringValue = collectionID;
                newAdvert["PackageID"].StringValue = existingPackageID;
                newAdvert["ProgramName"].StringValue = existingProgramName;
                newAdvert["AdvertisementName"].StringValue = newAdvertisementName;
                newAdvert["Comment"].StringValue = newAdvertisementComment;
                newAdvert["AdvertFlags"].IntegerValue = 12189696;
                newAdvert["PresentTimeEnabled"].BooleanValue = true;
                // The local time of the call becomes the presentation time, and PresentTimeEnabled
                // is set to true with it.
                newAdvert["PresentTime"].DateTimeValue = DateTime.Now;
                newAdvert["RemoteClientFlags"].IntegerValue = 35104;
                // True is returned only after Put completes. Any exception along the way is logged
                // in full and gives false.
                newAdvert.Put();
                return true;
            }
            catch (Exception e)
            {
                log.Error("Advertisement Error" + e.ToString());
            }
            return false;
        }


        /// <summary>
        /// This method is used to distribute the already created task sequence package
        /// for deployment to task sequence environment.
        /// </summary>
        public bool DistributeTaskSequencePackage(string dpName, string taskSequencepackageID)
        {
            //Query the SCCM database to get the packages referenced by the task sequence package

            string query = String.Format(@"SELECT * FROM SMS_TaskSequencePackageReference WHERE PackageID='{0}'", EscapeWqlValue(taskSequencepackageID));
            // Returns one row per package referenced by the task sequence package. Each referenced
            // package is assigned to the named distribution point in turn.
            IResultObject dpobjects = lanravanCore.lanravanSCCM.RunQuery(query);
            // count tracks successful assignments and allDistributed records any failure. Three
            // references all saved gives count 3 and true. Zero references gives false. One
            // SmsException gives false even if later ones succeed.
            Int32 count = 0;
            bool allDistributed = true;
            foreach (IResultObject dpobject in dpobjects)
            {
                string rPackageID = dpobject["RefPackageID"].StringValue;
                // Only SmsException is caught per package. Any other exception leaves the loop and
                // propagates to the caller.
                try
                {
                    // Creates a new SMS_DistributionPoint resultobject in the SCCM database
                    // This is used to distribute the policy package to the designated Distribution Point.
                    IResultObject dpResultObject = connection.CreateInstance("SMS_DistributionPoint");

                    dpResultObject["PackageID"].StringValue = rPackageID;

                    var ObtainOrCreate = LANRAVANCore.GetInstance(null);

                    // Finds the distribution point by role and server name. dpName must match the
                    // ServerName stored in SMS_SystemResourceList.
                    string selectServer = "SELECT * FROM SMS_SystemResourceList WHERE RoleName='SMS Distribution Point' AND ServerName='" + EscapeWqlValue(dpName) + "'";

                    // Query the SCCM database to retrieve the NALPath and site code of the distribution point
                    foreach (IResultObject distributionPoint in connection.QueryProcessor.ExecuteQuery(selectServer))
                    {
                        // When several rows match, the last one's NALPath and SiteCode are kept.
                        // When none match, both stay unset and Put is still attempted.
                        dpResultObject["ServerNALPath"].StringValue = distributionPoint["NALPath"].StringValue;
                        dpResultObject["SiteCode"].StringValue = distributionPoint["SiteCode"].StringValue;
                    }
                    // Saves the distribution point entries within the SCCM database.
                    dpResultObject.Put();
                    log.Info("Assigned package: " + dpResultObject["PackageID"].StringValue);
                    count += 1;
                }
                catch (SmsException e)
                {
                    log.Error("Failed to create package. Error: " + e.Message);
                    // The count is cleared on failure. Together with allDistributed, this keeps
                    // the result false however many packages were assigned before or after.
                    count = 0;
                    allDistributed = false;
                }
            }
            // Requires at least one assigned package and no SmsException, so an empty reference
            // list returns false.
            if(count > 0 && allDistributed)
            {
                return true;
            } else {
                return false;
            }
        }
        #endregion

        /// <summary>
        /// This method is used to create a Run Command Line step that applies a BIOS setting through a PowerShell script.
        /// </summary>
        [Obsolete("This method is depricated. Use the BIOSConfigUtilityAction.CreateBIOSConfigUtilityAction() to create BCU related steps.", false)]
        public IResultObject CreateRunBCUStep(string name, string description, string biosPassword, string propertyName, string PropertyValue, IResultObject conditions = null, bool stepEnabled = true)
        {
            // The steps run in order: encode the password, build the XML, render the template,
            // write the script to the share, package it, distribute it and build the step. Any
            // exception is logged and gives null.
            try
            {
                // get the site server on which the script package is stored
                string dpName = lanravanCore.lanravanSCCM.GetSiteServerName();

                // The namespace, class and method strings fill placeholders {3}, {4} and {5} of
                // the script template.
                string nameSpace = "root\\IXVEVO\\InstrumentedServices\\v1";
                string className = "HP_BIOSConfig";
                string method = "put";

                //get the script template from the resource file
                string psScript = string.Format("{0}.Scripts.Templates.TaskSequence-WMICall.ps1", typeof(LANRAVANTaskSequence).Namespace);
                // Stays null when no BIOS password is given, and is passed as null to the XML
                // builder.
                string encodedPwd = null;
                //if bios password is not null then set the password
                if (biosPassword != null)
                    lanravanCore.CreateBiosPassword(biosPassword, ref encodedPwd);

                LANRAVANSiamXml lanravanSiamXml = new LANRAVANSiamXml();

                //create xml input
                lanravanSiamXml.CreateSiamPutXmlWithPassword(propertyName, PropertyValue, encodedPwd);

                //format the xml content
                string formattedXMLContent = FormatXMLString(lanravanSiamXml.GetXMLString());

                string formattedPSContent = null;
                string readScript = null;

                // If the resource is missing, the null stream makes the StreamReader constructor
                // throw. The outer catch then returns null.
                using (Stream stream = Assembly.GetExecutingAssembly().
                    GetManifestResourceStream(psScript))
                using (StreamReader reader = new StreamReader(stream))
                {
                    readScript = reader.ReadToEnd();
                }
                if (readScript == null)
                {
                    return null;
                }
                // Element order matters: the values fill {0} through {5} of the template. Any
                // literal braces in the template must be doubled, or string.Format throws
                // FormatException.
                object[] args = { propertyName, PropertyValue, formattedXMLContent, nameSpace, className, method };

                // Each placeholder in the template receives the matching element from args.
                formattedPSContent = string.Format(readScript, args);

                // A fresh GUID keeps each call's script file separate. The GUID without its
                // extension also becomes the package name.
                string psFileName = Guid.NewGuid().ToString() + ".ps1";
                // the script is stored in the recipe folder of the site server
                string remoteTsParamFilePath = "\\\\" + dpName.Split('.')[0] + recipeDownloadPath;

                // CreateDirectory also creates missing intermediate folders, but the share itself
                // has to exist.
                if (!Directory.Exists(remoteTsParamFilePath))
                {
                    Directory.CreateDirectory(remoteTsParamFilePath);
                }

                string fileProperties = remoteTsParamFilePath + "\\" + psFileName;

                // With an empty rendered script no file is written, but the package is still
                // created from the folder.
                if (!string.IsNullOrEmpty(formattedPSContent))
                {
                    if (!File.Exists(fileProperties))
                    {
                        using (FileStream fs = new FileStream(fileProperties, FileMode.Create))
                        {
                            fs.Flush();
                        }
                    }
                    // StreamWriter replaces any existing content and writes UTF-8.
                    using (StreamWriter sw = new StreamWriter(fileProperties))
                    {
                        sw.Write(formattedPSContent);
                    }
                }
                // create the package and distribute it
                LANRAVANAppManagement lanravanAppManagement = new LANRAVANAppManagement(connection);

                // The package's source is the whole recipe folder, named after the GUID. Other
                // scripts already in that folder become part of its content.
                IResultObject app = lanravanAppManagement.CreatePackageInternalCall(connection, psFileName.Split('.')[0],
                    "", remoteTsParamFilePath);
                // The site server name is queried again here rather than reusing dpName.
                lanravanAppManagement.DistributePackage(lanravanCore.lanravanSCCM.GetSiteServerName(), app["PackageID"].StringValue);

                // The script is named without a path. It is found in the package content because
                // PackageID is set on the step below.
                string psCommandLine = "Powershell.exe -ExecutionPolicy Bypass -file " + psFileName;

                RunCommandLineAction runCmdAction = new RunCommandLineAction(connection,
                        name, description, psCommandLine);
                runCmdAction.Enabled = stepEnabled;
                runCmdAction.PackageID = app["PackageID"].StringValue;
                if (conditions != null)
                {
                    runCmdAction.Conditions = conditions;
                }

                // Delegates to CreateRunCommandLineStep, which returns null on failure.
                return CreateRunCommandLineStep(runCmdAction);
            }
            catch (Exception e)
            {
                log.Error(string.Format("Unable to create the Stepdue to {0}", e.Message));
                return null;
            }
        }

        /// <summary>
        /// This method is used to create a BIOS Password Step in Task Sequence.
        /// </summary>
        [Obsolete("This method is depricated.", false)]
        public IResultObject CreateBIOSPasswordStep(string currentPassword, string newPassword, string mode, IResultObject conditions = null, bool stepEnabled = true)
        {
            try
            {
                string nameSpace = "root\\IXVEVO\\InstrumentedServices\\v1";
                string className = "HP_BIOSConfig";
                string method = "put";
                // The setup password property both receives the XML value and fills placeholder
                // {0}.
                string property = "_SetupPassword";
                string psScript = string.Format("{0}.Scripts.Templates.TaskSequence-WMICall.ps1", typeof(LANRAVANTaskSequence).Namespace);

                string encCurrentPassword = null;
                string encNewPassword = null;

                //encode the passwords
                if (currentPassword != null)
                    lanravanCore.CreateBiosPassword(currentPassword, ref encCurrentPassword);

                if (newPassword != null)
                    lanravanCore.CreateBiosPassword(newPassword, ref encNewPassword);

                LANRAVANSiamXml lanravanSiamXml = new LANRAVANSiamXml();

                // Mode is compared case-sensitively. Modify and Remove pass the current encoded
                // password alongside the new one. Set writes only the new value. Any other mode
                // leaves the builder unchanged, and a null mode throws, which the catch turns into
                // null.
                if (mode.Equals("Modify") || mode.Equals("Remove"))
                {
                    lanravanSiamXml.CreateSiamPutXmlWithPassword(property, encNewPassword, encCurrentPassword);
                }
                else if (mode.Equals("Set"))
                {
                    lanravanSiamXml.CreateSiamPutXml("_SetupPassword", encNewPassword);
                }

                string formattedXMLContent = FormatXMLString(lanravanSiamXml.GetXMLString());

                string formattedPSContent = null;
                string readScript = null;

                using (Stream stream = Assembly.GetExecutingAssembly().
                    GetManifestResourceStream(psScript))
                using (StreamReader reader = new StreamReader(stream))
                {
                    readScript = reader.ReadToEnd();
                }

                if (readScript == null)
                {
                    return null;
                }

                // The encoded new password fills {1}, where CreateRunBCUStep passes the property
                // value.
                object[] args = { property, encNewPassword, formattedXMLContent, nameSpace, className, method };

                //get the site server on which the script package is stored
                string dpName = lanravanCore.lanravanSCCM.GetSiteServerName();

                formattedPSContent = string.Format(readScript, args);

                string psFileName = Guid.NewGuid().ToString() + ".ps1";
                //the script is stored in the recipe folder of the site server
                string remoteTsParamFilePath = "\\\\" + dpName.Split('.')[0] + recipeDownloadPath;

                if (!Directory.Exists(remoteTsParamFilePath))
                {
                    Directory.CreateDirectory(remoteTsParamFilePath);
                }

                string fileProperties = remoteTsParamFilePath + "\\" + psFileName;

                if (!string.IsNullOrEmpty(formattedPSContent))
                {
                    if (!File.Exists(fileProperties))
                    {
                        using (FileStream fs = new FileStream(fileProperties, FileMode.Create))
                        {
                            fs.Flush();
                        }
                    }
                    using (StreamWriter sw = new StreamWriter(fileProperties))
                    {
                        sw.Write(formattedPSContent);
                    }
                }

                LANRAVANAppManagement lanravanAppManagement = new LANRAVANAppManagement(connection);

                IResultObject app = lanravanAppManagement.CreatePackageInternalCall(connection, psFileName.Split('.')[0],
                    "", remoteTsParamFilePath);
                lanravanAppManagement.DistributePackage(dpName, app["PackageID"].StringValue);

                string psCommandLine = "Powershell.exe -ExecutionPolicy Bypass -file " + psFileName;

                // Unlike CreateRunBCUStep, the step name and description are fixed rather than
                // taken from parameters.
                RunCommandLineAction runCmdAction = new RunCommandLineAction(connection,
                        "IXVEVO BIOS Password Step", "IXVEVO BIOS Password Step Description", psCommandLine);

                runCmdAction.Enabled = stepEnabled;
                runCmdAction.PackageID = app["PackageID"].StringValue;
                if (conditions != null)
                {
                    runCmdAction.Conditions = conditions;
                }
                return CreateRunCommandLineStep(runCmdAction);
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                return null;
            }

        }

        /// <summary>
        /// This method is used to create a Task Sequence Group for the Task Sequence
        /// </summary>
        [Obsolete("This method is depricated. User the TaskSequenceGroup class Methods for all Task Sequence Group Steps.", false)]
        public IResultObject CreateTaskSequenceGroup(string groupName, string groupDescription, IResultObject conditions, bool stepEnabled = true)
        {
            try
            {
                // The group is an embedded object that is neither saved nor added to any sequence
                // here. The caller must place it into a Steps array.
                IResultObject groupItem = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_Group");
                groupItem["Name"].StringValue = groupName;
                groupItem["Description"].StringValue = groupDescription;
                groupItem.SetSingleItem("Condition", conditions);
                // ContinueOnError is always false for groups built here. Only Enabled comes from a
                // parameter.
                groupItem["ContinueOnError"].BooleanValue = false;
                groupItem["Enabled"].BooleanValue = stepEnabled;
                return groupItem;

            }
            catch (Exception e)
            {
                log.Error(e.Message);
                return null;
            }
        }

        /// <summary>
        /// This method is used to create run command line step.
        /// </summary>
        public IResultObject CreateRunCommandLineStep(RunCommandLineAction runCommandLine)
        {
            try
            {
                // Get runs before Set, the order each action wrapper below also follows. Set
                // returns the built step object.
                runCommandLine.GetCommandLineStep();
                return runCommandLine.SetCommandLineStep();
            }
            catch (Exception e)
            {
                log.Error("Could not create Restart Task" + e.ToString());
                return null;
            }

        }
        /// <summary>
        /// This method is used to create the Restart Computer step. 
        /// </summary>
        public IResultObject CreateRestartComputerStep(RestartComputerAction restartComputerAction)
        {
            try
            {
                // Same Get-then-Set pair. Failures are logged with the full exception text and
                // give null.
                restartComputerAction.GetRestartComputerActionStep();
                return restartComputerAction.SetRestartComputerActionStep();
            }
            catch (Exception e)
            {
                log.Error("Could not create Restart Task" + e.ToString());
                return null;
            }
        }
        /// <summary>
        /// This method is used to create Join Domain Or Workgroup Child  member
        /// </summary>
        public Boolean CreateJoinDomainOrWorkgroupStep(string stepName, string stepDescription,
            string workgroupName, bool enableStep = true, bool continueOnError = false,
            int timeout = 180, string supportedEnvironment = "WinPEandFullOS", bool skipReboot = false, object condition = null)
        {
            try
            {
                // Adds a workgroup join, leaving the domain fields unset. A null field from
                // skipping CreateTaskSequence throws here, is logged and gives false.
                IResultObject joinWorkGroup = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_JoinDomainWorkgroupAction");
                joinWorkGroup["Name"].StringValue = stepName;
                joinWorkGroup["Description"].StringValue = stepDescription;
                joinWorkGroup["WorkgroupName"].StringValue = workgroupName;
                joinWorkGroup["Enabled"].BooleanValue = enableStep;
                joinWorkGroup["ContinueOnError"].BooleanValue = continueOnError;
                joinWorkGroup["Timeout"].IntegerValue = timeout;
                joinWorkGroup["SupportedEnvironment"].StringValue = supportedEnvironment;
                joinWorkGroup["SkipReboot"].BooleanValue = skipReboot;
                joinWorkGroup["Condition"].ObjectValue = condition;
                // GetArrayItems yields a list. The new step exists on the sequence only after
                // SetArrayItems writes the list back, and it reaches the server only through
                // SetSequence.
                List<IResultObject> steps = taskSequence.GetArrayItems("Steps");
                steps.Add(joinWorkGroup);
                taskSequence.SetArrayItems("Steps", steps);
            }
            catch (Exception e)
            {
                log.Error("Could not create Join Domain Or Workgroup Exception: " + e.ToString());
                return false;
            }
            return true;
        }
        /// <summary>
        /// This method is used to create new join domain or workgroup step
        /// </summary>
        public Boolean CreateJoinDomainOrWorkgroupStep(string stepName, string stepDescription,
           string domainName, string domainOUName, string Password,
           string domainUserName, bool enableStep = true, bool continueOnError = false,
           int timeout = 120, string supportedEnvironment = "WinPEandFullOS", bool skipReboot = false, object condition = null)
        {
            try
            {
                // The domain overload sets the domain, OU and credential fields instead of
                // WorkgroupName. Its default timeout is 120 rather than 180.
                IResultObject joinDomain = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_JoinDomainWorkgroupAction");
                joinDomain["Name"].StringValue = stepName;
                joinDomain["Description"].StringValue = stepDescription;
                joinDomain["DomainName"].StringValue = domainName;
                joinDomain["DomainOUName"].StringValue = domainOUName;
                joinDomain["DomainPassword"].StringValue = Password;
                joinDomain["DomainUsername"].StringValue = domainUserName;
                joinDomain["Enabled"].BooleanValue = enableStep;
                joinDomain["ContinueOnError"].BooleanValue = continueOnError;
                joinDomain["Timeout"].IntegerValue = timeout;
                joinDomain["SupportedEnvironment"].StringValue = supportedEnvironment;
                joinDomain["SkipReboot"].BooleanValue = skipReboot;
                joinDomain["Condition"].ObjectValue = condition;
                // Same read-append-write of Steps as the workgroup overload, appending after any
                // steps already present.
                List<IResultObject> steps = taskSequence.GetArrayItems("Steps");
                steps.Add(joinDomain);
                taskSequence.SetArrayItems("Steps", steps);
            }
            catch (Exception e)
            {
                log.Error("Could not create Join Domain Or Workgroup Exception: " + e.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// This mehtod is used to  create the connect to network folder step.
        /// </summary>
        public Boolean CreateConnectToNetworkFolderStep(string stepName, string stepDescription,
            string stepPath, string username, string password,
            string driveLetter, bool stepEnabled = true,
            bool continueOnError = false, string supportedEnv = "WinPEandFullOS",
            int timeout = 180, object conditions = null)
        {
            try
            {
                // Built and appended the same way as the join steps, with the share path,
                // credentials and drive letter set from parameters.
                IResultObject networkFolder = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_ConnectNetworkFolderAction");

                networkFolder["Name"].StringValue = stepName;
                networkFolder["Description"].StringValue = stepDescription;
                networkFolder["Path"].StringValue = stepPath;
                networkFolder["Username"].StringValue = username;
                networkFolder["Password"].StringValue = password;
                networkFolder["DriveLetter"].StringValue = driveLetter;
                networkFolder["Enabled"].BooleanValue = stepEnabled;
                networkFolder["ContinueOnError"].BooleanValue = continueOnError;
                networkFolder["SupportedEnvironment"].StringValue = supportedEnv;
                networkFolder["Timeout"].IntegerValue = timeout;
                networkFolder["Condition"].ObjectValue = conditions;
                // The step is appended after all existing steps. The order of calls decides the
                // order of the steps.
                List<IResultObject> steps = taskSequence.GetArrayItems("Steps");
                steps.Add(networkFolder);
                taskSequence.SetArrayItems("Steps", steps);
            }
            catch (Exception e)
            {
                log.Error("Could not create Join Domain Or Workgroup Exception: " + e.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// This method is used to create a Set Task Sequence Variable step
        /// </summary>
        public IResultObject SetTaskSequenceVariableStep(SetTaskSequenceVariable setTSV)
        {
            try
            {
                // Same Get-then-Set pair, with the Set result returned.
                setTSV.GetTaskSequenceVariableStep();
                return setTSV.SetTaskSequenceVariableStep();
            }
            catch (Exception e)
            {
                log.Error("Could not create Set Task Sequence Variable Exception: " + e.ToString());
                return null;
            }

        }
        /// <summary>
        /// This method is used to create a install Package step. 
        /// </summary>
        [Obsolete("CreateInstallPackageStep is depricated. Use InstallPackage class.", true)]
        public IResultObject CreateInstallPackageStep(InstallPackage installPackage)
        {
            // Obsolete with error set to true, so any call to this method fails to compile.
            // Exceptions here return null without being logged.
            try
            {
                installPackage.SetInstallPackage();
                return installPackage.GetInstallPackage();
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// This method is used to create an Install Application step.
        /// </summary>
        [Obsolete("CreateInstallApplicationStep() is obsolete. Use InstallApplication.CreateObject()")]
        public IResultObject CreateInstallApplicationStep(InstallApplication installApplication)
        {
            try
            {
                // Builds the application for the MSI, script or EXE installer type. Any other type
                // skips creation and goes straight to the Get and Set calls.
                if (installApplication.DeployementType.Equals(InstalltionType.MsiInstaller))
                {
                    installApplication.CreateMsiApplication();
                }
                else if (installApplication.DeployementType.Equals(InstalltionType.ScriptInstaller))
                {
                    installApplication.CreateScriptApplication();
                }
                else if (installApplication.DeployementType.Equals(InstalltionType.ExeInstaller))
                {
                    installApplication.CreateExeApplication();
                }

                installApplication.GetInstalledApplication();
                return installApplication.SetInstallApplication();

            }
            catch (Exception e)
            {
                log.Error(e.Message);
                return null;
            }

        }

        /// <summary>
        /// This method is used to create an Install Software Update step.
        /// </summary>
        [Obsolete("This method is depricated.", true) ]
        public bool CreateInstallSoftwareUpdateStep(string packageTitle,
                string packageDescription, string packagePath)
        {
            return true;
        }

        /// <summary>
        /// This method is used to create the Partition Disk Action step.
        /// </summary>
        public IResultObject CreatePartitionProperties(PartitionDiskAction partitionDisk)
        {
            try
            {
                // Get then Set, as in the other wrappers. An exception is logged by message only
                // and gives null.
                partitionDisk.GetPartitionDiskAction();
                return partitionDisk.SetPartitionDiskAction();
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                return null;
            }

        }

        /// <summary>
        /// This method is used to create the Enable Bitlocker step.
        /// </summary>
        public IResultObject CreateEnableBitlockerStep(EnableBitlocker enableBitlocker)
        {
            try
            {
                // Exceptions from either call are logged and give null.
                enableBitlocker.GetEnableBitlocker();
                return enableBitlocker.SetEnableBitlocker();
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                return null;
            }
        }

        /// <summary>
        /// This method is used to create Disable Bit locker step
        /// </summary>
        public IResultObject CreateDisableBitlockerStep(DisableBitlocker disableBitlocker)
        {
            try
            {
                // Exceptions from either call are logged and give null.
                disableBitlocker.GetDisableBitlocker();
                return disableBitlocker.SetDisableBitlocker();
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                return null;
            }
        }

        /// <summary>
        /// This method is used to create convert to dynamic disk step.
        /// </summary>
        public IResultObject CreateConvertDiskActionStep(ConvertDiskToDynamic convertDiskAction)
        {
            try
            {
                // Exceptions from either call are logged and give null.
                convertDiskAction.GetConvertDiskToDynamic();
                return convertDiskAction.SetConvertDiskToDynamic();
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                return null;
            }
        }

        /// <summary>
        /// This method is used to create Pre-Provision bit locker step.
        /// </summary>
        public IResultObject CreatePreProvisionBitlockerStep(PreProvisionBitlocker preProvisionBitlocker)
        {
            try
            {
                // Exceptions from either call are logged and give null.
                preProvisionBitlocker.GetPreProvisionBitlocker();
                return preProvisionBitlocker.SetPreProvisionBitlocker();
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                return null;
            }
        }


        /// <summary>
        /// This method is used to create required condition for given task sequence step.
        /// </summary>
        public IResultObject CreateTaskSequenceVariableCondition(TaskSequenceVariable tsVariable)
        {
            // Unlike the step methods, the condition builders have no try block, so their
            // exceptions reach the caller.
            tsVariable.GetTaskSequenceVariable();
            return tsVariable.SetTaskSequenceVariable();

        }

        /// <summary>
        /// Runs the expression's Get and Set methods and returns the Set result, with no exception
        /// handling.
        /// </summary>
        public IResultObject CreateWMIQueryCondition(TaskSequenceWMIQueryExpression wmiQueryExpression)
        {
            wmiQueryExpression.GetTaskSequenceWMIQueryExpression();
            return wmiQueryExpression.SetTaskSequenceWMIQueryExpression();
        }

        /// <summary>
        /// Runs the registry expression's Get and Set methods and returns the Set result.
        /// Exceptions propagate.
        /// </summary>
        public IResultObject CreateRegistryCondition(TaskSequenceRegistryExpression registryExpression)
        {
            registryExpression.GetRegistryExpression();
            return registryExpression.SetRegistryExpression();
        }

        /// <summary>
        /// Runs the file property expression's Get and Set methods and returns the Set result.
        /// Exceptions propagate.
        /// </summary>
        public IResultObject CreateFilePropertiesCondition(TaskSequenceFileProperties fileProperties)
        {
            fileProperties.GetFileProperties();
            return fileProperties.SetFileProperties();
        }

        /// <summary>
        /// Runs the folder expression's Get and Set methods and returns the Set result. Exceptions
        /// propagate.
        /// </summary>
        public IResultObject CreateFolderCondition(TaskSequenceFolderConditionExpression folderCondition)
        {
            folderCondition.GetFolderConditionExpression();
            return folderCondition.SetFolderConditionExpression();
        }
        /// <summary>
        /// Runs the software expression's Get and Set methods and returns the Set result.
        /// Exceptions propagate.
        /// </summary>
        public IResultObject CreateInstalledSoftwareCondition(TaskSequenceSoftwareConditionExpression softwareCondition)
        {
            softwareCondition.GetSoftwareCondition();
            return softwareCondition.SetSoftwareCondition();
        }
        /// <summary>
        /// This method is used to format the XML string
        /// </summary>
        protected string FormatXMLString(string xmlString)
        {
            // Parses the text, rewrites it indented as UTF-16 into memory, and reads it back with
            // double quotes turned into single quotes. Example: <a b="1"/> becomes <a b='1' />.
            MemoryStream memory = new MemoryStream();
            XmlTextWriter xtw = new XmlTextWriter(memory, System.Text.Encoding.Unicode);
            XmlDocument xdoc = new XmlDocument();
            try
            {
                // Input that does not parse throws here, and the catch returns it unchanged,
                // without the quote swap.
                xdoc.LoadXml(xmlString);
                // adding the line feeds.
                xtw.Formatting = System.Xml.Formatting.Indented;
                xdoc.WriteContentTo(xtw);
                xtw.Flush();
                memory.Flush();
                // Rewinds the stream so ReadToEnd starts at the written content. Without this it
                // would start at the end and return an empty string.
                memory.Position = 0;
                StreamReader reader = new StreamReader(memory);

                return reader.ReadToEnd().Replace( "\"","'");
            }
            catch (Exception)
            {
                // there is a possibility that the XML format is already in proper format to be saved hence returning the same XML;
                return xmlString;
            }
        }
    }
}
