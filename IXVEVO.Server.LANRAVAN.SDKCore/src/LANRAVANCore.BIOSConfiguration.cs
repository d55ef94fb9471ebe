/*
 * Plain data holders that describe configuration items: a setting is read either through a WMI
 * provider property (WQL) or through discovery and remediation scripts, and a compliance rule
 * pairs an expression operator with an expected value. CIProperty ties one setting to one rule,
 * ConfigurationItemInfo pairs a ConfigurationItem with its name and feature type, and
 * ConfigurationBaselineInfo groups a baseline with a list of such infos. Every constructor here
 * only assigns its arguments to public fields, with no checks, so callers fill and read those
 * fields directly.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using System;
using System.Collections.Generic;
using IXVEVO.Server.LANRAVAN.Common;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    /// <summary>
    /// The three provider fields are stored as given and together name the WMI namespace, class and
    /// property behind this setting.
    /// </summary>
    public class WQLCISetting : CISetting<WQLCISetting>
    {
        public string providerNamespace;
        public string providerClassName;
        public string providerProperty;

        public WQLCISetting(string name, CISettingType settingType, Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.DataType dataType, string providerNamespace,
                                    string providerClassName, string providerProperty)
        {
            this.settingName = name;
            this.settingType = settingType;
            this.dataType = dataType;

            this.providerNamespace = providerNamespace;
            this.providerClassName = providerClassName;
            this.providerProperty = providerProperty;
        }
    }

    /// <summary>
    /// Both script fields hold the script text as passed in, and either may be null.
    /// </summary>
    public class ScriptCISetting : CISetting<ScriptCISetting>
    {
        public string discoveryScriptContents;
        public string remediationScriptContents;

        public ScriptCISetting(string settingName, CISettingType settingType, Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.DataType dataType,
                                            string discoveryScriptContents, string remediationScriptContents)
        {
            this.settingName = settingName;
            this.settingType = settingType;
            this.dataType = dataType;

            this.discoveryScriptContents = discoveryScriptContents;
            this.remediationScriptContents = remediationScriptContents;
        }
    }

    public class CIComplianceRule
    {
        public string complianceName;
        public ExpressionOperator expressionOperator;
        /// <summary>
        /// Typed as object so one rule class can carry an expected value of any setting data type,
        /// with the operator deciding how it is compared.
        /// </summary>
        public object propertyValue;

        public CIComplianceRule(string complianceName, ExpressionOperator expressionOperator, Object propertyValue)
        {
            this.complianceName = complianceName;
            this.expressionOperator = expressionOperator;
            this.propertyValue = propertyValue;
        }

        public CIComplianceRule(Type ruleType, string complianceName, ExpressionOperator expressionOperator, Object propertyValue)
            : this(complianceName, expressionOperator, propertyValue)
        {
        }
    }

    public class CIProperty<T> where T : CISetting<T>
    {
        /// <summary>
        /// Kept as the base type, so read GetCISetting on it to get the concrete setting back as T.
        /// </summary>
        public CISetting<T> ciSetting;
        public CIComplianceRule ciComplianceRule;

        public CIProperty(CISetting<T> ciSetting, CIComplianceRule ciComplianceRule)
        {
            this.ciSetting = ciSetting;
            this.ciComplianceRule = ciComplianceRule;
        }

    }

    public class ConfigurationItemInfo
    {
        public string configurationItemName;
        public String featureType;
        public ConfigurationItem configurationItem;

        public ConfigurationItemInfo(string configurationItemName, String featureType, ConfigurationItem configurationItem)
        {
            this.configurationItemName = configurationItemName;
            this.featureType = featureType;
            this.configurationItem = configurationItem;
        }
    }
    
    public class ConfigurationBaselineInfo
    {
        public BaselineConfigurationItem configurationBaseline;
        /// <summary>
        /// Only the list reference is stored, so items the caller adds to that list afterwards also
        /// show up here.
        /// </summary>
        public List<ConfigurationItemInfo> configurationItemInfoList;

        public ConfigurationBaselineInfo(BaselineConfigurationItem configurationBaseline, List<ConfigurationItemInfo> configurationItemInfoList)
        {
            this.configurationBaseline = configurationBaseline;
            this.configurationItemInfoList = configurationItemInfoList;
        }
    }
}
