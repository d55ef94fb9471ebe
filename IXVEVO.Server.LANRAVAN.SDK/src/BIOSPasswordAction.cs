/*
 * Turns a BIOS setup-password request into a configuration task sequence step that runs a
 * generated PowerShell script from a package. The constructor takes the shared LANRAVANCore
 * instance, its connection and the site share path, so it must run before CreateBIOSPasswordStep.
 * That method has the core fill in password values and builds a put XML through LANRAVANSiamXml.
 * It fills an embedded script template, writes the script to a temporary folder, and then reuses a
 * matching package or creates one on the share. It ends by wrapping that package in a
 * RunCommandLineAction.
 */
using IXVEVO.Server.LANRAVAN.Logger;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System;
using System.IO;
using System.Reflection;
using System.Xml;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    /// <summary>
    /// Holds the password inputs and returns the created step from CreateBIOSPasswordStep;
    /// PackageID is set as a side effect of that call.
    /// </summary>
    public class BIOSPasswordAction : TaskSequenceAction
    {
        #region Properties

        ILogger log = LogService.GetInstance();
        public string CurrentPassword { get; set; }
        public string NewPassword { get; set; }
        public string Mode { get; set; }
        public string DistributionPoint { get; set; }
        public string PackageID { get; set; }

        #endregion
        #region Private members

        private ConnectionManagerBase connection = null;
        private LANRAVANCore lanravanCore = null;
        /// <summary>
        /// Filled by reference through LANRAVANCore.CreateBiosPassword and left null when the
        /// matching password property is null.
        /// </summary>
        private string base64CurrentPassword = null;
        private string base64NewPassword = null;
        /// <summary>
        /// Replaced in the constructor with \\&lt;site server&gt;\SMS_&lt;site
        /// code&gt;\IXVEVO\Recipe\Scripts, for example \\SRV01\SMS_ABC\IXVEVO\Recipe\Scripts.
        /// </summary>
        private string recipeDownloadPath = @"\SMS_SITE";
        private string providerNameSpace = @"root\IXVEVO\InstrumentedServices\v1";
        private string providerClassName = "HP_BIOSConfig";
        private string providerMethodName = "put";
        private string propertyName = "_SetupPassword";
        /// <summary>
        /// Manifest resource name formed from the namespace of LANRAVANTaskSequence plus the
        /// template's relative resource path.
        /// </summary>
        private string sTemplatePath = string.Format("{0}.Scripts.Templates.TaskSequence-WMICall.ps1", typeof(LANRAVANTaskSequence).Namespace);

        #endregion

        #region Constructor

        /// <summary>
        /// The base step always gets the fixed name and description, which are reused later for the
        /// command-line step.
        /// </summary>
        public BIOSPasswordAction(string currentPassword, string newPassword, string mode, IResultObject conditions, bool stepEnabled = true) : base("IXVEVO BIOS Password Step", "IXVEVO BIOS Password Step Description")
        {
            lanravanCore = LANRAVANCore.GetInstance(null);
            connection = lanravanCore.lanravanSCCM.GetConnectionObject();
            CurrentPassword = currentPassword;
            NewPassword = newPassword;
            Mode = mode;
            Conditions = conditions;
            Enabled = stepEnabled;
            recipeDownloadPath = @"\\" + lanravanCore.lanravanSCCM.GetSiteServerName() + @"\SMS_" + lanravanCore.lanravanSCCM.GetSiteServerCode() + @"\IXVEVO\Recipe\Scripts";
        }

        #endregion

        /// <summary>
        /// Returns the created step object, or null if an exception in the package or step stage is
        /// caught. Failures before the try block propagate to the caller: a null Mode, a missing
        /// resource, or a template with unescaped braces.
        /// </summary>
        public IResultObject CreateBIOSPasswordStep()
        {
            if (CurrentPassword != null)
            {
                lanravanCore.CreateBiosPassword(CurrentPassword, ref base64CurrentPassword);
            }

            if (NewPassword != null)
            {
                lanravanCore.CreateBiosPassword(NewPassword, ref base64NewPassword);
            }

            LANRAVANSiamXml siam = new LANRAVANSiamXml();
            // Modify and Remove send both the new and the current values, while Set sends only the
            // new one. Any other Mode skips both calls, so the XML comes from an unpopulated
            // builder.
            if(Mode.Equals("Modify") || Mode.Equals("Remove"))
            {
                siam.CreateSiamPutXmlWithPassword(propertyName, base64NewPassword, base64CurrentPassword);
            }
            else if(Mode.Equals("Set"))
            {
                siam.CreateSiamPutXml("_SetupPassword", base64NewPassword);
            }
            string xml = FormatXMLString(siam.GetXMLString());

            string sStepScript = null;
            string sTemplate = null;

            using (Stream dataStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(sTemplatePath))
            using (StreamReader reader = new StreamReader(dataStream))
            {
                sTemplate = reader.ReadToEnd();
            }

            if (sTemplate == null)
                return null;

            // Fills template placeholders {0} to {5} in this order. Any literal brace in the
            // template must be doubled, or string.Format throws FormatException.
            string[] args = new string[] { propertyName, base64NewPassword, xml, providerNameSpace, providerClassName, providerMethodName };

            String siteSererName = lanravanCore.lanravanSCCM.GetSiteServerName();

            sStepScript = string.Format(sTemplate, args);

            try
            {
                LANRAVANAppManagement packageManagement = new LANRAVANAppManagement(connection);

                // ToFileTime adds the current time in 100-nanosecond ticks, so each call produces
                // a different package name and folder.
                string name = "BIOS Password_" + DateTime.Now.ToFileTime();
                string tempFolderName = "BIOS Password";
                string folderName = recipeDownloadPath + "\\" + name;

                string fileName = tempFolderName + ".ps1";
                string tempFilepath = IXVEVO.Server.LANRAVAN.Common.Utils.GetTemporaryDirectory(name);
                string localFilepath = tempFilepath + "\\" + fileName;

                // Either branch leaves localFilepath holding exactly the script, because
                // StreamWriter(path) overwrites any existing content.
                if (!string.IsNullOrEmpty(sStepScript))
                {
                    FileStream fs = null;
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

                // The name and this hash are the lookup key for an existing package.
                string hashValue = IXVEVO.Server.LANRAVAN.Common.Utils.GetMD5Hash(tempFilepath);
                IResultObject matchingBIOSPasswordPackage = packageManagement.CheckPackageExists(name, hashValue);
                if (matchingBIOSPasswordPackage == null)
                {
                    // The script has to be on the site share before CreatePackage points the
                    // package source at folderName.
                    MoveTempFiles(tempFilepath, folderName);

                    matchingBIOSPasswordPackage = packageManagement.CreatePackage(name, tempFolderName, folderName);
                    matchingBIOSPasswordPackage.Get();
                    this.PackageID = matchingBIOSPasswordPackage["PackageID"].StringValue;
                    matchingBIOSPasswordPackage.Dispose();
                }
                else
                {
                    // Delete the temporary directory as no package(s) are to be created.
                    Directory.Delete(tempFilepath, true);

                    // since the matchingPackage exists we get the package details and the PackageID is filled in here
                    matchingBIOSPasswordPackage.Get();
                    tempFolderName = matchingBIOSPasswordPackage["PkgSourcePath"].StringValue;
                    this.PackageID = matchingBIOSPasswordPackage["PackageID"].StringValue;
                    matchingBIOSPasswordPackage.Dispose();
                }

                // Only the script file name is given, so it resolves against the package content
                // that the step references through PackageID.
                String cmdLineExe = @"Powershell.exe -ExecutionPolicy Bypass -file """ + fileName + @"""";

                RunCommandLineAction cmdLineAction = new RunCommandLineAction(connection, this.Name, this.Description, cmdLineExe);
                cmdLineAction.Enabled = Enabled;
                cmdLineAction.PackageID = this.PackageID;

                if (this.Conditions != null)
                {
                    cmdLineAction.Conditions = this.Conditions;
                }
                cmdLineAction.GetCommandLineStep();

                // A null return is logged as a failure and handed back unchanged.
                IResultObject cmdLineActionObject = cmdLineAction.SetCommandLineStep();
                if (cmdLineActionObject == null)
                {
                    log.Error("BIOS Password Step could not be created.");
                }
                else
                {
                    log.Info("BIOS Password Step Created Successfully!");
                }

                return cmdLineActionObject;

            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Reparses the XML and writes it back indented, then turns every double quote into a
        /// single quote, for example id="1" becomes id='1'. If the text does not parse, it is
        /// returned unchanged.
        /// </summary>
        private string FormatXMLString(string xmlString)
        {
            MemoryStream mStream = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(mStream, System.Text.Encoding.Unicode);
            XmlDocument document = new XmlDocument();
            // A null resolver stops the document from fetching external DTDs or entities while
            // loading.
            document.XmlResolver = null;
            try
            {
                document.LoadXml(xmlString);
                writer.Formatting = Formatting.Indented;
                document.WriteContentTo(writer);
                writer.Flush();
                mStream.Flush();
                // The stream has to be rewound before reading, or ReadToEnd would start at the end
                // and return an empty string.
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
        /// Copies only the top-level files into targetPath, creating it if needed and overwriting
        /// same-named files. It then deletes the whole source tree, including any subfolders, which
        /// are not copied.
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

    }
}
