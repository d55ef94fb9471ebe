namespace IXVEVO.Server.LANRAVAN.Common
{
    public enum CISettingType
    {
        SCRIPT
    }

    /// <summary>
    /// The client WMI provider (namespace, class and method) that applies a plugin's properties.
    /// </summary>
    public class ProviderInfo
    {
        public string sProviderNamespace;

        public string sProviderClassName;

        public string sProviderMethodName;

        public ProviderInfo(string sProviderNamespace, string sProviderClassName, string sProviderMethodName)
        {
            this.sProviderNamespace = sProviderNamespace;
            this.sProviderClassName = sProviderClassName;
            this.sProviderMethodName = sProviderMethodName;
        }
    }

    /// <summary>
    /// One plugin property with its compliant value and its discovery and remediation scripts.
    /// </summary>
    public class PluginComplianceData
    {
        public string propertyName;

        public object propertyValue;

        public string discoveryContent;

        public string remediationContent;

        public PluginComplianceData(string propertyName, object propertyValue, string discoveryContent, string remediationContent)
        {
            this.propertyName = propertyName;
            this.propertyValue = propertyValue;
            this.discoveryContent = discoveryContent;
            this.remediationContent = remediationContent;
        }
    }
}
