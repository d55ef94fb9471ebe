/*
 * Looks up configuration baselines and configuration items, reads and writes the client agent's
 * script timeout, and saves key-manager counters. Each lookup builds a new MIKCI on the shared
 * lanravanSCCM connection and hands the call to it. The timeout methods work on the settings objects
 * returned for the "Configuration Management Agent" client component, reading or writing its
 * ScriptExecutionTimeout embedded property. The counter methods work through the static
 * BEAMKeyManager.
 */
using System;
using System.Collections.Generic;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace IXVEVO.Server.LANRAVAN.SDKCore {
    public partial class LANRAVANCore
    {
        /// <summary>
        /// Checks the runtime type of a baseline, which may be a loaded BaselineConfigurationItem
        /// or its ConfigurationBaselineProperties, and then looks up the feature's item in it. The
        /// out value is set to null first, so every return path leaves it assigned and null on
        /// failure.
        /// </summary>
        LANRAVANResult GetConfigurationItemInfoFromBaseline(FeatureType featureType, dynamic configurationBaseline, out ConfigurationItemInfo configurationItemInfo)
        {
            configurationItemInfo = null;
            string configurationBaselineName = "";

            // Compares the simple type name only, so any type with this short name is accepted;
            // the name read here is used only for logging.
            if (configurationBaseline.GetType().Name.Equals("BaselineConfigurationItem"))
            {
                configurationBaselineName = configurationBaseline.Name;
                log.Info(string.Format("Configuration Baseline Name = {0}", configurationBaseline.Name));
            }

            else if (configurationBaseline.GetType().Name.Equals("ConfigurationBaselineProperties"))
            {
                configurationBaselineName = configurationBaseline.Name;
                log.Info(string.Format("Configuration Baseline Name = {0}", configurationBaseline.Name));
            }

            else
            {
                log.Error("Invalid Configuration Baseline passed as a parameter", CurrentMethodName(), CurrentSourceFile(),
                        CurrentSourceLine());

                // Any other runtime type ends here before the lookup, and the out value stays
                // null.
                return LANRAVANResult.INVALID_BASELINE_NAME;
            }

            configurationItemInfo = GetSpecificConfigurationItemFromBaseline(featureType, configurationBaseline);

            // A null result means the baseline has no item for this feature type.
            if (configurationItemInfo == null)
            {
                log.Error($"Unable to fetch the plugin \"{featureType.ToString()}\" from baseline \"{configurationBaselineName}\"",
                    CurrentMethodName(), CurrentSourceFile(), CurrentSourceLine());

                return LANRAVANResult.FAILED_TO_RETRIEVE_POLICY;
            }

            return LANRAVANResult.SUCCESS;
        }

        public bool CheckIfConfigurationBaselineExists(string configurationBaselineName)
        {
            // Get the MIKCI object
            MIKCI mikci = new MIKCI(lanravanSCCM);

            if (mikci == null)
            {
                log.Error("Unable to create instance of MIKCI", CurrentMethodName(), CurrentSourceFile(),
                        CurrentSourceLine());

                return false;
            }
            return (mikci.CheckIfConfigurationBaselineExists(configurationBaselineName));
        }

        public BaselineConfigurationItem GetSpecificConfigurationBaseline(string configurationBaselineName)
        {
            return GetAllConfigurationBaselines().Find(configurationBaseline => configurationBaseline.Name == configurationBaselineName);
        }

        public BaselineConfigurationItem GetConfigurationBaseline(ConfigurationBaselineProperties configurationBaselineProperties)
        {
            // UniqueID is split on '/', for example "ScopeA/BaselineB" gives scope "ScopeA" and
            // logical name "BaselineB". Segments after the second are ignored, and a value with no
            // '/' makes ids[1] throw IndexOutOfRangeException.
            string[] ids = configurationBaselineProperties.UniqueID.Split(new char[] { '/' });

            string authoringScopeID = ids[0];
            string logicalName = ids[1];

            // The cast throws InvalidCastException if the item found is not a baseline, while a
            // null result passes through as null.
            return (BaselineConfigurationItem)GetConfigurationItem(authoringScopeID, logicalName, 0);
        }

        public ConfigurationItem GetConfigurationItem(string configurationItemName)
        {
            MIKCI mikci = new MIKCI(lanravanSCCM);

            if (mikci == null)
            {
                log.Error("Unable to create instance of MIKCI", CurrentMethodName(), CurrentSourceFile(),
                        CurrentSourceLine());

                return null;
            }

            return mikci.GetConfigurationItem(configurationItemName);
        }

        public ConfigurationItem GetConfigurationItem(string authoringScopeID, string logicalName, int packageVersion)
        {
            // Get the MIKCI object
            MIKCI mikci = new MIKCI(lanravanSCCM);

            if (mikci == null)
            {
                log.Error("Unable to create instance of MIKCI", CurrentMethodName(), CurrentSourceFile(),
                        CurrentSourceLine());

                return null;
            }

            return mikci.GetConfigurationItem(authoringScopeID, logicalName, packageVersion);
        }

        /// <summary>
        /// Adjusts the script execution timeout / policy settings on SCCM.
        /// </summary>
        /// <param name="connection">ConnectionManager object that is connected to the remote machine</param>
        /// <param name="timeout">Value in seconds</param>
        /// <returns>Status value</returns>
        public static bool AdjustScriptExecutionTimeout(ConnectionManagerBase connection, MIKSCCM lanravanSccm, int timeout)
        {
            // Only the first settings object returned is written. If none is returned, the method
            // throws a privileges exception.
            IEnumerable<IResultObject> cmAgentSci = lanravanSccm.GetSciByClientComponentName(connection, "Configuration Management Agent");
            const string logicalName = "ScriptExecutionTimeout";

            foreach (var sci in cmAgentSci)
            {
                // If the write fails, the method returns false before Put, so nothing is saved.
                var ret = lanravanSccm.WriteScfEmbeddedProperty(sci, logicalName, timeout, "REG_DWORD", "");

                if (!ret)
                {
                    return false;
                }

                // Put saves the changed settings object; without it the new timeout stays only on
                // the local object.
                sci.Put();
                return true;
            }

            // Didn't find actual Configuration Manager Agent
            throw new LANRAVANInSufficientPrivilegesException();
        }

        /// <summary>
        /// Reads the script execution timeout / policy settings on SCCM.
        /// </summary>
        /// <param name="connection">ConnectionManager object that is connected to the remote machine</param>
        /// <returns>Value in seconds</returns>
        private static int GetScriptExecutionTimeout(ConnectionManagerBase connection, MIKSCCM lanravanSccm)
        {
            // Returns the Value of the first settings object whose Value is not null. If none has
            // one, the privileges exception thrown below is caught and logged by the catch block
            // like any other error, then rethrown.
            try
            {
                IEnumerable<IResultObject> cmAgentSci = lanravanSccm.GetSciByClientComponentName(connection, "Configuration Management Agent");

                // Configuration Manager Agent
                foreach (var sci in cmAgentSci)
                {
                    var customProperty = sci.EmbeddedProperties["ScriptExecutionTimeout"];
                    var ret = customProperty.PropertyList["Value"];
                    if (ret != null)
                    {
                        // Convert.ToUInt16 keeps results in 0 to 65535, for example 600 returns
                        // 600, while 70000 throws OverflowException, which is logged and rethrown.
                        return Convert.ToUInt16(ret);
                    }
                }

                // Didn't find Configuration Manager Agent
                throw new LANRAVANInSufficientPrivilegesException();
            }
            catch (Exception ex)
            {
                log.Error("Could not get the Site-Configuration value: ScriptExecutionTimeout",
                          ex, CurrentMethodName(), CurrentSourceFile(), CurrentSourceLine());
                // A bare throw rethrows the original exception with its stack trace intact.
                throw;
            }
        }

        public void SaveCounters()
        {
            // The manager is obtained from the shared lanravanSCCM connection each time this is called.
            var beamManager = BEAMKeyManager.Instance(lanravanSCCM);
            beamManager.SaveCounters();
        }
        public void ResetBeamManager()
        {
            BEAMKeyManager.Reset();
        }
    }
}
