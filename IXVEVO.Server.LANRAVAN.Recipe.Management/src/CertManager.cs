/*
 * Keeps a local folder of certificate files and uses it to check signed packages. DownloadCert
 * fetches a zip over HTTP and replaces the folder contents with its entries. GetChecksum reduces
 * those files to one MD5 hex string, and VerifyCert tests an Open Packaging Conventions package's
 * signatures against each certificate file in turn. The constructor creates the folder, so all
 * three methods share certPath and can assume it exists. DownloadCert and GetChecksum log errors
 * and return false or null, while VerifyCert returns false without logging exceptions.
 */
using System;
using System.Linq;
using System.Net;
using System.IO.Compression;
using System.IO;
using System.Security.Cryptography;
using System.Windows;
using System.IO.Packaging;
using System.Security.Cryptography.X509Certificates;
using IXVEVO.Server.LANRAVAN.Logger;

namespace IXVEVO.Server.LANRAVAN.Recipe.Management
{
    public class CertManager
    {

        /// <summary>
        /// Certificate folder under the machine-wide application data directory; every certificate
        /// file read or written by this class lives here.
        /// </summary>
        private string certPath;
        /// <summary>
        /// Static, so each new instance reassigns the same shared logger.
        /// </summary>
        private static ILogger log;

        public CertManager()
        {
            log = LogService.GetInstance();

            string programData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            certPath = Path.Combine(programData, "IXVEVO", "Recipe", "Certs");

            if (!Directory.Exists(certPath))
            {
                Directory.CreateDirectory(certPath);

            }
        }

        public bool DownloadCert(string url)
        {
            try
            {
                string GUID = Guid.NewGuid().ToString();
                // A fresh GUID on each call gives each download its own temporary folder, so two
                // calls never write the same certs.zip.
                string tempDir = Path.Combine(Path.GetTempPath(), "IXVEVO", GUID);
                if (Directory.Exists(tempDir))
                {
                    Directory.Delete(tempDir, true);
                }

                if (!Directory.Exists(tempDir))
                {
                    Directory.CreateDirectory(tempDir);
                }

                var zipFile = Path.Combine(tempDir, "certs.zip");

                using (var wc = new WebClient())
                {
                    // The system default proxy is applied first; an http_proxy environment
                    // variable, when set, replaces it.
                    IWebProxy proxy = WebRequest.DefaultWebProxy;
                    if (proxy != null)
                    {
                        wc.Proxy = proxy;
                    }

                    string http_proxy = Environment.GetEnvironmentVariable("http_proxy");

                    if (http_proxy != null)
                    {
                        IWebProxy webproxy = new WebProxy(http_proxy);
                        wc.Proxy = webproxy;
                    }
                    // The download finishes before the certificate folder is touched, so a failed
                    // download leaves the old certificates in place.
                    wc.DownloadFile(url, zipFile);

                    //empty the dir
                    DirectoryInfo di = new DirectoryInfo(certPath);
                    // The folder is emptied first because ExtractToDirectory throws when an
                    // entry's target file already exists; from here on, a failed extraction leaves
                    // the folder empty or partly filled.
                    foreach (FileInfo file in di.GetFiles())
                    {
                        file.Delete();
                    }
                    foreach (DirectoryInfo dir in di.GetDirectories())
                    {
                        dir.Delete(true);
                    }

                    ZipFile.ExtractToDirectory(zipFile, certPath);
                }
                // Reached only on success; an exception jumps straight to the catch.
                Directory.Delete(tempDir, true);
            }
            catch (Exception ex)
            {
                log.Error("Certificate Validation failed:" + ex.ToString());
                return false;
            }

            return true;
        }

        public string GetChecksum()
        {
            string result = null;
            try
            {
                // Sorting the paths fixes the hashing order, so the same set of files gives the
                // same checksum however the file system lists them; only contents enter the hash,
                // not file names.
                var files = Directory.GetFiles(certPath, "*.*",SearchOption.AllDirectories).OrderBy(p => p).ToArray();

                using (var md5 = MD5.Create())
                {
                    foreach (string p in files)
                    {
                        byte[] media = File.ReadAllBytes(p);
                        // Each file's bytes are fed in turn, so the digest is of all files
                        // concatenated; with no files it covers zero bytes.
                        md5.TransformBlock(media, 0, media.Length, media, 0);
                    }

                    md5.TransformFinalBlock(new byte[0], 0, 0);
                    // The 16 hash bytes become 32 lowercase hex characters with the dashes
                    // removed, e.g. bytes 0A 1B become "0a1b".
                    result = BitConverter.ToString(md5.Hash).Replace("-", "").ToLower();

                }
            }
            catch(Exception ex)
            {
                log.Error("Could not create hash:" + ex.ToString());
            }

            // Null tells callers the checksum could not be made.
            return result;
        }

        public bool VerifyCert(string pkgName)

        {
            bool status = false;
            try
            {
                using (System.IO.Packaging.Package b = System.IO.Packaging.Package.Open(pkgName))
                {
                    var pkgDsm = new PackageDigitalSignatureManager(b);
                    pkgDsm.CertificateOption = CertificateEmbeddingOption.InSignaturePart;


                    // Certificates are tried one file at a time in sorted path order; a file
                    // X509Certificate2 cannot load throws, and the method returns false.
                    var files = Directory.GetFiles(certPath, "*.*", SearchOption.AllDirectories).OrderBy(p => p).ToArray();

                    foreach (string p in files)
                    {
                        var cert = new X509Certificate2(p);

                        foreach (PackageDigitalSignature s in pkgDsm.Signatures)

                        {
                            // A certificate is accepted for a signature only if its chain check
                            // reports no error and the signature verifies with it; the first
                            // failing signature ends the inner loop with status false.
                            if (PackageDigitalSignatureManager.VerifyCertificate(cert) != X509ChainStatusFlags.NoError || s.Verify(cert) != VerifyResult.Success)
                            {
                                log.Error("Invalid Package Signature.");
                                status = false;
                                break;

                            }

                            status = true;

                        }


                        // Once every signature has passed for this certificate, all signatures are
                        // checked again as a set. Success ends the search with true; otherwise
                        // status resets and the next file is tried. A package with no signatures
                        // never sets status to true, so it yields false.
                        if (pkgDsm.VerifySignatures(false) == VerifyResult.Success && status == true)
                        {
                            status = true;
                            break;
                        }
                        status = false;

                    }

                }
            }
            catch (Exception e)
            {

            }

            // False also covers any exception, which the empty catch discards.
            return status;

        }

    }
}
