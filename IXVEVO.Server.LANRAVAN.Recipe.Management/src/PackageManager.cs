using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXVEVO.Server.LANRAVAN.Logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.IO.Compression;
using System.Security.Cryptography.X509Certificates;
using System.IO.Packaging;

namespace IXVEVO.Server.LANRAVAN.Recipe.Management
{
    /// <summary>
    /// Package Manager provides function for the following:
    /// File Download: Downloads a package to local path in temp folder.
    /// Verify checksum: Verifies checksum of downloaded package with given input checksum.
    /// Verify Certificate: Verifies the certificate of downloaded package.
    /// Extract File : Extracts the zip from Temp to package path.
    /// Read File : Returns the json read from the given file path.
    /// Delete Package : Deletes a package.
    /// </summary>
    public class PackageManager
    {
        private string path;
        public static WebClient client;
        private static ILogger log = null;


        private static IDictionary<string, WebClient> downloadClients = new Dictionary<string, WebClient>();
        private static readonly object downloadClientsLock = new object();

        //new delegate defined for progress callback
        public delegate void ProgressChange(string ID, string progress);

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="path">path</param>
        public PackageManager(string path)
        {
            try
            {
                this.path = path;
                log = LogService.GetInstance();
                System.IO.Directory.CreateDirectory(this.path);
            }
            catch (UnauthorizedAccessException ex)
            {
                log.Error(ex.ToString());
                throw new UnauthorizedAccessException("Permission Denied");
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// cancel download 
        /// </summary>
        /// <param name="id">id of package</param>
        /// <returns>return 1 if cancel is successful else return 0</returns>
        private int CancelDownload(string id)
        {
            int ret = 0;
            try
            {
                WebClient client;
                lock (downloadClientsLock)
                {
                    client = downloadClients[id];
                }
                client.CancelAsync();
                client.Dispose();
                Delete(id);
                ret = 1;
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }
            return ret;
        }

        /// <summary>
        /// cancel all download 
        /// </summary>
        /// <returns>return 1</returns>
        public static int CancelAllDownload()
        {
            try
            {
                lock (downloadClientsLock)
                {
                    foreach (KeyValuePair<string, WebClient> pair in downloadClients.ToList())
                    {
                        WebClient client = downloadClients[pair.Key];
                        client.CancelAsync();
                        client.Dispose();
                        downloadClients.Remove(pair.Key);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }
            return 1;
        }

        /// <summary>
        /// Asynncancel download 
        /// </summary>
        /// <param name="id">id of package</param>
        /// <param name="cancel">boolean true</param>
        public async void CancelDownloadAsync(string id, string cancel)
        {
            var task = Task<int>.Factory.StartNew(() => CancelDownload(id));
            var ret = await task;
        }
       
        /// <summary>
        /// Download the package
        /// </summary>
        /// <param name="id">id of package</param>
        /// <param name="uri">url from hp.json</param>
        /// <param name="checksum">checksum from hp.json</param>
        /// <returns></returns>
        public bool FileDownload(string uri, string id, string checksum, ProgressChange callback, string random = null)
        {
            bool ret = false;
            try
            {
                //1. downloading to temp folder
                //2. check cert and extract to package path
                //3. delete temp folder

                //1. downloading to temp folder
                random = Guid.NewGuid().ToString();
                string tempPath = Path.Combine(Path.GetTempPath(),"IXVEVO",random);
                if(Directory.Exists(tempPath))
                {
                    Directory.Delete(tempPath, true);
                }
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
                string tempFile = Path.Combine(tempPath, id);
                string filepath = Path.Combine(path, id);
                bool downloaded = false;

                using (WebClient client = PackageManager.client = new WebClient())
                {
                    IWebProxy defaultWebProxy = WebRequest.DefaultWebProxy;
                    client.UseDefaultCredentials = true;
                    log.Info("default proxy:" + defaultWebProxy);

                    string http_proxy = Environment.GetEnvironmentVariable("http_proxy");
                    if (http_proxy != null)
                    {
                        WebProxy proxyEnv = new WebProxy(http_proxy);
                        client.Proxy = proxyEnv;
                    }
                    downloaded = FileDownloadAsync(id, new Uri(uri), tempFile, callback).Result;
                    lock (downloadClientsLock)
                    {
                        downloadClients.Remove(id);
                    }
                }
                //2. check Cert and extract to package path
                CertManager certmanager = new CertManager();
                if (downloaded && certmanager.VerifyCert(tempFile) && ExtractFile(tempFile,filepath))
                {
                    ret = true;
                }
                Directory.Delete(tempPath, true);
            }
            catch (UnauthorizedAccessException ex)
            {
                log.Error(ex.ToString());
                ShowMessage("The current security roles are not sufficient to perform the requested operation");
            }
            catch (Exception ex)
            {
                log.Error("Could not download file : " + ex.ToString());
            }
            return ret;
        }

        /// <summary>
        /// private function to download a package
        /// </summary>
        /// <param name="id">id of package</param>
        /// <param name="URI">url</param>
        /// <param name="path">path where package will be downloaded</param>
        /// <param name="callback">callback from the caller to provide status</param>
        /// <returns>true if successful else false</returns>
        private async Task<bool> FileDownloadAsync(string id, Uri URI, string path, ProgressChange callback)
        {
            using (WebClient client = PackageManager.client = new WebClient())
            {
                lock (downloadClientsLock)
                {
                    downloadClients[id] = client;
                }
                IWebProxy defaultWebProxy = WebRequest.DefaultWebProxy;
                log.Info("default proxy:" + defaultWebProxy);
                if (defaultWebProxy != null)
                {
                    client.Proxy = defaultWebProxy;
                }

                string http_proxy = Environment.GetEnvironmentVariable("http_proxy");
                if (http_proxy != null)
                {
                    WebProxy proxyEnv = new WebProxy(http_proxy);
                    client.Proxy = proxyEnv;
                }
                client.DownloadProgressChanged += (s, e) =>
                {
                    callback(id, e.ProgressPercentage.ToString());
                };

                client.DownloadFileCompleted += async (s, e) =>
                {
                    if (e.Cancelled || e.Error != null)
                    {
                        callback(id, "0");
                    }
                    else
                    {
                        await Task.Delay(3000);
                        callback(id, "100");
                    }
                };

                try
                {
                    await client.DownloadFileTaskAsync(URI, path);
                }
                catch (Exception ex)
                {
                    log.Error(ex.ToString());
                    return false;
                }
            }
            return true;
        }          

        /// <summary>
        /// verifies the checksum of downloaded package
        /// </summary>
        /// <param name="tempFile">path to temp file where package is downloaded</param>
        /// <param name="checksum">checksum sent by LANRAVAN</param>
        /// <returns>true</returns>
        private bool VerifyChecksum(string tempFile, string checksum)
        {
            try
            {
                string checksumResult;
                using (System.IO.FileStream stream = new System.IO.FileStream(tempFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    SHA256 sha = SHA256.Create();
                    stream.Position = 0;
                    checksumResult = BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty);
                }
                if (checksum.ToLower() != checksumResult.ToLower())
                {
                    log.Warn("Checksum did not match");
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                log.Error(ex.ToString());
                ShowMessage("The current security roles are not sufficient to perform the requested operation");
            }
            catch (Exception ex)
            {
                log.Error("Could not verify checksum :" + ex.ToString());
            }
            return true;
        }

        /// <summary>
        /// verifies the certificate of the downloaded package
        /// </summary>
        /// <param name="PkgPath">path of the downloaded package</param>
        /// <param name="CertPath">path to certifcate</param>
        /// <returns>true if cert matches original otherwise false</returns>
        private bool VerifyCert(string PkgPath, string CertPath)
        {
            bool ret = false;
            try
            {
                foreach (string file in Directory.GetFiles(CertPath))
                {

                    System.IO.Packaging.Package PackageFile = System.IO.Packaging.Package.Open(PkgPath);
                    PackageDigitalSignatureManager SignatureManager = new PackageDigitalSignatureManager(PackageFile);
                    X509Certificate2 publicRootUserCert = new X509Certificate2(file);
                    foreach (PackageDigitalSignature signature in SignatureManager.Signatures)
                    {
                        if (PackageDigitalSignatureManager.VerifyCertificate(publicRootUserCert) != X509ChainStatusFlags.NoError)
                        {
                            signature.Verify(publicRootUserCert);
                            Console.WriteLine(signature.Signer);
                        }
                    }
                    VerifyResult Result = SignatureManager.VerifySignatures(false);
                    Console.WriteLine("Package verification Result : " + Result.ToString());
                    PackageFile.Close();
                    if (Result == VerifyResult.Success)
                    {
                        ret = true;
                        break;
                    }
                }


            }
            catch (UnauthorizedAccessException ex)
            {
                log.Error(ex.ToString());
                ShowMessage("The current security roles are not sufficient to perform the requested operation");
            }
            catch (Exception ex)
            {
                log.Error("Cert verification failed for Package : " + ex.ToString());
            }
            return ret;
        }

        /// <summary>
        /// extract the package from temp folder to package folder
        /// </summary>
        /// <param name="tempFile">source path</param>
        /// <param name="filePath">destination path</param>
        /// <returns>returns true if extracted successfully else false</returns>
        private bool ExtractFile(string tempFile, string filePath)
        {
            bool ret = false;
            try
            {
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
                else
                {
                    //delete the files if already present
                    System.IO.DirectoryInfo di = new DirectoryInfo(filePath);

                    foreach (FileInfo file in di.GetFiles())
                    {
                        file.Delete();
                    }
                    foreach (DirectoryInfo subDirectory in di.GetDirectories())
                    {
                        subDirectory.Delete(true);
                    }
                }
                ZipFile.ExtractToDirectory(tempFile, filePath);
                ret = true;
            }
            catch (UnauthorizedAccessException ex)
            {
                log.Error(ex.ToString());
                ShowMessage("The current security roles are not sufficient to perform the requested operation");
            }
            catch (Exception ex)
            {
                log.Error("Could not extract file : " + ex.ToString());
                if (Directory.Exists(filePath))
                {
                    System.IO.DirectoryInfo di = new DirectoryInfo(filePath);
                    di.Delete(true);
                }
            }
            return ret;
        }

        /// <summary>
        /// delete a package
        /// </summary>
        /// <param name="id">package id</param>
        /// <returns>true if successfully deleted otherwise false</returns>
        public bool Delete(string id)
        {
            bool ret = false;
            string filePath = Path.Combine(this.path, id);
            lock (downloadClientsLock)
            {
                downloadClients.Remove(id);
            }
            try
            {
                if (Directory.Exists(filePath))
                {
                    System.IO.DirectoryInfo di = new DirectoryInfo(filePath);
                    di.Delete(true);
                }
                ret = true;
            }
            catch (UnauthorizedAccessException ex)
            {
                log.Error(ex.ToString());
                ShowMessage("The current security roles are not sufficient to perform the requested operation");
            }
            catch (Exception ex)
            {
                log.Error("Could not delete file filepath=" + filePath + " : " + ex.ToString());
            }
            return ret;
        }

        /// <summary>
        /// WPF's message box, in a method of its own so that the methods above load where WPF does not run
        /// </summary>
        private static void ShowMessage(string message)
        {
            System.Windows.MessageBox.Show(message);
        }

        /// <summary>
        /// reads a package file
        /// </summary>
        /// <param name="path">path</param>
        /// <returns></returns>
        public string ReadFile(string path)
        {
            string ret = null;
            try
            {
                ret = JsonConvert.SerializeObject(JObject.Parse(System.IO.File.ReadAllText(path)));
            }
            catch (Exception ex)
            {
                log.Error("Could not read file where filepath=" + path + " : " + ex.ToString());
            }
            return ret;
        }
    }
}
