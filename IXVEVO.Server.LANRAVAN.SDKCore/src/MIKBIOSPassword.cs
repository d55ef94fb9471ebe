/*
 * Turns a plain BIOS password into the encoded file produced by the BIOS Configuration Utility's
 * HPQPswd.exe, then returns it as Base64 or stores it through MIKSCCM. CreateBiosPassword first
 * locates the utility by checking the registry, then WMI, and records the folder in
 * m_BCUInstallLocation. It then runs the utility into a temp file, polling a flag set by the
 * process Exited event. Finally it reads that file back and deletes it. The Create-and-store
 * overloads and the Retrieve overloads pass the Base64 text to site control file or SMS collection
 * storage on the MIKSCCM object.
 */
using IXVEVO.Server.LANRAVAN.Common;
using IXVEVO.Server.LANRAVAN.Logger;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.Threading;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    public class MIKBIOSPassword
    {
        /// <summary>
        /// Static, so every instance shares it; each constructor assigns it again from
        /// LogService.GetInstance.
        /// </summary>
        private static ILogger log;

        // MIKSCCM object is not mandatory.. It is used only for BIOS password account
        private MIKSCCM m_MIKSCCM;
        /// <summary>
        /// Folder that holds HPQPswd.exe, where an empty string means not found;
        /// GetBCUBinaryLocation sets it and InvokeHPPasswordUtility reads it.
        /// </summary>
        private string m_BCUInstallLocation = "";
        private string m_HPPasswordUtility = "HPQPswd.exe";
        /// <summary>
        /// Set by PasswordUtilityExited on the process Exited event and polled by
        /// InvokeHPPasswordUtility; it is reset before each launch.
        /// </summary>
        private bool m_PasswordUtilityExited = false;

        public MIKBIOSPassword(MIKSCCM lanravanSCCM)
        {
            log = LogService.GetInstance();
            m_MIKSCCM = lanravanSCCM;
            m_BCUInstallLocation = Environment.ExpandEnvironmentVariables(m_BCUInstallLocation);
        }

        /// <summary>
        /// Leaves m_MIKSCCM null, so only CreateBiosPassword works; the Store and Retrieve methods
        /// dereference m_MIKSCCM and would throw.
        /// </summary>
        public MIKBIOSPassword()
        {
            log = LogService.GetInstance();
        }

        /// <summary>
        /// Looks up BcuBinaryPath under the native key, then under Wow6432Node, and accepts it only
        /// if HPQPswd.exe exists there. Otherwise it takes InstallLocation from the first matching
        /// Win32_Product entry. If no source yields a value and the registry value was absent, the
        /// field keeps whatever an earlier call set.
        /// </summary>
        private void GetBCUBinaryLocation()
        {
            // check whether the binary location is existed in the registry path IXVEVO\\LANRAVAN\\Paths
            string savedBCUInstallLocation = WinRegistry.Read(Microsoft.Win32.RegistryHive.LocalMachine,
                                                        "SOFTWARE\\IXVEVO\\LANRAVAN\\Paths",
                                                        "BcuBinaryPath");

            if(savedBCUInstallLocation == null)
            {
                savedBCUInstallLocation = WinRegistry.Read(Microsoft.Win32.RegistryHive.LocalMachine,
                                                         "SOFTWARE\\Wow6432Node\\IXVEVO\\LANRAVAN\\Paths",
                                                         "BcuBinaryPath");
                if(savedBCUInstallLocation == null)
                {
                    log.Error("Failed to read the registry value for BCU binary path from \"IXVEVO\\LANRAVAN\\Paths\"");
                }
            }


            if (savedBCUInstallLocation != null)
            {
                savedBCUInstallLocation = Environment.ExpandEnvironmentVariables(savedBCUInstallLocation);
                string passwordUtility = Path.Combine(savedBCUInstallLocation, m_HPPasswordUtility);
                if (!File.Exists(passwordUtility))
                {
                    log.Error(String.Format("\"{0}\" doesn't exist at path \"{1}\". Retrieving from Win32_Product WMI Provider", m_HPPasswordUtility, passwordUtility));
                    m_BCUInstallLocation = ""; // reset
                }
                else
                {
                    m_BCUInstallLocation = savedBCUInstallLocation; // verified
                    return;
                }
            }

            // retrieve location from Win32_Product WMI provider, if the location is not found in the registry / it doesn't contain HPQPswd.exe utility
            ManagementScope managementScope = new ManagementScope(@"\\localhost\ROOT\CIMV2");
            string wqlQuery = "SELECT * FROM Win32_Product WHERE Name='IXVEVO BIOS Configuration Utility'";
            ObjectQuery objectQuery = new ObjectQuery(wqlQuery);
            ManagementObjectSearcher ms = new ManagementObjectSearcher(managementScope, objectQuery);
            // Only the first product returned is used; with no match the loop body never runs and
            // the field is left unchanged.
            foreach (ManagementObject mo in ms.Get())
            {
                m_BCUInstallLocation = Convert.ToString(mo["InstallLocation"]);
                break;
            }
        }

        public LANRAVANResult CreateBiosPassword(string password, ref string base64Password)
        {
            // GetTempFileName creates an empty file, so if the utility writes nothing, the read
            // below gets zero bytes and the method reports FAILED.
            string passwordBinFile = Path.GetTempFileName();
            
            // get the BCU location
            GetBCUBinaryLocation(); 

            // invoke HPQPswd.exe
            if (!password.Equals(""))
            {
                LANRAVANResult result = InvokeHPPasswordUtility(password, passwordBinFile);
                if (result != LANRAVANResult.SUCCESS) // Failed to invoke the Utility
                {
                    if (File.Exists(passwordBinFile))
                    {
                        File.Delete(passwordBinFile);
                    }
                    return result;
                }
                else
                {
                    // read Password.bin file
                    byte[] passwordBytes = ReadPasswordBinFile(passwordBinFile);
                    if (passwordBytes.Length == 0)
                    {
                        File.Delete(passwordBinFile);
                        log.Error("Password utility did not produce a password file");
                        return LANRAVANResult.FAILED;
                    }
                    // encode password to base64 encoding
                    base64Password = Convert.ToBase64String(passwordBytes);

                    if (File.Exists(passwordBinFile))
                    {
                        File.Delete(passwordBinFile); // delete the password.bin file
                    }
                }
            }
            // Covers the empty-password path, so the temp file is removed on every return.
            if (File.Exists(passwordBinFile))
            {
                File.Delete(passwordBinFile);
            }
            return LANRAVANResult.SUCCESS;
        }


        private LANRAVANResult StoreBiosPassword(string base64Password)
        {
            return m_MIKSCCM.StorePropertyInSiteControlFile("GlobalBiosPassword", base64Password);
        }

        private LANRAVANResult StoreBiosPassword(string base64Password, string collectionName)
        {
            return m_MIKSCCM.StorePasswordInSMSCollection(base64Password, collectionName);
        }

        public LANRAVANResult CreateAndStoreBiosPassword(string password, bool applyPasswordToAllCollections = false)
        {
            string base64Password = "";

            LANRAVANResult result = CreateBiosPassword(password, ref base64Password);
            if (result != LANRAVANResult.SUCCESS)
            {
                log.Error("Failed to create BIOS password");
                return result;
            }

            // The global value is written first; with applyPasswordToAllCollections it is then
            // copied to each non-built-in collection. The loop stops at the first failure, and
            // collections already written keep the password.
            result = StoreBiosPassword(base64Password);
            if (result != LANRAVANResult.SUCCESS)
            {
                return result;
            }

            if (applyPasswordToAllCollections)
            {
                Microsoft.ConfigurationManagement.ManagementProvider.IResultObject collections = null;
                try
                {
                    string sCIListSQL = string.Format("select * from SMS_Collection where IsBuiltIn = 0");
                    collections = m_MIKSCCM.RunQuery(sCIListSQL);
                }
                catch (Exception)
                {
                    return LANRAVANResult.FAILED;
                }
                // If RunQuery fails, the method returns FAILED, and the global password stored
                // above stays in place.
                foreach (Microsoft.ConfigurationManagement.ManagementProvider.IResultObject collection in collections)
                {
                    string collectionName = collection["Name"].StringValue;
                    result = StoreBiosPassword(base64Password, collectionName);
                    if (result != LANRAVANResult.SUCCESS)
                    {
                        log.Error("Failed to create & store BIOS password");
                        return result;
                    }
                }
            }
            return LANRAVANResult.SUCCESS;
        }

        public LANRAVANResult CreateAndStoreBiosPassword(string password, string collectionName)
        {
            string base64Password = "";

            LANRAVANResult result = CreateBiosPassword(password, ref base64Password);
            if (result != LANRAVANResult.SUCCESS)
            {
                log.Error("Failed to create BIOS password");
                return result;
            }

            result = StoreBiosPassword(base64Password, collectionName);
            if (result != LANRAVANResult.SUCCESS)
            {
                return result;
            }
            return LANRAVANResult.SUCCESS;
        }

        public LANRAVANResult RetrieveBiosPassword(ref string base64Password)
        {
            return m_MIKSCCM.RetrievePropertyInSiteControlFile("GlobalBiosPassword", ref base64Password);
        }

        public LANRAVANResult RetrieveBiosPassword(ref string base64Password, string collectionName)
        {
            return m_MIKSCCM.RetrievePasswordFromSMSCollection(ref base64Password, collectionName);
        }

        /// <summary>
        /// Returns BCU_NOT_INSTALLED when no folder was found and
        /// UNABLE_TO_RETRIEVE_PASSWORD_UTILITY when the exe is missing. SUCCESS here means only
        /// that the process exited within the wait, since the exit code is not read. The caller
        /// judges the output by the file length.
        /// </summary>
        private LANRAVANResult InvokeHPPasswordUtility(string password, string passwordBinFile)
        {
            if (m_BCUInstallLocation.Equals(""))
            {
                log.Error("IXVEVO BIOS Configuration Utility is not found.");
                return LANRAVANResult.BCU_NOT_INSTALLED;
            }

            string passwordUtility = System.IO.Path.Combine(m_BCUInstallLocation, m_HPPasswordUtility);
            if (!System.IO.File.Exists((passwordUtility)))
            {
                log.Error(String.Format("\"{0}\" doesn't exist at path \"{1}\"", m_HPPasswordUtility, passwordUtility));
                return LANRAVANResult.UNABLE_TO_RETRIEVE_PASSWORD_UTILITY;
            }

            // escape quotes and trailing backslashes so the password stays inside its quoted argument
            string escapedPassword = Regex.Replace(password, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled so they don't escape the closing quote the format
            // string adds; ab\ becomes ab\\.
            escapedPassword = Regex.Replace(escapedPassword, @"(\\+)$", @"$1$1");

            // construct parameters for HPQPswd.exe
            string utilityParameter = String.Format("/s /p\"{0}\" /f\"{1}\"", escapedPassword, passwordBinFile);
            Process myProcess = null;
            try
            {
                // invoke HPQPswd application with parameters
                m_PasswordUtilityExited = false;
                myProcess = new Process();
                myProcess.StartInfo.CreateNoWindow = true;
                myProcess.StartInfo.FileName = passwordUtility;
                myProcess.StartInfo.Arguments = utilityParameter;
                myProcess.EnableRaisingEvents = true;
                // The handler must be attached, with EnableRaisingEvents set, before Start so the
                // flag polled below can be raised.
                myProcess.Exited += new EventHandler(PasswordUtilityExited);
                myProcess.Start();
            }
            catch (Exception e)
            {
                if (myProcess != null)
                {
                    myProcess.Dispose();
                }
                log.Error(String.Format("Unable to invoke the application \"{0}\"", passwordUtility), e);
                return LANRAVANResult.UNABLE_TO_INVOKE_PASSWORD_UTILITY;
            }

            // wait for Password utility process to exit with maximum 5 seconds as timeout
            int count = 0;
            // count goes up by 100 before each 100 ms sleep, so the loop gives up when count
            // reaches 5100, after 50 sleeps or about 5 seconds. An exit seen in time leaves count
            // at 5000 or less.
            while (!m_PasswordUtilityExited)
            {
                count += 100;
                if (count > 5000)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }

            if (count > 5000)
            {
                log.Error("Timeout occurred while creating password");
                try
                {
                    // Kill can throw if the process ended between the last poll and now; that case
                    // is ignored and the timeout result is still returned.
                    myProcess.Kill();
                    myProcess.WaitForExit();
                }
                catch (Exception)
                {
                    // process may have exited already
                }
                myProcess.Dispose();
                return LANRAVANResult.TIMEOUT_OCCURRED_WHILE_CREATING_PASSWORD;
            }

            myProcess.Dispose();
            return LANRAVANResult.SUCCESS;

        }

        private void PasswordUtilityExited(System.Object sender, System.EventArgs e)
        {
            m_PasswordUtilityExited = true;
        }

        /// <summary>
        /// Reads the whole file into a buffer of its initial length, copying each ReadBytes chunk
        /// to the running offset. A zero-length file yields an empty array, which
        /// CreateBiosPassword treats as failure.
        /// </summary>
        private byte[] ReadPasswordBinFile(string passwordBinFile)
        {
            using (BinaryReader reader = new BinaryReader(File.Open(passwordBinFile, FileMode.Open, FileAccess.Read)))
            {
                // read password byte by byte
                int pos = 0;
                int length = (int)reader.BaseStream.Length;
                byte[] passwordBytes = new byte[length];
                while (pos < length)
                {
                    byte[] bytes = reader.ReadBytes(length - pos);
                    Buffer.BlockCopy(bytes, 0, passwordBytes, pos, bytes.Length);
                    pos += bytes.Length;
                }

                return passwordBytes;
            }
        }
    }
}
