// Stand-in for the authentication-policy compiler (MfaPolicyCompilerLib) and signer (MfaPolicySignerLib) that
// ClientSecurityPlugin calls. The compiled policy is the policy XML, checked and written without formatting;
// signing appends the RSA-SHA256 signature made with the certificate's private key.
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;

namespace MfaPolicyCompilerLib
{
    public class MfaPolicyCompiler
    {
        /// <summary>Throws XmlException when the policy is not well-formed XML.</summary>
        public byte[] CompileXmlPolicy(string policyXml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(policyXml);
            return Encoding.UTF8.GetBytes(document.OuterXml);
        }
    }
}

namespace MfaPolicySignerLib
{
    public interface IPolicySigner
    {
        byte[] SignPolicy(byte[] compiledPolicy, X509Certificate2 certificate);

        byte[] GetPublicKeyFromCertificate(X509Certificate2 certificate);
    }

    public class PolicySignerApi : IPolicySigner
    {
        public byte[] SignPolicy(byte[] compiledPolicy, X509Certificate2 certificate)
        {
            byte[] signature = certificate.GetRSAPrivateKey().SignData(compiledPolicy, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            byte[] signedPolicy = new byte[compiledPolicy.Length + signature.Length];
            compiledPolicy.CopyTo(signedPolicy, 0);
            signature.CopyTo(signedPolicy, compiledPolicy.Length);
            return signedPolicy;
        }

        public byte[] GetPublicKeyFromCertificate(X509Certificate2 certificate)
        {
            return certificate.GetPublicKey();
        }
    }
}
