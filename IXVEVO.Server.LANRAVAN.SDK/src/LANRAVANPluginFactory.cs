using IXVEVO.Server.LANRAVAN.SDK.Plugins;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    /// <summary>
    /// Creates the plugin that builds the configuration item settings of a feature, or returns null
    /// for a feature that has no plugin.
    /// </summary>
    public static class LANRAVANPluginFactory
    {
        public static LANRAVANPlugin GetPlugin(MIKSCCM lanravanSCCM, FeatureType featureType, string sBaselineName)
        {
            switch (featureType)
            {
                case FeatureType.AUDIO_POLICY:
                    return new AudioPlugin(lanravanSCCM, sBaselineName);
                case FeatureType.CLIENT_SECURITY_POLICY:
                    return new ClientSecurityPlugin(lanravanSCCM, sBaselineName);
                case FeatureType.HEP_POLICY:
                    return new HEPPlugin(lanravanSCCM, sBaselineName);
                case FeatureType.P21_PROVISION_POLICY:
                    return new P21ProvisionPlugin(lanravanSCCM, sBaselineName);
                case FeatureType.PHONE_WISE_POLICY:
                    return new PhoneWisePlugin(lanravanSCCM, sBaselineName);
                case FeatureType.PLATFORM_RECOVERY_POLICY:
                    return new PlatformRecoveryPlugin(lanravanSCCM, sBaselineName);
                case FeatureType.POWER_MGMT_POLICY:
                    return new PowerMgmtPlugin(lanravanSCCM, sBaselineName);
                case FeatureType.SURE_CLICK_POLICY:
                    return new SureClickPlugin(lanravanSCCM, sBaselineName);
                default:
                    return null;
            }
        }
    }
}
