/*
 * Wraps a Configuration Manager connection so callers can create script-based applications,
 * distribute them to a distribution point, deploy them to a collection, and look up collections,
 * baselines and distribution points through WQL. GetInstance builds each instance, opens the
 * connection, sets up the shared application factory and wrapper, and tries to raise the site's
 * script execution timeout. The other members depend on that order, because they read lanravanSCCM
 * and the static log. CreateApplicationAndDeploymentType saves an application, reads it back by
 * display name to build a script deployment type with a registry detection rule, then saves it
 * again with that type attached. The integer results use 0 for success and 1 or 2 for failure,
 * while the baseline and policy calls return LANRAVANResult codes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using Microsoft.ConfigurationManagement.AdminConsole.AppManFoundation;
using Microsoft.ConfigurationManagement.ApplicationManagement;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules;
using ExecutionContext = Microsoft.ConfigurationManagement.ApplicationManagement.ExecutionContext;
using Application = Microsoft.ConfigurationManagement.ApplicationManagement.Application;

using IXVEVO.Server.LANRAVAN.Logger;

using DataType = Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.DataType;
using Expression = Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.Expression;
using ExpressionOperators = Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using System.Threading;
using System.Windows;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    public partial class LANRAVANCore
    {
        // private app wrappers that hold application factory for creating instances of application eg script type, wim type etc
        private AppManWrapper appWrapper;
        /// <summary>
        /// InitializeAppCreation sets appFactory and appWrapper once per instance, and
        /// SaveApplication reuses them for every save. If InitializeAppCreation catches an
        /// exception, both fields stay null and the next save throws.
        /// </summary>
        private ApplicationFactory appFactory;

        /// <summary>
        /// Set on the first GetInstance call. The log field below is reassigned from LogService on
        /// every call whatever this flag holds.
        /// </summary>
        private static bool isLogInitialized = false;
        /// <summary>
        /// Static, so all instances share it. It is assigned only in GetInstance, so any member
        /// that logs needs GetInstance to have run at least once.
        /// </summary>
        private static ILogger log;

        /// <summary>
        /// Finds the latest revision by display name, reloads it and unwraps it into an application
        /// model object through a new factory. Returns null when no application has that name.
        /// </summary>
        private Application GetApplicationFromName(string sApplicationName)
        {
            WqlResultObject returnedApp = GetApplicationWQLFromName(sApplicationName);
            if (returnedApp != null)
            {
                // Query rows carry only part of an object's properties. Get() reloads the full
                // object so the wrapper has the complete definition to rebuild the application
                // model from.
                returnedApp.Get();
                ApplicationFactory factory = new ApplicationFactory();
                AppManWrapper objectReturned = AppManWrapper.WrapExisting(returnedApp, factory) as AppManWrapper;
                return objectReturned.InnerAppManObject as Application;
            }
            return null;
        }

        /// <summary>
        /// Only the first row is returned. IsLatest = 1 limits the match to current revisions, and
        /// if several applications share the display name, the first row the provider returns wins.
        /// The name is trimmed first, so " Agent " matches "Agent".
        /// </summary>
        private WqlResultObject GetApplicationWQLFromName(string sApplicationName)
        {
            String searchQuery = String.Format("SELECT * FROM SMS_Application WHERE SMS_APPLICATION.IsLatest = 1 AND LocalizedDisplayName='{0}'", EscapeWqlValue(sApplicationName.Trim()));
            WqlQueryResultsObject col = lanravanSCCM.GetConnectionObject().QueryProcessor.ExecuteQuery(searchQuery) as WqlQueryResultsObject;
            foreach (WqlResultObject res in col)
            {
                return res;
            }
            return null;

        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped. If quotes went first, the backslash
        /// added before each quote would itself be doubled. For example, O'Neil\x becomes
        /// O\'Neil\\x. A null input returns null through the ?. operator.
        /// </summary>
        private static string EscapeWqlValue(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Binds a new factory and wrapper to the open connection. A failure here is only logged,
        /// so GetInstance still returns an instance whose saves will fail.
        /// </summary>
        private void InitializeAppCreation()
        {
            try
            {
                appFactory = new ApplicationFactory();
                appWrapper = AppManWrapper.Create(lanravanSCCM.GetConnectionObject(), appFactory) as AppManWrapper;
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
            }
        }

        /// <summary>
        /// Builds an application with a single display entry whose language is also the default,
        /// then saves it right away. A failed save is logged and rethrown, so the caller never gets
        /// an application that was not stored.
        /// </summary>
        private Application CreateApplication(string sAppTitle,
                                              string sAppDescription,
                                              string sLanguage)
        {
            log.Info(String.Format("Creating application with name \"{0}\"", sAppTitle));

            Application app = new Application()
            {
                Title = sAppTitle,
            };

            // The default language must match the language of the display entry added next. The
            // caller passes a two-letter code such as "en".
            app.DisplayInfo.DefaultLanguage = sLanguage;
            app.DisplayInfo.Add(new AppDisplayInfo()
            {
                Title = sAppTitle,
                Description = sAppDescription,
                Language = sLanguage
            });

            try
            {
                SaveApplication(app);
            }
            catch (Exception e)
            {
                log.Error("Exception occurred while saving application", e);
                throw e;
            }

            return app;
        }

        /// <summary>
        /// Builds a script deployment type for an application already saved under sAppTitle.
        /// Returns null if no application has that title or the script's folder does not exist. It
        /// does not save anything; the caller attaches and saves the result.
        /// </summary>
        private DeploymentType CreateScriptDt(string sAppTitle,
                                              string sAppDescription,
                                              string sInstallCommandLine,
                                              string sContentPath)
        {
            log.Info(String.Format("Creating script deployment type for application \"{0}\" with content path \"{1}\"", sAppTitle, sContentPath));

            // Reads the stored application back, so the setting reference below uses the scope,
            // name and version the site holds for it.
            Application app = GetApplicationFromName(sAppTitle);

            if (app == null)
                return null;

            ScriptInstaller installer = new ScriptInstaller();
            installer.RequiresElevatedRights = true;
            installer.InstallCommandLine = sInstallCommandLine;
            installer.DetectionMethod = DetectionMethod.Enhanced;
            EnhancedDetectionMethod enhancedDetectionMethod = new EnhancedDetectionMethod();
            // Detection reads the IsInstalled value under HKLM\SOFTWARE\...\Applications\<title>
            // in the 64-bit registry view. A title of "Agent" gives the key ending in
            // Applications\Agent. CreateMissingPath is false, so the key is only read, never
            // created.
            RegistrySetting regSetting = new RegistrySetting(null);
            regSetting.RootKey = RegistryRootKey.LocalMachine;
            regSetting.Key = "SOFTWARE\\IXVEVO\\LANRAVAN\\Applications\\" + sAppTitle;
            regSetting.Is64Bit = true;
            regSetting.ValueName = "IsInstalled";
            regSetting.CreateMissingPath = false;
            regSetting.SettingDataType = DataType.Int64;

            enhancedDetectionMethod.Settings.Add(regSetting);

            // The rule counts the application as installed only when IsInstalled equals the Int64
            // constant 1. A missing value or 0 means not detected, and the client will run the
            // install.
            ConstantValue cv = new ConstantValue("1", DataType.Int64);
            SettingReference sr = new SettingReference(app.Scope,
                                                       app.Name,
                                                       app.Version.GetValueOrDefault(),
                                                       regSetting.LogicalName,
                                                       regSetting.SettingDataType,
                                                       regSetting.SourceType,
                                                       false);
            // Value makes the reference compare the registry value's content, not just whether it
            // exists.
            sr.MethodType = ConfigurationItemSettingMethodType.Value;

            CustomCollection<ExpressionBase> operands = new CustomCollection<ExpressionBase>()
            {
                sr,
                cv
            };

            Expression expression = new Expression(ExpressionOperators.ExpressionOperator.IsEquals, operands);

            Rule rule = new Rule("MyRuleId", NoncomplianceSeverity.None, null, expression);

            DeploymentType moreDeploymentInfo = new DeploymentType(installer,
                                                                   "Script",
                                                                   "Native");

            moreDeploymentInfo.Title = sAppTitle + " Installer";

            // The rule is attached to the detection method, and the method to the installer.
            // DetectionMethod was set to Enhanced above, so the installer uses this rule.
            enhancedDetectionMethod.Rule = rule;
            installer.EnhancedDetectionMethod = enhancedDetectionMethod;

            // The script runs under the system account with no visible UI, which is why
            // RequiresElevatedRights is set above.
            installer.UserInteractionMode = Microsoft.ConfigurationManagement.ApplicationManagement.UserInteractionMode.Hidden;
            installer.ExecutionContext = ExecutionContext.System;
            installer.ExecuteTime = 1;

            string sContentFilename = Path.GetFileName(sContentPath);
            // The content is the whole folder holding the script, so any files next to the script
            // are imported and distributed with it.
            string sContentFolder = Path.GetDirectoryName(sContentPath);

            if (Directory.Exists(sContentFolder))
            {
                Content content = new Content();
                content.Location = sContentFolder;
                // The content actually attached is the one ContentImporter builds by scanning the
                // folder, and the handling options below are set on that object.
                content = ContentImporter.CreateContentFromFolder(sContentFolder);
                ContentRef contentRef = new ContentRef(content);
                // On a fast network clients download the content before running it. On a slow
                // network they do nothing. Falling back to an unprotected distribution point is
                // turned off.
                content.OnFastNetwork = ContentHandlingMode.Download;
                content.OnSlowNetwork = ContentHandlingMode.DoNothing;
                content.FallbackToUnprotectedDP = false;

                installer.Contents.Add(content);
                installer.InstallContent = contentRef;
            }
            else
            {
                log.Error(String.Format("The content folder \"{0}\" doesn't exist", sContentFolder));
                return null;
            }

            // The returned deployment type is titled with the plain application title and carries
            // the application's description.
            DeploymentType deploymentType = new DeploymentType(installer,
                                                               "Script",
                                                               "Native");

            deploymentType.Title = sAppTitle;
            deploymentType.Description = sAppDescription;

            log.Info("Successfully created the deployment type");
            return deploymentType; // return new instance of DT specific to application
        }

        /// <summary>
        /// Points the shared wrapper at the application and has the factory build the provider
        /// result object from it. Put() then writes it to the site. Any exception is captured and
        /// rethrown after the try block, so "Application saved" is logged only on success.
        /// </summary>
        private void SaveApplication(Application application)
        {
            Exception sdkEx = null;

            log.Info("Saving application");

            try
            {
                // Needs InitializeAppCreation to have succeeded; otherwise appWrapper is null
                // here.
                appWrapper.InnerAppManObject = application;//software model 
                appFactory.PrepareResultObject(appWrapper); //  to create an SDK result object and set Application Manager object to Result Object
                appWrapper.InnerResultObject.Put();//Saving an application creates this
            }
            catch (SmsException smsEx)
            {
                sdkEx = smsEx;
            }
            catch (Exception ex)
            {
                sdkEx = ex;
            }

            if (sdkEx != null)
            {
                throw sdkEx;
            }

            log.Info("Application saved");
        }

        /// <summary>
        /// Returns 0 on success, or 1 if the application or its package ID cannot be found. The
        /// chain runs from the application name to its ModelName, from that to the PackageID in
        /// SMS_ObjectContentInfo, and finally to a new SMS_DistributionPoint instance that links
        /// the package to the named server.
        /// </summary>
        public int DistributeApplication(String sApplicationName, String sDistributionPointName)
        {
            ConnectionManagerBase cmBase = lanravanSCCM.GetConnectionObject();

            log.Info(String.Format("Distributing application \"{0}\" to distribution point \"{1}\"", sApplicationName, sDistributionPointName));

            WqlResultObject app = GetApplicationWQLFromName(sApplicationName);
            if (app == null)
                return 1;

            // Getting Package ID

            String query = "SELECT PackageID FROM SMS_ObjectContentInfo WHERE ObjectID='" + EscapeWqlValue(app.PropertyList["ModelName"]) + "'"; ;

            // An application's ModelName is the ObjectID in SMS_ObjectContentInfo. The loop below
            // keeps only the first row's PackageID.
            IResultObject result = lanravanSCCM.GetConnectionObject().QueryProcessor.ExecuteQuery(query);
            string packageID = null;
            if (result == null)
            {
                log.Error(String.Format("Error occurred while executing query \"{0}\"", query));
                return 1;
            }
            else
            {
                foreach (IResultObject resObj in result)
                {
                    packageID = resObj.PropertyList["PackageID"];
                    break;
                }
            }
            if (packageID == null)
            {
                log.Error("Retrieved PackageID is null");
                return 1;
            }
            // Saving this instance with Put at the end is what records the package on the
            // distribution point.
            IResultObject ro = cmBase.CreateInstance("SMS_DistributionPoint");
            ro["PackageID"].StringValue = packageID;

            String distributionPointQuery = "SELECT * FROM SMS_SystemResourceList WHERE RoleName='SMS Distribution Point' AND ServerName='" + EscapeWqlValue(sDistributionPointName) + "'";

            IResultObject distributionPoints = cmBase.QueryProcessor.ExecuteQuery(distributionPointQuery);

            // If several servers match, the last row's NAL path and site code remain. If none
            // match, the instance is saved with neither value set, and the method still returns 0.
            foreach (IResultObject distributionPoint in distributionPoints)
            {
                ro["ServerNALPath"].StringValue = distributionPoint["NALPath"].StringValue;
                ro["SiteCode"].StringValue = distributionPoint["SiteCode"].StringValue;
            }

            ro.Put();

            log.Info("Successfully distributed the application");
            return 0;
        } // end f DistributeApplication()

        /// <summary>
        /// Returns 0 after saving an SMS_ApplicationAssignment that targets the named collection,
        /// or 1 if the application or collection cannot be found.
        /// </summary>
        public int DeployApplication(String sApplicationName, String sCollectionName)
        {
            ConnectionManagerBase cmBase = lanravanSCCM.GetConnectionObject();

            log.Info(String.Format("Deploying application \"{0}\" to collection \"{1}\"", sApplicationName, sCollectionName));

            WqlResultObject app = GetApplicationWQLFromName(sApplicationName);
            if (app == null)
                return 1;

            String collectionQuery = "SELECT * FROM SMS_Collection Where Name = '" + EscapeWqlValue(sCollectionName) + "'";
            WqlQueryResultsObject resultsCollection = cmBase.QueryProcessor.ExecuteQuery(collectionQuery) as WqlQueryResultsObject;

            WqlResultObject collectionRecord = null;

            // The loop keeps the last row, so when collection names are duplicated the last one
            // the provider returns is used.
            foreach (WqlResultObject resCollection in resultsCollection)
            {
                collectionRecord = resCollection;
            }

            if (collectionRecord == null)
            {
                log.Error(String.Format("Unable to retrieve the collection \"{0}\"", sCollectionName));
                return 1;
            }

            IResultObject dep = cmBase.CreateInstance("SMS_ApplicationAssignment");
            DateTime currentTime = DateTime.Now;

            dep["ApplicationName"].StringValue = app.PropertyList["LocalizedDisplayName"];
            dep["AssignedCI_UniqueID"].StringValue = app.PropertyList["CI_UniqueID"];
            // CI_ID comes back as a string from PropertyList. int.Parse throws FormatException if
            // it is not numeric.
            dep["AssignedCIs"].IntegerArrayValue = new[] { int.Parse(app.PropertyList["CI_ID"]) };
            // For application "Agent" and collection "All Systems" this gives "Agent_All
            // Systems_Deployment".
            dep["AssignmentName"].StringValue = sApplicationName + "_" + sCollectionName + "_Deployment";
            dep["CollectionName"].StringValue = collectionRecord.PropertyList["Name"];
            dep["DisableMomAlerts"].BooleanValue = true;
            dep["AssignmentDescription"].StringValue = "Created by IXVEVO LANRAVAN SDK";
            // The deadline equals the start time, both taken once from DateTime.Now. They are
            // local times, because UseGMTTimes is false.
            dep["EnforcementDeadline"].DateTimeValue = currentTime;
            dep["NotifyUser"].BooleanValue = true;
            dep["OfferFlags"].LongValue = 0;
            dep["DesiredConfigType"].LongValue = 1;
            dep["OverrideServiceWindows"].BooleanValue = false;
            dep["RebootOutsideOfServiceWindows"].BooleanValue = false;
            dep["RequireApproval"].BooleanValue = false;
            dep["StartTime"].DateTimeValue = currentTime;
            dep["SuppressReboot"].LongValue = 0;
            dep["TargetCollectionID"].StringValue = collectionRecord.PropertyList["CollectionID"];
            dep["UseGMTTimes"].BooleanValue = false;
            dep["UserUIExperience"].BooleanValue = true;
            dep["WoLEnabled"].BooleanValue = false;
            dep["LocaleID"].LongValue = 1033;

            dep.Put();

            log.Info("Successfully deployed the application");
            return 0;
        } // end f DeployApplication()

        /// <summary>
        /// Set only by GetInstance. Every query and save in this class goes through this object's
        /// connection.
        /// </summary>
        public MIKSCCM lanravanSCCM = null;

        /// <summary>
        /// Private, so instances come only from GetInstance, which opens the connection before
        /// returning one.
        /// </summary>
        private LANRAVANCore()
        {

        }

        public EventHandler<MsgEventArgs> msgEvent = null;

        /// <summary>
        /// Each call builds a new instance. It opens the connection through the given connection
        /// manager, or with none if null is passed. Returns null when the connection cannot be
        /// opened. Exceptions are rethrown to the caller.
        /// </summary>
        public static LANRAVANCore GetInstance(ConnectionManagerBase connectionManager = null)
        {
            try
            {
                log = LogService.GetInstance();
                if (!isLogInitialized)
                {
                    isLogInitialized = true;
                }

                LANRAVANCore mk = new LANRAVANCore();
                log.Info("Creating MIKSCCM instance");
                mk.lanravanSCCM = new MIKSCCM(connectionManager);

                if (mk.lanravanSCCM == null)
                {
                    log.Error("Unable to create/retrieve MIKSCCM instance");
                    return null;
                }

                // Any result other than SUCCESS returns early, before InitializeAppCreation. No
                // factory is ever built on a failed connection.
                var connectionError = mk.lanravanSCCM.OpenConnection();
                if ((connectionError != ReturnType.SUCCESS))
                {
                    log.Error(String.Format("Unable to connect to \"{0}\" SCCM Server", mk.lanravanSCCM.GetSiteServerName()));
                    return null;
                }

                mk.InitializeAppCreation();
                SetMinimumScriptExecutionTimeout(mk);
                return mk;

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Reads the site's script execution timeout. It leaves the value alone when it is already
        /// at or above the minimum, and otherwise raises it to exactly the minimum. For example,
        /// with a minimum of 300 a site holding 60 is set to 300, and one holding 600 is untouched.
        /// No exception leaves this method, so GetInstance still returns the instance.
        /// </summary>
        private static void SetMinimumScriptExecutionTimeout(LANRAVANCore instance)
        {
            var configurationManager = instance.lanravanSCCM.GetConnectionObject();
            try
            {
                var currentScriptExecutionTimeout = GetScriptExecutionTimeout(configurationManager, instance.lanravanSCCM);
                if (currentScriptExecutionTimeout >= MIKSDKGlobals.MinimumScriptExecutionTimeout)
                {
                    return;
                }
                AdjustScriptExecutionTimeout(configurationManager, instance.lanravanSCCM, MIKSDKGlobals.MinimumScriptExecutionTimeout);
            }
            catch (LANRAVANInSufficientPrivilegesException)
            {
                if (MIKSDKGlobals.IgnoreScriptExecutionTimeoutWarning)
                {
                    return;
                }
                ShowMinimumScriptExecutionTimeoutWarning();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Shows a modal warning that names the required minimum and blocks until the user presses
        /// OK. It then sets the ignore flag, so later instances skip the dialog.
        /// </summary>
        private static void ShowMinimumScriptExecutionTimeoutWarning()
        {
            var message = "The current activity requires setting the ScriptExecutionTimeout site configuration " +
                          "to a minimum of " + String.Format("{0} seconds. Your account does not have sufficient privileges ",
                                                             MIKSDKGlobals.MinimumScriptExecutionTimeout) +
                          "to change this value. It is highly recommended that you contact your administrator and ensure that " +
                          "the setting is of the required value or greater.";
            MessageBoxResult result = MessageBox.Show(message, "IXVEVO Manageability Integration Kit (IXVEVO LANRAVAN)",
                                                      MessageBoxButton.OK, MessageBoxImage.Warning);
            MIKSDKGlobals.IgnoreScriptExecutionTimeoutWarning = true;
        }

        /// <summary>
        /// Runs when the garbage collector finalizes the instance, on the finalizer thread and at
        /// no fixed time. The ?. operator covers an instance whose connection object was never
        /// assigned.
        /// </summary>
        ~LANRAVANCore()
        {
            lanravanSCCM?.CloseConnection();
        }

        /// <summary>
        /// Returns every row of SMS_DistributionPointInfo, or null after logging if the query
        /// throws.
        /// </summary>
        public IResultObject GetAllDistributionPoints()
        {
            log.Info("Querying for the set of all distribution points");
            IResultObject ret = null;
            try
            {
                String query = "select * from SMS_DistributionPointInfo";
                ret = lanravanSCCM.RunQuery(query);
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                return null;
            }
            return ret;
        }
        /// <summary>
        /// Returns every row of SMS_Collection, or null after logging if the query throws.
        /// </summary>
        public IResultObject GetAllCollections()
        {
            log.Info("Querying for the set of all collection pools");
            
            IResultObject ret = null;
            try
            {
                String query = "select * from SMS_Collection";
                ret = lanravanSCCM.RunQuery(query);
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                return null;
            }
            return ret;
        }

        /// <summary>
        /// Never returns null. On an error it returns the names gathered so far, which may be an
        /// empty list. A null result from GetAllCollections makes the loop throw, and that is
        /// caught here too.
        /// </summary>
        public List<String> GetAllCollectionNames()
        {
            List<String> sCollectionNames = new List<string>();
            try
            {
                IResultObject collections = GetAllCollections();
                foreach (IResultObject col in collections)
                {
                    sCollectionNames.Add(col.PropertyList["Name"]);
                }
            }
            catch (Exception e)
            {
                log.Error("Exception occurred while retrieving collection names", e);
            }
            return sCollectionNames;
        }

        /// <summary>
        /// Returns the CollectionID of the first collection with that name, or null. "Invalid
        /// collection pool" is logged both when nothing matches and when the query throws.
        /// </summary>
        public String GetCollectionID(String sCollectionName)
        {
            String CollectionID = null;
            try
            {
                String query = String.Format("select * from SMS_Collection where Name = '{0}'", EscapeWqlValue(sCollectionName));
                IResultObject collections = lanravanSCCM.RunQuery(query);
                foreach (IResultObject col in collections)
                {
                    CollectionID = col["CollectionID"].StringValue;
                    break;
                }
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                CollectionID = null;
            }
            if (CollectionID == null)
            {
                log.Error("Invalid collection pool");
                return null;
            }

            return CollectionID;
        }

        /// <summary>
        /// Returns AssignedCI_UniqueID of the first baseline assignment targeting the collection
        /// ID, or null if there is none or the query throws.
        /// </summary>
        public String GetUniqueID(String sCollectionID)
        {
            String uniqueID = null;
            try
            {
                String query = String.Format("select * from SMS_BaselineAssignment where TargetCollectionID = '{0}'", EscapeWqlValue(sCollectionID));
                IResultObject collections = lanravanSCCM.RunQuery(query);
                foreach (IResultObject col in collections)
                {
                    uniqueID = col["AssignedCI_UniqueID"].StringValue;
                    break;
                }
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                uniqueID = null;
            }
            if (uniqueID == null)
            {
                log.Error("Invalid collection pool");
                return null;
            }

            return uniqueID;
        }

        /// <summary>
        /// Returns ModelName of the first deployment summary for the collection ID, or null if
        /// there is none or the query throws.
        /// </summary>
        public String GetModelName(String sCollectionID)
        {
            String modelName = null;
            try
            {
                String query = String.Format("select * from SMS_DeploymentSummary where CollectionID = '{0}'", EscapeWqlValue(sCollectionID));
                IResultObject collections = lanravanSCCM.RunQuery(query);
                foreach (IResultObject col in collections)
                {
                    modelName = col["ModelName"].StringValue;
                    break;
                }
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                modelName = null;
            }
            if (modelName == null)
            {
                log.Error("Invalid collection pool");
                return null;
            }

            return modelName;
        }

        /*
         * Parameters
sScriptPath - Full Path to the script to be used to create the Application and DeploymentType

                            Return Values
Zero == Success
1 == Application could not be created
2 == Application was created successfully, but DeploymentType could not be created.
                         */
        public int CreateApplicationAndDeploymentType(string sAppTitle, string sAppDescription, String sScriptPath)
        {
            log.Info("Creating application & deployment type");
            
            String sContentFilename = Path.GetFileName(sScriptPath);
            String sContentFolder = Path.GetDirectoryName(sScriptPath);

            log.Info(String.Format("sScriptPath = {0}", sScriptPath));

            // The script runs by file name relative to the content folder, which CreateScriptDt
            // sets to the script's own directory. For example, C:\pkg\setup.ps1 gives
            // powershell.exe -ExecutionPolicy Bypass -file ".\setup.ps1".
            String sInstallCommandLine = "powershell.exe -ExecutionPolicy Bypass -file \".\\" +
                                            sContentFilename + "\"";

            log.Info(String.Format("sInstallCommandLine = {0}", sInstallCommandLine));


            // Create LANRAVAN Application..
            Application app = CreateApplication(sAppTitle
                                                               , sAppDescription
                                                               , System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName
                                                               );
            if (app == null)
            {
                return 1;
            }

            // This must come after CreateApplication, because CreateScriptDt finds the application
            // by title on the site. When this returns null the method returns 2, and the
            // application stays saved without a deployment type.
            DeploymentType deploymentTypeApplication = CreateScriptDt(sAppTitle,
                                                                                     sAppDescription,
                                                                                     sInstallCommandLine,
                                                                                     sScriptPath);

            if (deploymentTypeApplication == null)
            {

                return 2;
            }
            else
            {
                try
                {
                    // The second save writes the application again, now with its deployment type,
                    // through the same shared wrapper.
                    app.DeploymentTypes.Add(deploymentTypeApplication);

                    SaveApplication(app);
                }
                catch (System.Exception ex)
                {
                    throw ex;
                }
                return 0;
            }
        }

        /// <summary>
        /// Creates a baseline under a new name and hands it back through the out parameter, which
        /// stays null unless creation succeeds. A name that already exists gives
        /// SAME_BASELINE_ALREADY_EXISTS. Any exception gives FAILED_TO_CREATE_BASELINE.
        /// </summary>
        public LANRAVANResult CreateEmptyBaseline(String configurationBaselineName, out BaselineConfigurationItem baselineConfigurationItem)
        {
            baselineConfigurationItem = null;

	        try
	        {
                MIKCI lanravanCI = new MIKCI(lanravanSCCM);
                if (lanravanCI == null)
                {
                    log.Error("Unable to create MIKCI Object");
                    return LANRAVANResult.FAILED;
                }
                // Check whether same policy already exists..if it exist then return and not attempt to create any
                IResultObject baselineItem = lanravanCI.GetConfigurationItemByName(configurationBaselineName, true);
                if (baselineItem != null)
                {
                    log.Error("Same baseline already exists. Please try with another baseline name");
                    return LANRAVANResult.SAME_BASELINE_ALREADY_EXISTS;
                }
                LANRAVANResult createResult = lanravanCI.CreateConfigurationBaseline(configurationBaselineName, ref baselineConfigurationItem);
                if (createResult != LANRAVANResult.SUCCESS)
                    {
                    log.Error("Failed to create baseline");
                    return createResult;
                    }
            }
	        catch(Exception)
	        {
                log.Error("Failed to create policy");
                return LANRAVANResult.FAILED_TO_CREATE_BASELINE;
	        }

	        return LANRAVANResult.SUCCESS;
        }

        /// <summary>
        /// Passes the plugin properties on unchanged. Any exception is logged and turned into
        /// FAILED_TO_CREATE_POLICY, so callers see only result codes.
        /// </summary>
        public LANRAVANResult CreatePolicy(FeatureType featureType, String configurationBaselineName, Dictionary<string, object> pluginPropertiesDictionary)
        {
            try
            {
                return CreatePolicyInternalCall(featureType, configurationBaselineName, pluginPropertiesDictionary);
            }
            catch (System.Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_CREATE_POLICY;
            }
        }
    }
}
