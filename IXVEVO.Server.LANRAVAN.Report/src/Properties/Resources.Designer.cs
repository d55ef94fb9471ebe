// The strongly-typed class over Resources.resx (the report page's message strings), as ResGen /str writes it.
namespace IXVEVO.Server.LANRAVAN.Report.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("IXVEVO.Server.LANRAVAN.Report.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string InvalidReportMessage
        {
            get { return ResourceManager.GetString("InvalidReportMessage", resourceCulture); }
        }

        public static string ErrorMessageTitle
        {
            get { return ResourceManager.GetString("ErrorMessageTitle", resourceCulture); }
        }

        public static string ReportSaveSuccessMessage
        {
            get { return ResourceManager.GetString("ReportSaveSuccessMessage", resourceCulture); }
        }

        public static string SuccessMessageTitle
        {
            get { return ResourceManager.GetString("SuccessMessageTitle", resourceCulture); }
        }

        public static string ReportSaveFailMessage
        {
            get { return ResourceManager.GetString("ReportSaveFailMessage", resourceCulture); }
        }
    }
}
