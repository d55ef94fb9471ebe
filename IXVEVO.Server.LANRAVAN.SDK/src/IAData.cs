namespace IXVEVO.Server.LANRAVAN.SDK
{
    /// <summary>
    /// The signed authentication policy that ClientSecurityPlugin.GenerateIAProperties fills: the
    /// signed blob and the signer's public key (base64), the certificate's thumbprint and the policy
    /// XML it was made from.
    /// </summary>
    public class IAData
    {
        public string iaBlob;
        public string iaPublicKey;
        public string iaThumbPrint;
        public string iaRawPolicyXML;
    }
}
