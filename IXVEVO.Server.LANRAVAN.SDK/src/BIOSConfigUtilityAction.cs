/*
 * Turns a dictionary of BIOS settings into a Configuration Manager task sequence group that
 * applies them one at a time. The constructor reads the site's install folder through a WQL query
 * and uses it as the root for generated scripts. CreateBIOSConfigUtilityStep calls
 * CreateBIOSConfigUtilityAction, which fills an embedded PowerShell template once per setting and
 * writes the scripts to a temp folder. It then reuses or creates a package for those scripts and
 * builds one command-line step per script file. PackageID is shared state: package creation or
 * reuse sets it, and DistributeBCUPackage reads it.
 */
using IXVEVO.Server.LANRAVAN.Logger;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    public class BIOSConfigUtilityAction : TaskSequenceAction
    {
        #region Properties

        ILogger log = LogService.GetInstance();
        /// <summary>
        /// Each entry yields one script and one step, named after its key. It must not be null when
        /// a step is created, or the loop throws and CreateBIOSConfigUtilityStep returns null.
        /// </summary>
        public Dictionary<string,string> BIOSSettings { get; set; }
        /// <summary>
        /// When null, no encoding is done and a null encoded password is passed to the XML builder.
        /// </summary>
        public string BIOSPassword { get; set; }
        public string DistributionPointName { get; set; }
        /// <summary>
        /// Overwritten whenever a package is created or reused, so it holds the package of the
        /// latest run.
        /// </summary>
        public string PackageID { get; set; }
        /// <summary>
        /// Replaced with a fresh list on every run of CreateBIOSConfigUtilityAction, so steps from
        /// earlier runs are not kept.
        /// </summary>
        public List<IResultObject> BiosConfigUtilitySteps { get; set; }

        #endregion
        #region Private members

        private ConnectionManagerBase connection = null;
        private LANRAVANCore lanravanCore = null;
        private LANRAVANAppManagement packageManagement = null;
        /// <summary>
        /// Only a default; the constructor always replaces it with a path under the site install
        /// folder.
        /// </summary>
        private string recipeDownloadPath = @"\SMS_SITE";

        #endregion
        
        #region Constructor

        /// <summary>
        /// The connection and package manager are set up before the site query because the query
        /// runs on that connection. If the query returns no rows, installPath stays empty and
        /// scripts go under the relative path "\IXVEVO\Recipe\Scripts".
        /// </summary>
        public BIOSConfigUtilityAction(string stepName, string stepDescription, string biosPassword, Dictionary<string, string> biosSettings, IResultObject conditions, bool stepEnabled = true) : base(stepName, stepDescription)
        {
            lanravanCore = LANRAVANCore.GetInstance(null);
            connection = lanravanCore.lanravanSCCM.GetConnectionObject();
            packageManagement = new LANRAVANAppManagement(connection);

            Name = stepName;
            BIOSPassword = biosPassword;
            Description = stepDescription;
            BIOSSettings = biosSettings;
            Conditions = conditions;
            Enabled = stepEnabled;
            string installPath = "";
            String siteServerCode = lanravanCore.lanravanSCCM.GetSiteServerCode();
            // The site code is escaped before it is spliced into the quoted WQL literal, so a
            // quote in it cannot end the literal early.
            string query = "SELECT InstallDir from SMS_Site WHERE SiteCode='" + EscapeWqlString(siteServerCode) + "'";
            IResultObject siteObjects = connection.QueryProcessor.ExecuteQuery(query);
            // When several rows match, the last row's InstallDir wins.
            foreach (IResultObject site in siteObjects)
            {
                installPath = site["InstallDir"].StringValue;
            }
            recipeDownloadPath = installPath + @"\IXVEVO\Recipe\Scripts";
        }

        #endregion

        #region Public methods
        
        /// <summary>
        /// Returns the created group step, or null if the scripts, package or steps fail, or if
        /// anything throws. The group takes this action's Conditions and Enabled flag.
        /// </summary>
        public IResultObject CreateBIOSConfigUtilityStep()
        {
            try
            {
                List<IResultObject> createdActions = new List<IResultObject>();
                createdActions = CreateBIOSConfigUtilityAction();
                if (createdActions != null)
                {
                    TaskSequenceGroup SCCMBIOSConfigUtilityStepGroup = new TaskSequenceGroup(connection, Name, Description, createdActions) { Conditions = Conditions, Enabled = Enabled };

                    IResultObject BCUStepGroup = SCCMBIOSConfigUtilityStepGroup.CreateGroupStep();
                    if (BCUStepGroup != null)
                    {
                        log.Info("BIOS Config Utility Step Created Successfully!");
                    }
                    else
                    {
                        log.Error("BIOS Config Utility Step could not be created.");
                    }
                    return BCUStepGroup;
                }
                else
                {
                    log.Error("BIOS Config Utility Settings scripts could not be created");
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                return null;
            }
        }

        #endregion

        #region Private method(s)

        /// <summary>
        /// Backslashes are doubled before quotes are escaped. The other order would double the
        /// backslash just added in front of each quote. For example, O'B\ becomes O\'B\\.
        /// </summary>
        private static string EscapeWqlString(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Returns the list of command-line steps, or null on failure. Every step runs a script
        /// from the package chosen here.
        /// </summary>
        private List<IResultObject> CreateBIOSConfigUtilityAction()
        {
            BiosConfigUtilitySteps = new List<IResultObject>();

            string providerNameSpace = @"root\IXVEVO\InstrumentedServices\v1";
            string providerClassName = "HP_BIOSConfig";
            string providerMethodName = "put";
            // The resource name is built from LANRAVANTaskSequence's namespace and must match the
            // embedded resource's path. If it does not, GetManifestResourceStream returns null and
            // the StreamReader constructor throws.
            string templateFile = string.Format("{0}.Scripts.Templates.TaskSequence-WMICall.ps1", typeof(LANRAVANTaskSequence).Namespace);
            string base64BiosPassword = null;

            if (BIOSPassword != null)
            {
                lanravanCore.CreateBiosPassword(BIOSPassword, ref base64BiosPassword);
            }

            // Adding the current file time gives each run its own package name and temp folder.
            String name = Name + DateTime.Now.ToFileTime();
            string tempFolderName = IXVEVO.Server.LANRAVAN.Common.Utils.GetTemporaryDirectory(name);
            
            string folderName = recipeDownloadPath + "\\" + name;

            foreach (KeyValuePair<string, string> setting in BIOSSettings)
            {
                LANRAVANSiamXml siam = new LANRAVANSiamXml();
                siam.CreateSiamPutXmlWithPassword(setting.Key, setting.Value, base64BiosPassword);
                string xml = FormatXMLString(siam.GetXMLString());

                string sStepScript = null;
                string sTemplate = null;

                // The template is read again for each setting. Only the formatted result changes
                // between settings.
                using (Stream dataStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(templateFile))
                using (StreamReader reader = new StreamReader(dataStream))
                {
                    sTemplate = reader.ReadToEnd();
                }

                if (sTemplate == null)
                    return null;

                // The template sees the setting name as {0}, its value as {1}, the XML as {2},
                // then the namespace, class and method as {3} to {5}. Any literal brace in the
                // template must be doubled, or string.Format throws.
                string[] args = new string[] { setting.Key, setting.Value, xml, providerNameSpace, providerClassName, providerMethodName };

                sStepScript = string.Format(sTemplate, args);

                // Dictionary keys are unique, so each setting gets its own file, and the file name
                // later becomes the step name.
                string fileName = setting.Key + ".ps1";
                string localFilepath = tempFolderName + "\\" + fileName;

                if (!string.IsNullOrEmpty(sStepScript))
                {
                    FileStream fs = null;
                    // Both branches leave the file holding exactly the new script. The first
                    // branch creates it empty before writing; the second overwrites it.
                    if (!File.Exists(localFilepath))
                    {
                        using (fs = new FileStream(localFilepath, FileMode.Create))
                        {
                            bool bIsWriteable = fs.CanWrite;
                            fs.Flush();
                        }

                        using (StreamWriter commandSw = new StreamWriter(localFilepath))
                        {
                            commandSw.Write(sStepScript);
                        }
                    }
                    else
                    {
                        using (StreamWriter commandSw = new StreamWriter(localFilepath))
                        {
                            commandSw.Write(sStepScript);
                        }
                    }
                    if (fs != null)
                    {
                        fs.Close();
                    }
                }
            }

            string hashValue = IXVEVO.Server.LANRAVAN.Common.Utils.GetMD5Hash(tempFolderName);

            // There are four outcomes. With no match, a new package is made. With a match whose
            // source folder exists and hashes equal, the temp files are dropped and the package is
            // reused. A match whose folder hashes differ, or whose folder is missing, gets a new
            // package.
            IResultObject matchingBCUPackage = packageManagement.CheckPackageExists(name, hashValue);
            if (matchingBCUPackage == null)
            {
                MoveTempFiles(tempFolderName, folderName);
                matchingBCUPackage = CreateBIOSConfigUtilityPackage(name, folderName);
                matchingBCUPackage.Get();
                this.PackageID = matchingBCUPackage["PackageID"].StringValue;
            }
            else if (Directory.Exists(folderName))
            {
                string sourcePathHashValue = IXVEVO.Server.LANRAVAN.Common.Utils.GetMD5Hash(folderName);
                if (hashValue != sourcePathHashValue)
                {
                    MoveTempFiles(tempFolderName, folderName);
                    matchingBCUPackage = CreateBIOSConfigUtilityPackage(name, folderName);
                    matchingBCUPackage.Get();
                    PackageID = matchingBCUPackage["PackageID"].StringValue;
                }
                else
                {
                    Directory.Delete(tempFolderName, true);

                    matchingBCUPackage.Get();
                    // Steps are then built from the reused package's own source path, not from the
                    // freshly named folder.
                    folderName = matchingBCUPackage["PkgSourcePath"].StringValue;
                    PackageID = matchingBCUPackage["PackageID"].StringValue;
                }
            }
            else
            {
                MoveTempFiles(tempFolderName, folderName);
                matchingBCUPackage = CreateBIOSConfigUtilityPackage(name, folderName);
                matchingBCUPackage.Get();
                PackageID = matchingBCUPackage["PackageID"].StringValue;
            }
            // The try covers only step creation. Failures in writing scripts or building packages
            // surface in CreateBIOSConfigUtilityStep's handler.
            try
            {
                // One step is made per file in the package folder, in the order GetFiles returns
                // them. The command line names only the file, so it depends on the step running
                // from the package content.
                string[] bioscfgArray = System.IO.Directory.GetFiles(folderName);
                foreach (String filepath in bioscfgArray)
                {
                    String cmdLineExe = @"Powershell.exe -ExecutionPolicy Bypass -file """ + Path.GetFileName(filepath) + @"""";
                    string fileName = Path.GetFileNameWithoutExtension(filepath);
                    string stepDescription = fileName + " Step for BIOS Configuration.";
                    RunCommandLineAction cmdLineAction = new RunCommandLineAction(connection, fileName, stepDescription, cmdLineExe);
                    cmdLineAction.Enabled = Enabled;
                    cmdLineAction.PackageID = matchingBCUPackage["PackageID"].StringValue;

                    if(Conditions != null)
                    {
                        cmdLineAction.Conditions = Conditions;
                    }

                    cmdLineAction.GetCommandLineStep();


                    IResultObject cmdLineActionObject = cmdLineAction.SetCommandLineStep();
                    // One failed step discards every step built so far, so no partial group is
                    // created.
                    if (cmdLineActionObject == null)
                    {
                        matchingBCUPackage.Dispose();
                        return null;
                    }
                    BiosConfigUtilitySteps.Add(cmdLineActionObject);

                }
                matchingBCUPackage.Dispose();
                return BiosConfigUtilitySteps;

            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                matchingBCUPackage.Dispose();
                return null;
            }
        }

        /// <summary>
        /// Creates the package with a fixed description and, when it succeeds, reads its PackageID
        /// back into the property. It returns null if creation fails.
        /// </summary>
        private IResultObject CreateBIOSConfigUtilityPackage(string packageName, string packageSourceFolderName)
        {
            LANRAVANAppManagement packageManagement = new LANRAVANAppManagement(connection);
            IResultObject package = packageManagement.CreatePackage(packageName, "BIOS Config Utility Package", packageSourceFolderName);
            if (package != null)
            {
                package.Get();
                PackageID = package["PackageID"].StringValue;
            }
            return package;
        }

        /// <summary>
        /// Needs DistributionPointName and PackageID to be set first. It returns the package
        /// manager's result as is.
        /// </summary>
        private bool DistributeBCUPackage()
        {
            LANRAVANAppManagement packageManagement = new LANRAVANAppManagement(connection);
            if(packageManagement.DistributePackageToSelectedPoint(this.DistributionPointName, this.PackageID))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps each setting through the alias table and drops pairs that have no match. It returns
        /// null when BIOSSettings is null. Two settings that resolve to the same alias name make
        /// Add throw.
        /// </summary>
        private Dictionary<string, string> getAliasSettingDictionary()
        {
            Dictionary<string, string> settings = new Dictionary<string, string>();

            if (BIOSSettings == null)
            {
                return null;
            }

            foreach (KeyValuePair<string, string> pair in BIOSSettings)
            {
                KeyValuePair<string, string> aliasSetting = getSettingPairFromAlias(pair.Key, pair.Value);

                if (!string.IsNullOrEmpty(aliasSetting.Key) && !string.IsNullOrEmpty(aliasSetting.Value))
                {
                    settings.Add(aliasSetting.Key, aliasSetting.Value);
                }
            }
            return settings;
        }

        /// <summary>
        /// The alias list is loaded from its embedded file on every call. The first alias whose
        /// Template matches the setting name exactly (case-sensitive) and whose values include the
        /// given value is returned. If none matches, a default pair with null key and value comes
        /// back, which callers filter out.
        /// </summary>
        private KeyValuePair<string, string> getSettingPairFromAlias(string settingName, string settingValue)
        {
            KeyValuePair<string, string> setting = new KeyValuePair<string, string>();
            string aliasValue = null;
            com.hp.dfm.biosalias.CollectionOf<com.hp.dfm.biosalias.AliasSetting> aliasSettingsList = null;
            com.hp.dfm.biosalias.Builder builder = new com.hp.dfm.biosalias.Builder(string.Empty);
            if(aliasSettingsList == null)
            {
                aliasSettingsList = builder.FromEmbeddedAliasFile(true);
            }
            foreach (com.hp.dfm.biosalias.AliasSetting aliasSettingObject in aliasSettingsList)
            {
                if (string.Equals(aliasSettingObject.Template, settingName))
                {
                    aliasValue = getAliasValue(aliasSettingObject, settingValue);
                    if(aliasValue != null)
                    {
                        setting = new KeyValuePair<string, string>(aliasSettingObject.Name, aliasValue);
                        return setting;
                    }
                }
            }

            return setting;
        }
        /// <summary>
        /// Only the first Settings entry is searched, and only each value's first Values element is
        /// compared. On an exact, case-sensitive match it returns that value's Name, and otherwise
        /// null.
        /// </summary>
        private string getAliasValue(com.hp.dfm.biosalias.AliasSetting setting, string settingValue)
        {
            foreach (com.hp.dfm.biosalias.SettingValue s in setting.Settings[0].Values)
            {
                if (string.Equals(s.Values[0], settingValue))
                {
                    return s.Name;
                }
            }

            return null;
        }

        /// <summary>
        /// Parses and re-serializes the XML indented as UTF-16, then turns every double quote into
        /// a single quote. If parsing fails, the input comes back unchanged, double quotes
        /// included.
        /// </summary>
        private string FormatXMLString(string xmlString)
        {
            MemoryStream mStream = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(mStream, System.Text.Encoding.Unicode);
            XmlDocument document = new XmlDocument();
            // A null resolver keeps LoadXml from fetching external DTDs or entities.
            document.XmlResolver = null;
            try
            {
                document.LoadXml(xmlString);
                writer.Formatting = Formatting.Indented;
                document.WriteContentTo(writer);
                writer.Flush();
                mStream.Flush();
                // The writer leaves the stream at its end, so the stream is rewound before the
                // reader can see the written XML.
                mStream.Position = 0;
                StreamReader sReader = new StreamReader(mStream);
                String formattedXML = sReader.ReadToEnd();
                return formattedXML.Replace("\"", "'");
            }

            catch (Exception)
            {
                return xmlString;
            }
        }

        /// <summary>
        /// Files are copied with overwrite and the source folder is deleted afterwards. Files
        /// already in the target that are not in the source stay. If the source is missing, only
        /// the target folder is created.
        /// </summary>
        private void MoveTempFiles(string sourcePath, string targetPath)
        {
            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }

            if (Directory.Exists(sourcePath))
            {
                string[] files = Directory.GetFiles(sourcePath);
                foreach (string s in files)
                {
                    string fileName = Path.GetFileName(s);
                    string destFile = Path.Combine(targetPath, fileName);
                    File.Copy(s, destFile, true);
                }

                Directory.Delete(sourcePath, true);
            }
        }
        #endregion
    }
}
