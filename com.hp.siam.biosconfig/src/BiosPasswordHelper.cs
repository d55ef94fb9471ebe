/*
 * Turns a plain-text BIOS password into a Base64 string of the encoded file that an external
 * password utility writes. Each call first finds the utility's folder, either from a registry path
 * value (native view, then the 32-bit view) or from the WMI installed-product record. The call
 * then runs the utility hidden, passing the password and a fresh temp file, and polls a static
 * exit flag, set by the process's Exited event, for about five seconds. Finally it reads the whole
 * file into Base64 and deletes it. The static fields are shared by every call.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;
using System.Management;
using System.IO;

namespace com.hp.siam.biosconfig
{
    public class BiosPasswordHelper
    {
        /// <summary>
        /// Holds the folder of the utility. GetBCUBinaryLocation writes it and
        /// InvokeHPPasswordUtility reads it; an empty value makes the invoke return false.
        /// </summary>
        static string m_BCUInstallLocation = "";
        static string m_HPPasswordUtility = "HPQPswd.exe";
        /// <summary>
        /// Reset before each start and set by the Exited handler; the polling loop in
        /// InvokeHPPasswordUtility reads it.
        /// </summary>
        static bool m_PasswordUtilityExited = false;

        static BiosPasswordHelper()
        {
            m_BCUInstallLocation = Environment.ExpandEnvironmentVariables(m_BCUInstallLocation);
        }

        /// <summary>
        /// Looks in the registry first and, only if no usable folder is found there, falls back to
        /// the slower WMI installed-product query.
        /// </summary>
        private static void GetBCUBinaryLocation()
        {
            dynamic temporary = WinRegistry.Read(RegistryHive.LocalMachine, "SOFTWARE\\HP\\LANRAVAN\\Paths", "BcuBinaryPath");
            string binaryLocation = temporary;

            // A missing value in the native registry view is retried under the Wow6432Node key,
            // where 32-bit installs write on 64-bit Windows.
            if (binaryLocation == null)
            {
               dynamic temporary1 = WinRegistry.Read(RegistryHive.LocalMachine, @"SOFTWARE\Wow6432Node\HP\LANRAVAN\Paths", "BcuBinaryPath");
               binaryLocation = temporary1;
            }

            if (binaryLocation != null)
            {
                binaryLocation = Environment.ExpandEnvironmentVariables(binaryLocation);
                string passwordBinFile = Path.Combine(binaryLocation, m_HPPasswordUtility);
                // A registry folder without the utility in it clears the cached location and falls
                // through to the WMI query instead of being used.
                if (!File.Exists(passwordBinFile))
                {
                    m_BCUInstallLocation = "";
                }
                else
                {
                    m_BCUInstallLocation = binaryLocation;
                    return;
                }
            }

            // Only the first matching product is used, and its InstallLocation is converted to a
            // string as is, without checking that the utility exists there.
            var Scope = new ManagementScope(@"\\localhost\ROOT\CIMV2");
            var Query = new ObjectQuery("SELECT * FROM Win32_Product WHERE Name='HP BIOS Configuration Utility'");

            ManagementObjectSearcher Searcher = new ManagementObjectSearcher(Scope, Query);
            foreach (ManagementObject mo in Searcher.Get())
            {
                m_BCUInstallLocation = System.Convert.ToString(mo["InstallLocation"]);
               return;
            }
        }

        /// <summary>
        /// Returns false if the utility cannot run or writes nothing. On success it sets
        /// base64Password and returns true. An empty password skips the utility, leaves
        /// base64Password unchanged and still returns true.
        /// </summary>
        public static bool CreateBase64String(string password, ref string base64Password)
        {
            // GetTempFileName creates an empty file and returns its path; the utility writes its
            // output there, and the file is deleted on every return path.
            string passwordBinFile = Path.GetTempFileName();

            GetBCUBinaryLocation();

            if (!password.Equals(""))
            {
                bool ret = InvokeHPPasswordUtility(password, passwordBinFile);
                if (!ret)
                {
                    File.Delete(passwordBinFile);
                    return ret;
                }
                Byte[] bytes;
                bytes = ReadPasswordBinFile(passwordBinFile);
                // An empty output file counts as failure, so an empty string is never returned as
                // the encoded password.
                if (bytes.Length == 0)
                {
                    File.Delete(passwordBinFile);
                    return false;
                }
                base64Password = System.Convert.ToBase64String(bytes);
                if (File.Exists(passwordBinFile))
                {
                    File.Delete(passwordBinFile);
                }
            }
            File.Delete(passwordBinFile);
            return true;
        }

        /// <summary>
        /// Returns false when the folder or the utility is missing, when the process cannot start,
        /// or when it does not exit within the timeout. The exit code is not examined.
        /// </summary>
        private static bool InvokeHPPasswordUtility(string password, string passwordBinFile)
        {
            if (m_BCUInstallLocation.Equals(""))
            {
                return false;
            }
            string binaryLocation = Path.Combine(m_BCUInstallLocation, m_HPPasswordUtility);

            if (!File.Exists(binaryLocation))
            {
                return false;
            }

            // Both values are wrapped in double quotes, so each is escaped first. Otherwise a
            // quote or a trailing backslash in the password would end the argument early.
            string processArguments = string.Format("/s /p\"{0}\" /f\"{1}\"", EscapeQuotedArgument(password), EscapeQuotedArgument(passwordBinFile));

            int exitcounter = 0;
            Process passwordUtilityProcess = null;
            try
            {
                // The flag is cleared before Start, so a value left over from an earlier run
                // cannot end this wait at once.
                m_PasswordUtilityExited = false;
                // EnableRaisingEvents must be true for the Exited event to fire, and that event is
                // the only thing that sets the flag.
                passwordUtilityProcess = new Process
                     {
                         StartInfo = { CreateNoWindow = true, FileName = binaryLocation, Arguments = processArguments },
                         EnableRaisingEvents = true
                     };
                passwordUtilityProcess.Exited += PasswordUtilityExited;
                passwordUtilityProcess.Start();
            }
            catch (Exception e)
            {
                passwordUtilityProcess?.Dispose();
                State.logger.verbose(String.Format("Unable to invoke the application \"{0}\"", binaryLocation), new object[] { e });
                return false;
            }
            // The counter goes up by 100 before each 100 ms sleep. After 50 sleeps it reaches
            // 5000, and on the next pass it becomes 5100 and the loop breaks, so the wait is about
            // five seconds.
            while (!m_PasswordUtilityExited)
            {
                exitcounter += 100;
               
                if (exitcounter > 5000)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }
            // On timeout the process is killed and waited for. A failed Kill is ignored, because
            // the process may have exited in the meantime, and the call returns false either way.
            if (exitcounter > 5000)
            {
                try
                {
                    passwordUtilityProcess.Kill();
                    passwordUtilityProcess.WaitForExit();
                }
                catch (Exception)
                {
                    // the process may have exited already
                }
                passwordUtilityProcess.Dispose();
                return false;
            }

            passwordUtilityProcess.Dispose();
            return true;
        }

        static void PasswordUtilityExited(object sender, EventArgs e)
        {
            m_PasswordUtilityExited = true;
        }

        /// <summary>
        /// Escapes a value for use inside double quotes under the Windows command-line parsing
        /// rules. Backslashes are counted rather than copied, so their number can be adjusted once
        /// the next character is known.
        /// </summary>
        private static string EscapeQuotedArgument(string value)
        {
            var sb = new System.Text.StringBuilder();
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    // Backslashes before a quote are doubled and one more is added, so the quote
                    // stays literal. For example, a\"b becomes a\\\"b.
                    sb.Append('\\', backslashes * 2 + 1);
                    sb.Append('"');
                }
                else
                {
                    // Backslashes not followed by a quote are copied unchanged, so C:\dir\x keeps
                    // its single backslashes.
                    sb.Append('\\', backslashes);
                    sb.Append(c);
                }
                backslashes = 0;
            }
            // Trailing backslashes are doubled, so the closing quote added by the caller still
            // ends the argument. For example, C:\dir\ becomes C:\dir\\.
            sb.Append('\\', backslashes * 2);
            return sb.ToString();
        }

        /// <summary>
        /// Reads the whole file into an array sized from its length, so an empty file gives an
        /// empty array, which the caller treats as failure.
        /// </summary>
        private static Byte[] ReadPasswordBinFile(string passwordBinFile)
        {
            using (BinaryReader reader = new BinaryReader(File.Open(passwordBinFile, FileMode.Open, FileAccess.Read)))
            {
                int count = 0;
                int size = (int)reader.BaseStream.Length;
                byte[] bytes = new byte[size];

                // ReadBytes may return fewer bytes than asked for, so the loop copies each chunk
                // at the running offset until the full length is filled.
                while (count < size)
                {
                    byte[] BIOSData = reader.ReadBytes(size - count);

                    //Copy array
                    System.Buffer.BlockCopy(BIOSData, 0, bytes, count, BIOSData.Length);

                    //Increment the count variable
                    count += BIOSData.Length;
                }
                return bytes;
            }

        }
    }  
}
