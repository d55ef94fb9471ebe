// The strongly typed access to Resources.resx (the Client Security wizard's strings and icon).
namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity.Properties
{
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static System.Drawing.Bitmap ClientSecurity_Icon
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ClientSecurity_Icon", resourceCulture); }
        }

        public static string BroweserMessage2
        {
            get { return ResourceManager.GetString("BroweserMessage2", resourceCulture); }
        }

        public static string CertificateErrorMessage
        {
            get { return ResourceManager.GetString("CertificateErrorMessage", resourceCulture); }
        }

        public static string CertificateFailedMessage
        {
            get { return ResourceManager.GetString("CertificateFailedMessage", resourceCulture); }
        }

        public static string Certificate_Not_Available
        {
            get { return ResourceManager.GetString("Certificate_Not_Available", resourceCulture); }
        }

        public static string CetificateSaveSuccessfullyMessage
        {
            get { return ResourceManager.GetString("CetificateSaveSuccessfullyMessage", resourceCulture); }
        }

        public static string ClientSecurity_Title
        {
            get { return ResourceManager.GetString("ClientSecurity_Title", resourceCulture); }
        }

        public static string HPSureRecovery_Cert_Error
        {
            get { return ResourceManager.GetString("HPSureRecovery_Cert_Error", resourceCulture); }
        }

        public static string IAPageExtra_Label
        {
            get { return ResourceManager.GetString("IAPageExtra_Label", resourceCulture); }
        }

        public static string IAPage_Action1
        {
            get { return ResourceManager.GetString("IAPage_Action1", resourceCulture); }
        }

        public static string @or
        {
            get { return ResourceManager.GetString("or", resourceCulture); }
        }

        public static string PlatformImage
        {
            get { return ResourceManager.GetString("PlatformImage", resourceCulture); }
        }

        public static string PlatformRecovery_Label9
        {
            get { return ResourceManager.GetString("PlatformRecovery_Label9", resourceCulture); }
        }

        public static string PR_Validation_Error_1
        {
            get { return ResourceManager.GetString("PR_Validation_Error_1", resourceCulture); }
        }

        public static string PR_Validation_Error_2
        {
            get { return ResourceManager.GetString("PR_Validation_Error_2", resourceCulture); }
        }

        public static string Recovery_Agent_Label
        {
            get { return ResourceManager.GetString("Recovery_Agent_Label", resourceCulture); }
        }

        public static string Rec_Agent_Verification_Key_Label
        {
            get { return ResourceManager.GetString("Rec_Agent_Verification_Key_Label", resourceCulture); }
        }

        public static string SecurityProvisioning_Error1
        {
            get { return ResourceManager.GetString("SecurityProvisioning_Error1", resourceCulture); }
        }

        public static string SecurityProvisioning_Error2
        {
            get { return ResourceManager.GetString("SecurityProvisioning_Error2", resourceCulture); }
        }

        public static string SecurityProvisioning_Error3
        {
            get { return ResourceManager.GetString("SecurityProvisioning_Error3", resourceCulture); }
        }
    }
}
