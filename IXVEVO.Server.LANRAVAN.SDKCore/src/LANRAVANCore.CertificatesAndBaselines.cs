using System;
using System.Collections.Generic;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using System.Security;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    public partial class LANRAVANCore
    {
        /// <summary>
        /// Method to store the P21 certificate into SCCM site control file
        /// </summary>
        /// <param name="p21Certificate">Type of P21 certificate</param>
        /// <param name="filePath">Path to the PFX certificate</param>
        /// <param name="password">Password as secure string</param>
        /// <returns>LANRAVAN result type</returns>
        public LANRAVANResult StoreP21Certificate(P21Certificate p21Certificate, string filePath, SecureString password)
        {
            string siteControlKey = "";

            switch (p21Certificate)
            {
                case P21Certificate.SIGN:
                    siteControlKey = P21Data.sP21CertificateSKKey;
                    break;

                case P21Certificate.KEY_ENFORCEMENT:
                    siteControlKey = P21Data.sP21CertificateKEKey;
                    break;
            }

            if (siteControlKey.Equals(""))
            {
                log.Error("Invalid request to store certificate");
                return LANRAVANResult.FAILED_TO_STORE_CERTIFICATE;
            }

            try
            {
                P21Utils Utils = new P21Utils(lanravanSCCM);
                LANRAVANResult lanravanResult = Utils.StoreP21Certificate(siteControlKey, filePath, password ?? new SecureString());
                if (lanravanResult != LANRAVANResult.SUCCESS)
                {
                    return lanravanResult;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_STORE_CERTIFICATE;
            }

            return LANRAVANResult.SUCCESS;
        }

        /// <summary>
        /// To check for P21 signing key
        /// </summary>
        /// <returns>LANRAVAN result type</returns>
        public LANRAVANResult CheckForP21SigningKey()
        {
            try
            {
                LANRAVANSiteControlFile siteControlFile = new LANRAVANSiteControlFile(lanravanSCCM);

                byte[] bBase64FileContent = null;
                return siteControlFile.RetrievePfxCertificateFromSCCM(P21Data.sP21CertificateSKKey, out bBase64FileContent);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_RETRIEVE_CERTIFICATE;
            }
        }

        public LANRAVANResult CheckForP21Keys()
        {
            try
            {
                LANRAVANSiteControlFile siteControlFile = new LANRAVANSiteControlFile(lanravanSCCM);

                byte[] bBase64FileContent = null;
                LANRAVANResult lanravanResult = siteControlFile.RetrievePfxCertificateFromSCCM(P21Data.sP21CertificateSKKey, out bBase64FileContent);
                if (LANRAVANResult.FAILED == lanravanResult) return lanravanResult;

                lanravanResult = siteControlFile.RetrievePfxCertificateFromSCCM(P21Data.sP21CertificateKEKey, out bBase64FileContent);
                if (LANRAVANResult.FAILED == lanravanResult) return lanravanResult;

                return LANRAVANResult.SUCCESS;
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_RETRIEVE_CERTIFICATE;
            }
        }

        /// <summary>
        /// To check for P21 KEK key
        /// </summary>
        /// <returns>LANRAVAN result type</returns>
        public LANRAVANResult CheckForP21KEKKey()
        {
            try
            {
                LANRAVANSiteControlFile siteControlFile = new LANRAVANSiteControlFile(lanravanSCCM);

                byte[] bBase64FileContent = null;
                return siteControlFile.RetrievePfxCertificateFromSCCM(P21Data.sP21CertificateKEKey, out bBase64FileContent);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_RETRIEVE_CERTIFICATE;
            }
        }

        /// <summary>
        /// To fetch all configuration baselines
        /// </summary>
        /// <returns>List of baseline configuration item types</returns>
        public List<BaselineConfigurationItem> GetAllConfigurationBaselines()
        {
            List<BaselineConfigurationItem> cbList = null;

            try
            {
                //Instantiate the CI object using MIKCI class
                MIKCI ci = new MIKCI(lanravanSCCM);

                if (ci == null)
                {
                    log.Error("Unable to create instance of MIKCI");
                    return cbList;
                }

                ci.GetAllConfigurationBaselines(out cbList);

                return cbList;
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return cbList;
            }
        }

        #region GetSpecificConfigurationBaselines

        /// <summary>
        /// To fetch the list of available configuration baselines containing the specified Configuration Items.
        /// </summary>
        /// <param name="featureType">Configuration item type</param>
        /// <param name="enableNotCondition">Flag to enable NOT condition with specified configuration item</param>
        /// <returns>List of configuration baselines</returns>
        public List<BaselineConfigurationItem> GetSpecificConfigurationBaselines(FeatureType featureType, bool enableNotCondition = false)
        {
            List<BaselineConfigurationItem> cbList = null;

            try
            {
                //Instantiate the CI object using MIKCI class
                MIKCI ci = new MIKCI(lanravanSCCM);

                if (ci == null)
                {
                    log.Error("Unable to create instance of MIKCI");
                    return cbList;
                }

                ci.GetAllConfigurationBaselines(out cbList);

                if (cbList != null)
                {
                    for (int index = cbList.Count - 1; index > -1; index--)
                    {
                        ConfigurationItemInfo configurationItemInfo = GetSpecificConfigurationItemFromBaseline(featureType, cbList[index]);

                        if(enableNotCondition == false)
                        {
                            if (configurationItemInfo == null)
                            {
                                cbList.RemoveAt(index);
                            }
                        }
                        else
                        {
                            if (configurationItemInfo != null)
                            {
                                cbList.RemoveAt(index);
                            }
                        }
                    }
                }

                return cbList;
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return cbList;
            }
        }

        #endregion //GetSpecificConfigurationBaselines

        #region GetAllConfigurationItemsFromBaseline

        /// <summary>
        /// To retrieve all the configuration items with their properties from a given configuration baseline.
        /// </summary>
        /// <param name="configurationBaseline">Configuration baseline as BaselineConfigurationItem type.</param>
        /// <returns>An instance of ConfigurationBaselineInfo includes all the configuration items and their properties from the specified configuration baseline.</returns>
        public ConfigurationBaselineInfo GetAllConfigurationItemsFromBaseline(BaselineConfigurationItem configurationBaseline)
        {
            try
            {
                return GetAllConfigurationItemsFromBaselineInternalCall(configurationBaseline);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return null;
            }
        }

        /// <summary>
        /// To retrieve all the configuration items with their properties from a given configuration baseline.
        /// </summary>
        /// <param name="configurationBaselineProperties">Configuration baseline with its required properties as ConfigurationBaselineProperties type.</param>
        /// <returns>An instance of ConfigurationBaselineInfo includes all the configuration items and their properties from the specified configuration baseline properties.</returns>
        public ConfigurationBaselineInfo GetAllConfigurationItemsFromBaseline(ConfigurationBaselineProperties configurationBaselineProperties)
        {
            try
            {
                return GetAllConfigurationItemsFromBaselineInternalCall(configurationBaselineProperties);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return null;
            }
        }

        /// <summary>
        /// To get all configuration item(s) from given configuration baseline properties.
        /// </summary>
        /// <param name="configurationBaseline">Configuration baseline either as configuration baseline object or properties.</param>
        /// <returns>An instance of ConfigurationBaselineInfo includes all the configuration items and their properties from the specified configuration baseline properties.</returns>
        private ConfigurationBaselineInfo GetAllConfigurationItemsFromBaselineInternalCall(dynamic configurationBaseline)
        {
            string s_configurationBaselineType = configurationBaseline.GetType().Name;
            string s_configurationBaselineName = "";

            if(s_configurationBaselineType.Equals("BaselineConfigurationItem"))
            {
                s_configurationBaselineName = configurationBaseline.Name;

                log.Info(string.Format("Configuration Baseline Name = {0}", configurationBaseline.Name));

            }
            else if(s_configurationBaselineType.Equals("ConfigurationBaselineProperties"))
            {
                s_configurationBaselineName = configurationBaseline.Name;

                log.Info(string.Format("Configuration Baseline Name = {0}", configurationBaseline.Name));

                configurationBaseline = GetConfigurationBaseline(configurationBaseline);
            }
            else
            {
                log.Error("Invalid Configuration Baseline passed as a parameter");
                return null;
            }

            if (configurationBaseline == null)
            {
                log.Error("Unable to retrieve configuration baseline");
                return null;
            }

            ConfigurationBaselineInfo configurationBaselineInfo = null;

            //Instantiate the CI object using MIKCI class
            MIKCI ci = new MIKCI(lanravanSCCM);

            if (ci == null)
            {
                log.Error("Unable to create instance of MIKCI");
                return null;
            }

            ci.GetAllConfigurationItemsFromBaseline(configurationBaseline, out configurationBaselineInfo);

            return configurationBaselineInfo;
        }

        #endregion // GetAllConfigurationItemsFromBaselineInternal

        #region GetSpecificConfigurationItemFromBaseline

        /// <summary>
        /// Wrapper method to get specific configuration item from baseline using configuration baseline as input
        /// </summary>
        /// <param name="featureType">Configuration item type</param>
        /// <param name="configurationBaseline">Configuration baseline as BaselineConfigurationItem type.</param>
        /// <returns>Configuration item with its properties as ConfigurationItemInfo type</returns>
        public ConfigurationItemInfo GetSpecificConfigurationItemFromBaseline(FeatureType featureType, BaselineConfigurationItem configurationBaseline)
        {
            try
            {
                return GetSpecificConfigurationItemFromBaselineInternalCall(featureType, configurationBaseline);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return null;
            }
        }

        /// <summary>
        /// Wrapper method to get specific configuration item from baseline using configuration baseline property as input
        /// </summary>
        /// <param name="featureType">Configuration item type</param>
        /// <param name="configurationBaselineProperties">Configuration baseline properties as ConfigurationBaselineProperties type.</param>
        /// <returns>Configuration item with its properties as ConfigurationItemInfo type</returns>
        public ConfigurationItemInfo GetSpecificConfigurationItemFromBaseline(FeatureType featureType, ConfigurationBaselineProperties configurationBaselineProperties)
        {
            try
            {
                return GetSpecificConfigurationItemFromBaselineInternalCall(featureType, configurationBaselineProperties);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return null;
            }
        }

        /// <summary>
        /// Method to get specific configuration item from the given baseline as properties or baseline.
        /// </summary>
        /// <param name="featureType">Configuration item type</param>
        /// <param name="configurationBaseline">Configuration baseline as BaselineConfigurationItem type or its properties.</param>
        /// <returns>Configuration item with its properties as ConfigurationItemInfo type</returns>
        private ConfigurationItemInfo GetSpecificConfigurationItemFromBaselineInternalCall(FeatureType featureType, dynamic configurationBaseline)
        {
            ConfigurationItemInfo configurationItemInfo = null;

            LANRAVANPlugin plugin = LANRAVANPluginFactory.GetPlugin(lanravanSCCM, featureType, "");

            if (plugin == null)
            {
                log.Error(string.Format("Unable to instantiate plugin class for feature type \"{0}\"", featureType.ToString()));
                return configurationItemInfo;
            }

            //Instantiate the CI object using MIKCI class
            MIKCI ci = new MIKCI(lanravanSCCM);

            if (ci == null)
            {
                log.Error("Unable to create instance of MIKCI");
                return null;
            }

            ci.GetSpecificConfigurationItemFromBaseline(plugin, configurationBaseline, out configurationItemInfo);

            return configurationItemInfo;
        }

        #endregion // GetSpecificConfigurationItemFromBaseline

    }//End of class
}//End of namespace
