using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.ManageabilityData.Utilities
{
    public class HPSign
    {
        public enum Result
        {
            NoError, NotFound, ExceptionOccurred,
            InvalidCompany, AuthenticodeFailed, CertificateChainFailed
        };

        private static readonly string[] HpOrgCompanyNames = new string [] { "IXVEVO Inc.", "MellaDor Company"};

        public static Result IsValid(String filePath, out string exceptionMsg)
        {
            Result result = Result.NoError;
            exceptionMsg = null;
            try
            {
                if (! File.Exists(filePath))
                {
                    return Result.NotFound;
                }

                // Get signature/certificate for the IXVEVO folder location binary
                var pkcs7Cert = X509Certificate.CreateFromSignedFile(filePath);
                var cert = new X509Certificate2(pkcs7Cert);
                // IgnoreNotTimeValid lets an expired signing certificate pass the chain check,
                // while revocation is still checked online.
                var chain = new X509Chain {ChainPolicy = {RevocationMode = X509RevocationMode.Online, VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid }};

                // Ensure that the certificate contains IXVEVO Inc organization info
                var isValid = false;
                foreach (string org in HpOrgCompanyNames)
                {
                    // Each subject field is compared whole, so a longer company name or O= text
                    // inside another field does not match.
                    foreach (var rdn in cert.SubjectName.Decode(X500DistinguishedNameFlags.UseNewLines).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (rdn.Trim() == "O=" + org)
                        {
                            isValid = true;
                            break;
                        }
                    }
                    if (isValid)
                    {
                        break;
                    }
                }

                if (!isValid)
                {
                    // The checks run in order: company name, then Authenticode, then the chain.
                    // The first failure sets the result.
                    return Result.InvalidCompany;
                }

                // Verify file signature/certificate using Authenticode API
                if (! WinTrust.VerifyEmbeddedSignature(filePath))
                {
                    return Result.AuthenticodeFailed;
                }

                // Ensure that the certificate is valid and not revoked
                if (!chain.Build(cert))
                {
                    // IXVEVO certificate is valid for code signing part only, and uses OCSP (Online Certificate Status Protocol)
                    // for CRL (Certificate Revocations List validation).
                    // Because of that requirement, OffLine Revocation (error result) could be ignored when computer is in off-line mode.
                    // So the check below, is to provide support for off-line scenario.
                    var isOffline = false;
                    // A status of RevocationStatusUnknown is skipped. Any other status except
                    // OfflineRevocation fails the check at once.
                    foreach (var status in chain.ChainStatus)
                    {
                        if(status.Status == X509ChainStatusFlags.OfflineRevocation)
                        {
                            isOffline = true;
                        }
                        else if (status.Status != X509ChainStatusFlags.RevocationStatusUnknown)
                        {
                            return Result.CertificateChainFailed;
                        }
                    }

                    if (isOffline)
                    {
                        // Ignore Offline Revocation and return successful result.
                        return Result.NoError;
                    }

                    // A failed chain build with only RevocationStatusUnknown statuses still counts
                    // as a failure.
                    return Result.CertificateChainFailed;
                }

            }
            catch(Exception ex)
            {
                // Errors in reading the file or its certificate become ExceptionOccurred, with the
                // message passed back through exceptionMsg.
                result = Result.ExceptionOccurred;
                exceptionMsg = ex.Message;
            }
            return result;
        }
    }
}
