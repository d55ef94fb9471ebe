// Stand-in for the site server's desired-configuration (compliance settings) object model and store:
// namespaces Microsoft.ConfigurationManagement.DesiredConfigurationManagement (and .ExpressionOperators),
// Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions and .Rules, and
// Microsoft.ConfigurationManagement.AdminConsole.DesiredConfigurationManagement. The items are plain objects
// that keep what the code reads back; ConsoleDcmConnection keeps them in the in-memory site and lists them as
// SMS_ConfigurationItem (and SMS_ConfigurationBaselineInfo) objects for the site's queries.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.ConfigurationManagement.AdminConsole.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules;

namespace Microsoft.ConfigurationManagement.DesiredConfigurationManagement
{
    public interface IDcmStoreConnection
    {
        void StoreNewItem(ConfigurationItem item);
        ConfigurationItem GetConfigurationItem(string authoringScopeId, string logicalName, int version);
    }

    public enum ConfigurationItemType
    {
        Baseline = 2,
        OperatingSystem = 5
    }

    public class CustomCollection<T> : Collection<T>
    {
    }

    public class ConfigurationItem
    {
        internal ConsoleDcmConnection store;

        public string Name { get; set; }
        public string AuthoringScopeId { get; set; }
        public string LogicalName { get; set; }
        public int Version { get; set; } = 1;
        public ConfigurationItemType Type { get; set; }
        public SettingGroup Settings { get; } = new SettingGroup();
        public CustomCollection<Rule> Rules { get; } = new CustomCollection<Rule>();
        public PlatformApplicabilityConditionRule PlatformApplicabilityCondition { get; set; }
        public string ModelName { get { return AuthoringScopeId + "/" + LogicalName; } }
        public string UniqueID { get { return ModelName + "/" + Version; } }

        public static ConfigurationItem CreateNew(IDcmStoreConnection connection, ConfigurationItemType type)
        {
            ConfigurationItem item = type == ConfigurationItemType.Baseline ? new BaselineConfigurationItem() : new ConfigurationItem();
            item.store = (ConsoleDcmConnection)connection;
            item.Type = type;
            item.AuthoringScopeId = item.store.AuthoringScopeId;
            item.LogicalName = type + "_" + Guid.NewGuid();
            return item;
        }
    }

    public class BaselineConfigurationItem : ConfigurationItem
    {
        public bool ApplicableOnAllOperatingSystems { get; set; }
        public CustomCollection<ConfigurationItemReference> RequiredItems { get; } = new CustomCollection<ConfigurationItemReference>();
        public IEnumerable<ConfigurationItemReference> ConfigurationItemReferences { get { return RequiredItems; } }

        /// <summary>The site's assignments (SMS_BaselineAssignment) of this baseline.</summary>
        public List<BaselineAssignment> Assignments { get { return store == null ? new List<BaselineAssignment>() : store.AssignmentsOf(this); } }
    }

    public class BaselineAssignment
    {
        public string CollectionName { get; set; }
    }

    /// <summary>Names an item by authoring scope and logical name (version 0 is the latest).</summary>
    public class ConfigurationItemReference
    {
        public ConfigurationItemReference(string authoringScopeId, string logicalName, int packageVersion, ConfigurationItemType type)
        {
            AuthoringScopeId = authoringScopeId;
            LogicalName = logicalName;
            PackageVersion = packageVersion;
            Type = type;
        }

        public string AuthoringScopeId { get; }
        public string LogicalName { get; }
        public int PackageVersion { get; }
        public ConfigurationItemType Type { get; }

        public override bool Equals(object obj)
        {
            ConfigurationItemReference other = obj as ConfigurationItemReference;
            return other != null && string.Equals(other.AuthoringScopeId, AuthoringScopeId, StringComparison.OrdinalIgnoreCase)
                && string.Equals(other.LogicalName, LogicalName, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return (AuthoringScopeId + "/" + LogicalName).ToUpperInvariant().GetHashCode();
        }
    }

    public class SettingGroup
    {
        public Collection<SimpleSetting> ChildSimpleSettings { get; } = new Collection<SimpleSetting>();
    }

    public abstract class SimpleSetting
    {
        public string LogicalName { get; set; } = "Setting_" + Guid.NewGuid();
        public string Name { get; set; }
        public DataType SettingDataType { get; set; }
    }

    public enum ConfigurationItemSettingSourceType
    {
        Registry,
        RegistryQueryScriptSetting,
        CustomScript,
        WqlQuery
    }

    public enum ConfigurationItemSettingMethodType
    {
        Value
    }

    public enum RegistryRootKey
    {
        LocalMachine
    }

    public class RegistrySetting : SimpleSetting
    {
        public RegistrySetting(ConfigurationItem configurationItem)
        {
        }

        public RegistryRootKey RootKey { get; set; }
        public string Key { get; set; }
        public bool Is64Bit { get; set; }
        public string ValueName { get; set; }
        public bool CreateMissingPath { get; set; }
        public ConfigurationItemSettingSourceType SourceType { get { return ConfigurationItemSettingSourceType.Registry; } }
    }

    public class WqlQuerySetting : SimpleSetting
    {
        public WqlQuerySetting(ConfigurationItem configurationItem)
        {
        }

        public string WqlClass { get; set; }
        public string WqlNamespace { get; set; }
        public string WqlProperty { get; set; }
    }

    public class ScriptSetting : SimpleSetting
    {
        public ScriptSetting(ConfigurationItem configurationItem)
        {
        }

        public ScriptDefinition DiscoveryScript { get; set; }
        public ScriptDefinition RemediationScript { get; set; }
    }

    public enum ScriptingLanguage
    {
        PowerShell
    }

    public class ScriptDefinition
    {
        public ScriptingLanguage ScriptLanguage { get; set; }
        public string Script { get; set; }
    }

    public class RuleExpression
    {
        public RuleExpression(string ruleId)
        {
        }
    }

    public class OperatingSystemExpression
    {
        public OperatingSystemExpression(ExpressionOperator expressionOperator, CustomCollection<RuleExpression> operands)
        {
        }
    }

    public class PlatformApplicabilityConditionRule
    {
        public PlatformApplicabilityConditionRule(OperatingSystemExpression expression)
        {
        }
    }
}

namespace Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators
{
    public enum ExpressionOperator
    {
        IsEquals,
        OneOf
    }
}

namespace Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions
{
    using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;

    public sealed class DataType
    {
        public static readonly DataType String = new DataType("String");
        public static readonly DataType Int64 = new DataType("Int64");
        private readonly string name;

        private DataType(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public abstract class ExpressionBase
    {
    }

    public class ConstantValue : ExpressionBase
    {
        public ConstantValue(string value, DataType dataType)
        {
            Value = value;
        }

        public ConstantValue(DataType dataType) : this(null, dataType)
        {
        }

        public string Value { get; set; }
    }

    /// <summary>Names the setting (of an item) whose value a rule tests.</summary>
    public class SettingReference : ExpressionBase
    {
        public SettingReference(string authoringScopeId, string logicalName, int version, string settingLogicalName, DataType dataType,
            ConfigurationItemSettingSourceType sourceType, bool isPerUser)
        {
        }

        public ConfigurationItemSettingMethodType MethodType { get; set; }
    }

    public class Expression : ExpressionBase
    {
        public Expression(ExpressionOperator expressionOperator, CustomCollection<ExpressionBase> operands)
        {
            Operands = operands;
        }

        public CustomCollection<ExpressionBase> Operands { get; }
    }
}

namespace Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules
{
    using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;

    public enum NoncomplianceSeverity
    {
        None,
        Warning
    }

    public class Annotation
    {
        public Annotation(string displayName, string description)
        {
        }
    }

    public class Rule
    {
        public Rule(string id, NoncomplianceSeverity severity, Annotation annotation, Expression expression)
        {
            Name = id;
            Expression = expression;
        }

        public string Name { get; set; }
        public Expression Expression { get; }
        public bool MarkRuleNonCompliantWhenSettingIsMissing { get; set; }

        /// <summary>The value the rule compares the setting with (the expression's second operand).</summary>
        public ExpressionBase SecondOperand { get { return Expression != null && Expression.Operands.Count > 1 ? Expression.Operands[1] : null; } }
    }
}

namespace Microsoft.ConfigurationManagement.AdminConsole.DesiredConfigurationManagement
{
    using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;

    /// <summary>Stores configuration items in the connected site and gives them back.</summary>
    public class ConsoleDcmConnection : IDcmStoreConnection
    {
        private readonly Site site;

        public ConsoleDcmConnection(ConnectionManagerBase connection, IResultObject context = null)
        {
            site = ((WqlConnectionManager)connection).Site;
        }

        internal string AuthoringScopeId { get { return "ScopeId_" + site.SiteCode; } }

        public void StoreNewItem(ConfigurationItem item)
        {
            if (string.IsNullOrWhiteSpace(item.Name))
            {
                throw new SmsException("A configuration item needs a name");
            }
            item.store = this;
            lock (site.Gate)
            {
                site.DcmItems[item.ModelName] = item;
            }
            object ciID = site.Find("SMS_ConfigurationItem", "ModelName", item.ModelName)?.Value("CI_ID");
            foreach (string className in item.Type == ConfigurationItemType.Baseline ? new[] { "SMS_ConfigurationItem", "SMS_ConfigurationBaselineInfo" } : new[] { "SMS_ConfigurationItem" })
            {
                WqlResultObject listed = new WqlResultObject(null, className);
                listed.properties["CI_ID"] = ciID;
                listed.properties["CI_UniqueID"] = item.UniqueID;
                listed.properties["ModelName"] = item.ModelName;
                listed.properties["LocalizedDisplayName"] = item.Name;
                listed.properties["CIType_ID"] = (long)item.Type;
                listed.properties["CIVersion"] = (long)item.Version;
                listed.properties["IsLatest"] = true;
                site.Put(listed);
                ciID = listed.Value("CI_ID");
            }
        }

        public ConfigurationItem GetConfigurationItem(string authoringScopeId, string logicalName, int version)
        {
            lock (site.Gate)
            {
                object item;
                return site.DcmItems.TryGetValue(authoringScopeId + "/" + logicalName, out item) ? (ConfigurationItem)item : null;
            }
        }

        internal List<BaselineAssignment> AssignmentsOf(BaselineConfigurationItem baseline)
        {
            object ciID = site.Find("SMS_ConfigurationItem", "ModelName", baseline.ModelName)?.Value("CI_ID");
            lock (site.Gate)
            {
                return site.All("SMS_BaselineAssignment")
                    .Where(a => (a.Value("AssignedCIs") as int[] ?? new int[0]).Any(id => WqlQuery.Compare(id, ciID) == 0))
                    .Select(a => new BaselineAssignment { CollectionName = site.Find("SMS_Collection", "CollectionID", a.Value("TargetCollectionID"))?.Value("Name") as string })
                    .ToList();
            }
        }
    }
}
