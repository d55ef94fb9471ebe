/*
 * Clones and deploys compliance baselines through public ClonePolicy and DeployPolicy overloads.
 * Each overload accepts either a BaselineConfigurationItem or a ConfigurationBaselineProperties,
 * passes it as dynamic to one shared internal method, and turns any exception into a failure code
 * for that operation. Cloning looks up the configuration item info for the baseline, reads its
 * plugin properties, drops the policy identity and version, unlinks that item from the baseline
 * and creates a new policy in it from what remains. Deployment runs in a fixed order: hardware
 * inventory, the compliance client agent, the named custom client settings, and then the baseline
 * itself. The first step that fails returns its code. Both paths write to the class's shared log
 * and use lanravanSCCM.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.AdminConsole.DesiredConfigurationManagement;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using IXVEVO.Server.LANRAVAN.Common;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.ConfigurationManagement.ApplicationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using IXVEVO.Server.LANRAVAN.Logger;
using System.Management;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
	public partial class LANRAVANCore
	{
		/// <summary>
		/// Clone the existing policy as per the featuretype
		/// </summary>
		/// <param name="featureType">One of the supported featuretype from LANRAVAN Feature List</param>
		/// <returns>Returns the result of the clone, FAILED_TO_CLONE_POLICY if an exception occurs</returns>
		public LANRAVANResult ClonePolicy(FeatureType featureType, BaselineConfigurationItem configurationBaseline)
		{
			try
			{
				// The baseline item is handed on as dynamic, so the internal call reads its
				// members at run time and one code path serves both parameter types.
				return this.ClonePolicyInternalCall(featureType, configurationBaseline);
			}
			catch (Exception ex)
			{
				log.Error("Exception occurred", ex);
				return  LANRAVANResult.FAILED_TO_CLONE_POLICY;
			}
		}

		/// <summary>
		/// Clone the existing policy as per the featuretype
		/// </summary>
		/// <param name="featureType">One of the supported featuretype from LANRAVAN Feature List</param>
		/// <returns>Returns the result of the clone, FAILED_TO_CLONE_POLICY if an exception occurs</returns>
		public LANRAVANResult ClonePolicy(FeatureType featureType, ConfigurationBaselineProperties configurationBaselineProperties)
		{
			try
			{
				// Same internal path as the other overload; here the properties object supplies
				// the members that the dynamic parameter reads.
				return this.ClonePolicyInternalCall(featureType, configurationBaselineProperties);
			}
			catch (Exception ex)
			{
				log.Error("Exception occurred", ex);
				return  LANRAVANResult.FAILED_TO_CLONE_POLICY;
			}
		}

		/// <summary>
		/// Internal call for Clone Policy. APIms ClonePolicy() or ClonePolicy CmndLt Argoments as parameter
		/// </summary>
		public LANRAVANResult ClonePolicyInternalCall(FeatureType featureType, dynamic configurationBaseline)
		{

			log.Info(string.Format("Processing the clone plugin request for feature {0}", featureType.ToString()));
			LANRAVANResult result =  LANRAVANResult.SUCCESS;
			ConfigurationItemInfo configurationItemInfo = null;

			// Two checks must pass before properties are read: the lookup must return SUCCESS, and
			// its out value must be non-null. A SUCCESS with null info still ends the call with
			// INVALID_POLICY_NAME.
			result = GetConfigurationItemInfoFromBaseline(featureType, configurationBaseline, out configurationItemInfo);

			if (result != LANRAVANResult.SUCCESS)
			{ return result; }

			if (configurationItemInfo == null)
			{
				log.Error("Invalid policy details. Please send correct policy details.");
				return LANRAVANResult.INVALID_POLICY_NAME;
			}

			Dictionary<string, object> pluginProperties = null;
			result = RetrievePluginProperties(featureType, configurationBaseline, out pluginProperties);
			if (result != LANRAVANResult.SUCCESS)
			{
				return result;
			}

			// Removing these two keys means CreatePolicy gets the source policy's settings without
			// its identifier or version.
			if (pluginProperties.ContainsKey("PolicyGUID"))
			{
				pluginProperties.Remove("PolicyGUID");
			}

			if (pluginProperties.ContainsKey("PolicyVersion"))
			{
				pluginProperties.Remove("PolicyVersion");
			}

			if (pluginProperties == null)
			{
				log.Error("Unable to retrieve plugin properties");
				return  LANRAVANResult.FAILED_TO_CLONE_POLICY;
			}

			// The baseline gets its own copy of the policy: its reference to the item it shares is dropped
			// first, and given back when the copy cannot be made.
			BaselineConfigurationItem baseline = configurationBaseline as BaselineConfigurationItem ?? GetConfigurationBaseline(configurationBaseline);
			RemoveConfigurationItem(baseline, configurationItemInfo);
			result = CreatePolicy(featureType, configurationBaseline, pluginProperties);
			if (result != LANRAVANResult.SUCCESS)
			{
				baseline.RequiredItems.Add(new ConfigurationItemReference(configurationItemInfo.configurationItem.AuthoringScopeId, configurationItemInfo.configurationItem.LogicalName, 0, ConfigurationItemType.OperatingSystem));
				new ConsoleDcmConnection(lanravanSCCM.GetConnectionObject()).StoreNewItem(baseline);
			}

			// Only FAILED_TO_CREATE_POLICY is renamed to FAILED_TO_CLONE_POLICY. Every other code
			// from CreatePolicy, SUCCESS included, is returned unchanged.
			if (result == LANRAVANResult.FAILED_TO_CREATE_POLICY)
				result =  LANRAVANResult.FAILED_TO_CLONE_POLICY;

			return result;
		}

		/// <summary>
		/// Deploy the policy to the given collectionid. APIms DeployPolicy() or DeployPolicy CmndLt Argoments as parameter
		/// </summary>
		/// <returns>Returns the result of the deployment, FAILED_TO_DEPLOY_POLICY if an exception occurs</returns>
		public LANRAVANResult DeployPolicy(BaselineConfigurationItem configurationBaseline, string sCollectionId)
		{
			try
			{
				// Any exception that escapes the internal call becomes FAILED_TO_DEPLOY_POLICY.
				return this.DeployPolicyInternalCall(configurationBaseline, sCollectionId);
			}
			catch (Exception ex)
			{
				log.Error("Exception occurred", ex);
				return  LANRAVANResult.FAILED_TO_DEPLOY_POLICY;
			}
		}

		/// <summary>
		/// Internal call for Deploy Policy. APIms DeployPolicy() or DeployPolicy CmndLt Argoments as parameter
		/// </summary>
		private LANRAVANResult DeployPolicyInternalCall(dynamic configurationBaseline, string sCollectionID)
		{
			LANRAVANResult result =  LANRAVANResult.SUCCESS;
			try
			{
				// A null collection ID is rejected before anything on the site is changed. An
				// empty string is not caught by this check.
				if (sCollectionID == null)
				{
					log.Error("Invalid collection pool");
					return LANRAVANResult.INVALID_COLLECTION_POOL;
				}

				// Hardware inventory is handled first. A non-SUCCESS result stops the deployment
				// before the client agent or client settings are touched.
				result = IdentifyAndDeployHardwareInventory(configurationBaseline, sCollectionID);
				if (result != LANRAVANResult.SUCCESS)
				{
					return result;
				}

				MIKCI myCI = new MIKCI(this.lanravanSCCM);
				if (myCI == null)
				{
					log.Error("Unable to create MIKCI Object");
					return LANRAVANResult.FAILED;
				}


				ComplianceSettingStatus status = ComplianceSettingStatus.ENABLE;
				// Enables the compliance client agent for the site code that lanravanSCCM reports.
				ReturnType returnType = myCI.EnableDisableDCMClientAgent(lanravanSCCM.GetSiteServerCode(), status);
				if (returnType == ReturnType.ERROR)
				{
					log.Error("Unable to enable the compliance client agent");
					return LANRAVANResult.FAILED_TO_ENABLE_COMPLIANCE_CLIENT_SETTINGS;
				}
				// The existence check, the creation and the deployment of the client settings all
				// use this one name, so they stay tied to the same settings object.
				string name = "LANRAVAN CI Deployment";
				bool IsPluginMIKCIDeployed = myCI.CheckForExistenceOfClientSettings(name);
				// New settings are created only when none exist under the name, so repeated
				// deployments reuse the existing ones. An ERROR during creation ends the
				// deployment.
				if (!IsPluginMIKCIDeployed)
				{
					returnType = myCI.CreateCustomClientSettingsForComputerAgent(name);
					if (returnType == ReturnType.ERROR)
					{
						return LANRAVANResult.FAILED_TO_ENABLE_COMPLIANCE_CLIENT_SETTINGS;
					}
				}
				if (sCollectionID != null)
				{
					// The settings are assigned to the collection on every call, including when
					// they already existed.
					returnType = myCI.DeployCustomClientSettings(name, sCollectionID);
					if (returnType == ReturnType.ERROR)
					{
						log.Error("Unable to deploy the custom client settings");
						return LANRAVANResult.FAILED_TO_DEPLOY_COMPLIANCE_CLIENT_SETTINGS;
					}
				}
				if (sCollectionID != null)
				{
					// The baseline is deployed last, once its client-side prerequisites are in
					// place. A failure is logged with the baseline's Name and its code is returned
					// as is.
					result = myCI.DeployPolicy(configurationBaseline, sCollectionID);

					if (result != LANRAVANResult.SUCCESS)
					{
						log.Error(string.Format("Failed to deploy the Configuration Baseline \"{0}\"", configurationBaseline.Name));
						return result;
					}
				}
				log.Info(string.Format("Successfully deployed the Configuration Baseline \"{0}\"", configurationBaseline.Name));
				return LANRAVANResult.SUCCESS;
			}
			catch (Exception ex)
			{
				// Any exception from the steps above is logged with the baseline's Name and
				// reported as FAILED_TO_DEPLOY_POLICY.
				log.Error(string.Format("Failed to deploy the Configuration Baseline \"{0}\"", configurationBaseline.Name), ex);
				return  LANRAVANResult.FAILED_TO_DEPLOY_POLICY;
			}
		}

		/// <summary>
		/// Deploy the policy to the given collectionid. APIms DeployPolicy() or DeployPolicy CmndLt Argoments as parameter
		/// </summary>
		/// <returns>Returns the result of the deployment, FAILED_TO_DEPLOY_POLICY if an exception occurs</returns>
		public LANRAVANResult DeployPolicy(ConfigurationBaselineProperties configurationBaselineProperties, string sCollectionId)
		{
			try
			{
				return this.DeployPolicyInternalCall(configurationBaselineProperties, sCollectionId);
			}
			catch (Exception ex)
			{
				log.Error("Exception occurred", ex);
				return  LANRAVANResult.FAILED_TO_DEPLOY_POLICY;
			}
		}
	}
}
