/*
 * Wraps the Configuration Manager SDK for compliance settings. It builds configuration items from
 * a LANRAVANPlugin's property dictionary, groups them into baselines, stores them through a
 * ConsoleDcmConnection opened over the WMI connection taken from m_MIKSCCM, and deploys baselines
 * to collections as SMS_BaselineAssignment instances. CreatePolicy leads to one of two private
 * baseline helpers, then to CreateConfigurationItem, CreateSettingAndComplianceRule and
 * CreateComplianceRule. Each compliance rule is named after the plugin's compliance name, so
 * RetrieveConfigurationItemProperty can later read its value back by rule name. Lookups run WQL
 * over SMS_ConfigurationItem through m_MIKSCCM.RunQuery, with quoted literals passed through
 * EscapeWqlValue. A baseline can arrive as a name string, a BaselineConfigurationItem, or a
 * ConfigurationBaselineProperties resolved through its UniqueID, and the branch is chosen by the
 * runtime type name.
 */
using Microsoft.ConfigurationManagement.AdminConsole.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    /// <summary>
    /// Server operations all go through m_MIKSCCM for the connection flag, the WMI connection and
    /// WQL queries. The same wrapper object is also handed to the LANRAVANClientSettings base.
    /// </summary>
    public class MIKCI : LANRAVANClientSettings
    {
        /// <summary>
        /// Static, so a single logger is shared by all instances. Each constructor call reassigns
        /// it from Logger.LogService.GetInstance().
        /// </summary>
        static IXVEVO.Server.LANRAVAN.Logger.ILogger log;
        /// <summary>
        /// Supplies m_bIsConnected, GetConnectionObject and RunQuery. Methods dereference it
        /// without a null check, so it must be set by the constructor.
        /// </summary>
        MIKSCCM m_MIKSCCM;
        /// <summary>
        /// The wrapper is passed to the base constructor and kept in m_MIKSCCM. It is not checked
        /// for null here.
        /// </summary>
        public MIKCI(MIKSCCM lanravanSCCM) : base(lanravanSCCM)
        {
            log = Logger.LogService.GetInstance();
            m_MIKSCCM = lanravanSCCM;
        }

        #region Public Methods
        /// <summary>
        /// Writes the flag into the Flags property of the 'Configuration Management Agent' client
        /// component for the site. Returns CONNECTION_FAILURE when disconnected, SUCCESS after both
        /// writes, or UNEXPECTED_ERROR on an SmsException. Other exception types are not caught
        /// here and reach the caller.
        /// </summary>
        public IXVEVO.Server.LANRAVAN.Common.ReturnType EnableDisableDCMClientAgent(string sSiteCode, ComplianceSettingStatus enableDisableFlag)
        {
            if (m_MIKSCCM.m_bIsConnected == false)
            {
                log.Error("Unable to perform action because no connection found to SCCM server", "EnableDisableDCMClientAgent");
                return IXVEVO.Server.LANRAVAN.Common.ReturnType.CONNECTION_FAILURE;
            }

            // The WMI connection is fetched only after the connection check passes. GetInstance
            // below reads each component object through it.
            ConnectionManagerBase wmiConnection = m_MIKSCCM.GetConnectionObject();

            if (enableDisableFlag == ComplianceSettingStatus.DISABLE)
            {
                log.Info("Disabling the Compliance Settings Client Agent", "EnableDisableDCMClientAgent");
            }
            else
            {
                log.Info("Enabling the Compliance Settings Client Agent", "EnableDisableDCMClientAgent");
            }
            try
            {
                // Updates the FileType 1 and FileType 2 instances of the component. They are
                // separate WMI objects keyed by FileType, so each is fetched and saved on its own.
                // If the second Put throws, the first instance keeps its new value.
                for (int iTempFileType = 1; iTempFileType <= 2; iTempFileType++)
                {
                    // The site code sits inside a quoted key of the object path, so it goes
                    // through EscapeWqlValue. For example, a value containing a quote cannot end
                    // the literal early.
                    IResultObject ciClientComp = wmiConnection.GetInstance(string.Format("SMS_SCI_ClientComp.FileType={0},ItemType='Client Component',SiteCode='{1}',ItemName='Configuration Management Agent'"
                        , iTempFileType, EscapeWqlValue(sSiteCode)));
                    ComplianceSettingStatus statusFlag = enableDisableFlag;
                    // ToString("D") writes the enum's underlying integer as text rather than its
                    // member name. For example, a member whose value is 1 is stored as "1".
                    ciClientComp["Flags"].StringValue = statusFlag.ToString("D"); ;
                    ciClientComp.Put();
                }

                return IXVEVO.Server.LANRAVAN.Common.ReturnType.SUCCESS;
            }
            catch (SmsException ex)
            {
                log.Error("Exception occurred while enabling/disabling configuration management hardware inventory client agent", ex, "EnableDisableDCMClientAgent");
                return IXVEVO.Server.LANRAVAN.Common.ReturnType.UNEXPECTED_ERROR;
            }
        }

        /// <summary>
        /// Builds an OperatingSystem-type configuration item named configurationItemName. It adds
        /// one setting and compliance rule per entry of lanravanPlugin.ciPropertiesDictionary, in
        /// the dictionary's enumeration order, attaches the Windows applicability rule and stores
        /// the item. Returns the in-memory item, or null when disconnected or when any step throws,
        /// including the rethrow from CreateSettingAndComplianceRule.
        /// </summary>
        public ConfigurationItem CreateConfigurationItem(string configurationItemName, LANRAVANPlugin lanravanPlugin)
        {
            log.Info(string.Format("Inside {0} function", System.Reflection.MethodInfo.GetCurrentMethod().Name), "CreateConfigurationItem");
            if (m_MIKSCCM.m_bIsConnected == false)
            {
                log.Error("Unable to perform action because no connection found to SCCM server", "CreateConfigurationItem");
                return null;
            }
            ConnectionManagerBase wmiConnection = m_MIKSCCM.GetConnectionObject();
            ConfigurationItem configurationItem = null;
            try
            {
                // The item is created against this connection and later stored through the same
                // connection.
                IDcmStoreConnection connection = new ConsoleDcmConnection(wmiConnection);
                configurationItem = ConfigurationItem.CreateNew(connection, ConfigurationItemType.OperatingSystem);
                configurationItem.Name = configurationItemName;
                foreach (KeyValuePair<string, object> settingPair in lanravanPlugin.ciPropertiesDictionary)
                {
                    CreateSettingAndComplianceRule(ref configurationItem, settingPair);
                }
                // Set before StoreNewItem so the saved item already carries its platform
                // applicability condition.
                PlatformApplicabilityConditionRule platformApplicabilityConditionRule = GeneratePlatformApplicabilityConditionRule();
                configurationItem.PlatformApplicabilityCondition = platformApplicabilityConditionRule;
                // After storing, callers reference the returned item by its AuthoringScopeId and
                // LogicalName.
                connection.StoreNewItem(configurationItem);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex, "CreateConfigurationItem");
                return null;
            }
            return configurationItem;
        }

        /// <summary>
        /// Turns one dictionary entry into a simple setting plus its rule. settingPair is the boxed
        /// KeyValuePair, so dynamic is used to reach Value. The branch is picked by the runtime
        /// type name of Value.ciSetting. Any name other than WQLCISetting or ScriptCISetting adds
        /// nothing and returns without logging. Exceptions are logged and rethrown, so the caller's
        /// catch decides the outcome.
        /// </summary>
        private void CreateSettingAndComplianceRule(ref ConfigurationItem configurationItem, object settingPair)
        {
            try
            {
                // Value must expose a ciSetting member. Otherwise the dynamic access throws a
                // RuntimeBinderException, which the catch logs and rethrows.
                Type simpleSettingType = ((dynamic)settingPair).Value.ciSetting.GetType();
                if (simpleSettingType.Name.Equals("WQLCISetting"))
                {
                    // The cast requires Value to really be CIProperty<WQLCISetting>. A different
                    // generic argument throws InvalidCastException even though the type name
                    // matched.
                    CIProperty<WQLCISetting> ciProperty = ((CIProperty<WQLCISetting>)(((dynamic)settingPair).Value));
                    WQLCISetting wqlCISetting = (WQLCISetting)ciProperty.ciSetting;
                    CIComplianceRule ciComplianceRule = ciProperty.ciComplianceRule;

                    // The setting reads one property of a WMI class on the client. The class,
                    // namespace, property, data type and name come unchanged from the plugin's
                    // WQLCISetting.
                    WqlQuerySetting wqlQuerySetting = new WqlQuerySetting(configurationItem);
                    wqlQuerySetting.SettingDataType = wqlCISetting.dataType;
                    wqlQuerySetting.WqlClass = wqlCISetting.providerClassName;
                    wqlQuerySetting.WqlNamespace = wqlCISetting.providerNamespace;
                    wqlQuerySetting.WqlProperty = wqlCISetting.providerProperty;
                    wqlQuerySetting.Name = wqlCISetting.settingName;
                    // The setting is added before its rule is built. If the rule comes back null,
                    // the method returns with the setting still in the item and no rule for it.
                    configurationItem.Settings.ChildSimpleSettings.Add(wqlQuerySetting);

                    Rule rule = CreateComplianceRule(configurationItem, wqlQuerySetting, ciProperty);
                    if (rule == null)
                    {
                        log.Error("Unable to create compliance rule", "CreateSettingAndComplianceRule");
                        return;
                    }
                    configurationItem.Rules.Add(rule);
                }
                else if (simpleSettingType.Name.Equals("ScriptCISetting"))
                {
                    CIProperty<ScriptCISetting> ciProperty = ((CIProperty<ScriptCISetting>)(((dynamic)settingPair).Value));
                    ScriptCISetting scriptCISetting = (ScriptCISetting)ciProperty.ciSetting;
                    CIComplianceRule ciComplianceRule = ciProperty.ciComplianceRule;

                    // A script setting carries a discovery script and a remediation script. Both
                    // are tagged as PowerShell and take the plugin's script text as given.
                    ScriptSetting scriptSetting = new ScriptSetting(configurationItem);
                    scriptSetting.SettingDataType = scriptCISetting.dataType;
                    scriptSetting.Name = scriptCISetting.settingName;
                    ScriptDefinition discoveryScriptDefinition = new ScriptDefinition();
                    discoveryScriptDefinition.ScriptLanguage = ScriptingLanguage.PowerShell;
                    discoveryScriptDefinition.Script = scriptCISetting.discoveryScriptContents;
                    scriptSetting.DiscoveryScript = discoveryScriptDefinition;

                    ScriptDefinition remediationScriptDefinition = new ScriptDefinition();
                    remediationScriptDefinition.ScriptLanguage = ScriptingLanguage.PowerShell;
                    remediationScriptDefinition.Script = scriptCISetting.remediationScriptContents;
                    scriptSetting.RemediationScript = remediationScriptDefinition;

                    // As in the WQL branch, the setting is already in the item when the rule is
                    // requested.
                    configurationItem.Settings.ChildSimpleSettings.Add(scriptSetting);

                    Rule rule = CreateComplianceRule(configurationItem, scriptSetting, ciProperty);
                    if (rule == null)
                    {
                        log.Error("Unable to create compliance rule", "CreateSettingAndComplianceRule");
                        return;
                    }
                    configurationItem.Rules.Add(rule);
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex, "CreateSettingAndComplianceRule");
                throw;
            }
        }

        /// <summary>
        /// Builds a rule that compares the setting's discovered value with a string constant using
        /// the plugin's operator. The first operand is a SettingReference to the new setting, the
        /// second a ConstantValue from the plugin's compliance rule. It dispatches on the same
        /// ciSetting type name as the caller; the branches differ only in the source type (WqlQuery
        /// or CustomScript). Any other type returns null.
        /// </summary>
        private Rule CreateComplianceRule(ConfigurationItem configurationItem, SimpleSetting setting, dynamic ciProperty)
        {
            Annotation annotation;
            CIComplianceRule ciComplianceRule = null;
            SettingReference settingReference = null;
            Type ciPropertyType = ((dynamic)ciProperty).ciSetting.GetType();
            if (ciPropertyType.Name.Equals("WQLCISetting"))
            {
                CIProperty<WQLCISetting> ciWQLProperty = ciProperty;
                WQLCISetting wqlCISetting = (WQLCISetting)ciWQLProperty.ciSetting;
                // The annotation shows the setting name and gets "ID-" plus a fresh GUID as its
                // description, so no two rules share one.
                annotation = new Annotation(wqlCISetting.settingName, string.Format("ID-{0}", Guid.NewGuid().ToString()));
                ciComplianceRule = ciWQLProperty.ciComplianceRule;
                // Points at this item's authoring scope, logical name and version plus the
                // setting's logical name. It is typed String whatever the setting's own data type
                // is, matching the string constant it is compared with.
                settingReference = new SettingReference(configurationItem.AuthoringScopeId, configurationItem.LogicalName,
                configurationItem.Version, setting.LogicalName, Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.DataType.String,
                ConfigurationItemSettingSourceType.WqlQuery, true);
            }
            else if (ciPropertyType.Name.Equals("ScriptCISetting"))
            {
                CIProperty<ScriptCISetting> ciScriptProperty = ciProperty;
                ScriptCISetting scriptCISetting = (ScriptCISetting)ciScriptProperty.ciSetting;
                annotation = new Annotation(scriptCISetting.settingName, string.Format("ID-{0}", Guid.NewGuid().ToString()));
                ciComplianceRule = ciScriptProperty.ciComplianceRule;
                settingReference = new SettingReference(configurationItem.AuthoringScopeId, configurationItem.LogicalName,
                configurationItem.Version, setting.LogicalName, Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.DataType.String,
                ConfigurationItemSettingSourceType.CustomScript, true);
            }
            else
            {
                return null;
            }


            // The expected value is always compared as text. For example, a propertyValue of 5
            // becomes the string "5".
            string expressionOperandValue = string.Format("{0}", ciComplianceRule.propertyValue); ;

            ConstantValue constantValue = new ConstantValue(Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.DataType.String);
            constantValue.Value = expressionOperandValue;
            ExpressionOperator expressionOperator = ciComplianceRule.expressionOperator;
            // Operand order matters. Both retrieval methods read the constant back as the rule's
            // SecondOperand, so the SettingReference must stay first.
            CustomCollection<ExpressionBase> operands = new CustomCollection<ExpressionBase>();
            operands.Add(settingReference);
            operands.Add(constantValue);

            Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.Expression expression = new Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.Expression(expressionOperator, operands);
            // The constructor gets a fresh Rule_<guid> value, and Name is then set to
            // complianceName. That name is what the retrieval methods match. For example, a rule
            // whose complianceName is FeatureType is the one GetAllConfigurationItemsFromBaseline
            // reads.
            string ruleName = string.Format("Rule_{0}", Guid.NewGuid().ToString());
            Rule rule = new Rule(ruleName, NoncomplianceSeverity.Warning, annotation, expression);
            rule.Name = ciComplianceRule.complianceName;
            // A client on which the setting is not found counts as noncompliant. Severity is fixed
            // at Warning for every rule built here.
            rule.MarkRuleNonCompliantWhenSettingIsMissing = true;
            return rule;
        }

        /// <summary>
        /// Creates a new baseline and a new configuration item, then stores the baseline with a
        /// reference to the item. The item is stored first, inside CreateConfigurationItem, and the
        /// baseline last. If the item cannot be created, reading AuthoringScopeId on the null
        /// result throws, and the catch returns FAILED before any baseline is stored.
        /// </summary>
        private LANRAVANResult CreateConfigurationBaselineAndConfigurationItem(string configurationBaselineName, string configurationItemName, LANRAVANPlugin lanravanPlugin)
        {
            log.Info(string.Format("Inside {0} function", System.Reflection.MethodInfo.GetCurrentMethod().Name), "CreateConfigurationBaselineAndConfigurationItem");
            if (m_MIKSCCM.m_bIsConnected == false)
            {
                log.Error("Unable to perform action because no connection found to SCCM server", "CreateConfigurationBaselineAndConfigurationItem");
                return LANRAVANResult.FAILED_TO_CONNECT_WITH_SCCM_SERVER;
            }
            ConnectionManagerBase wmiConnection = m_MIKSCCM.GetConnectionObject();

            try
            {
                IDcmStoreConnection connection = new ConsoleDcmConnection(wmiConnection);
                BaselineConfigurationItem configurationBaseline = (BaselineConfigurationItem)ConfigurationItem.CreateNew(connection, ConfigurationItemType.Baseline);
                configurationBaseline.Name = configurationBaselineName;
                // The baseline itself is marked for all operating systems. Each item it references
                // carries its own Windows applicability rule.
                configurationBaseline.ApplicableOnAllOperatingSystems = true;

                ConfigurationItem configurationItem = CreateConfigurationItem(configurationItemName, lanravanPlugin);

                // The reference uses package version 0 and the OperatingSystem type, the same type
                // CreateConfigurationItem gives the item.
                ConfigurationItemReference configurationItemReference = new ConfigurationItemReference(
                                            configurationItem.AuthoringScopeId, configurationItem.LogicalName, 0, ConfigurationItemType.OperatingSystem);

                configurationBaseline.RequiredItems.Add(configurationItemReference);
                connection.StoreNewItem(configurationBaseline);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex, "CreateConfigurationBaselineAndConfigurationItem");
                return LANRAVANResult.FAILED;
            }
            return LANRAVANResult.SUCCESS;
        }

        /// <summary>
        /// Adds a newly created configuration item to an existing baseline and stores the baseline
        /// again through StoreNewItem. The baseline object is changed in place, so the caller's
        /// instance also holds the new reference even when storing fails afterwards.
        /// </summary>
        private LANRAVANResult GetConfigurationBaselineAndCreateConfigurationItem(BaselineConfigurationItem configurationBaseline, string configurationItemName, LANRAVANPlugin lanravanPlugin)
        {
            log.Info(string.Format("Inside {0} function", System.Reflection.MethodInfo.GetCurrentMethod().Name), "GetConfigurationBaselineAndCreateConfigurationItem");
            if (m_MIKSCCM.m_bIsConnected == false)
            {
                log.Error("Unable to perform action because no connection found to SCCM server", "GetConfigurationBaselineAndCreateConfigurationItem");
                return LANRAVANResult.FAILED_TO_CONNECT_WITH_SCCM_SERVER;
            }
            ConnectionManagerBase wmiConnection = m_MIKSCCM.GetConnectionObject();
            try
            {
                IDcmStoreConnection connection = new ConsoleDcmConnection(wmiConnection);
                ConfigurationItem configurationItem = CreateConfigurationItem(configurationItemName, lanravanPlugin);
                ConfigurationItemReference configurationItemReference = new ConfigurationItemReference(
                                            configurationItem.AuthoringScopeId, configurationItem.LogicalName, 0, ConfigurationItemType.OperatingSystem);

                configurationBaseline.RequiredItems.Add(configurationItemReference);
                // StoreNewItem is used on a baseline that already exists, writing it back with the
                // added reference.
                connection.StoreNewItem(configurationBaseline);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex, "GetConfigurationBaselineAndCreateConfigurationItem");
                return LANRAVANResult.FAILED;
            }
            return LANRAVANResult.SUCCESS;
        }

        /// <summary>
        /// Deploys a baseline to a collection by creating an SMS_BaselineAssignment. A name string
        /// is looked up by display name only; a BaselineConfigurationItem is looked up by name and
        /// ModelName; any other type returns INVALID_BASELINE_NAME. Only SmsException is caught
        /// around the instance creation, so other exceptions propagate.
        /// </summary>
        public LANRAVANResult AssignConfigurationBaseline(dynamic configurationBaseline, string sCollectionID)
        {
            log.Info(string.Format("Inside {0} function", System.Reflection.MethodInfo.GetCurrentMethod().Name), "AssignConfigurationBaseline");
            if (m_MIKSCCM.m_bIsConnected == false)
            {
                log.Error("Unable to perform action because no connection found to SCCM server", "AssignConfigurationBaseline");
                return LANRAVANResult.FAILED_TO_CONNECT_WITH_SCCM_SERVER;
            }
            ConnectionManagerBase wmiConnection = m_MIKSCCM.GetConnectionObject();
            string assignmentName = null;
            int configurationItemID = 0;
            // configurationBaseline must not be null. Calling GetType on a null dynamic throws
            // before the else branch can report it.
            Type objectType = ((dynamic)configurationBaseline).GetType();
            if (objectType.Name.Equals("String"))
            {
                // The baseline's display name also becomes the assignment name. DeployPolicy
                // relies on this when it checks for an existing assignment.
                assignmentName = configurationBaseline;
                configurationItemID = GetConfigurationItemID(assignmentName);
            }
            else if (objectType.Name.Equals("BaselineConfigurationItem"))
            {
                assignmentName = ((dynamic)configurationBaseline).Name;
                configurationItemID = GetConfigurationItemID(assignmentName, ((dynamic)configurationBaseline).ModelName);
            }
            else {
                log.Error("Invalid Configuration Baseline passed as a parameter", "AssignConfigurationBaseline");
                return LANRAVANResult.INVALID_BASELINE_NAME;
            }

            // 0 is the not-found value of both GetConfigurationItemID overloads. It covers no
            // match, a failed query and a lost connection.
            if (configurationItemID == 0)
            {
                log.Error("Unable to retrieve the configuration baseline's ID", "AssignConfigurationBaseline");
                return LANRAVANResult.FAILED;
            }
            // The assignment carries exactly one CI, the baseline's own CI_ID.
            int[] assignedCIs = { configurationItemID };

            try
            {
                // CreateInstance only builds the object locally; nothing exists on the server
                // until Put below.
                IResultObject newAssignment = wmiConnection.CreateInstance("SMS_BaselineAssignment");


                // values allowed for Desired Config Type
                // None = 0,
                // NonCompliant = 1,
                // Remediate = 2

                // values allowed for assignment actions
                // Add = 4,
                // Remove = 3,
                // NoChange = 1

                newAssignment["ApplyToSubTargets"].BooleanValue = false;
                newAssignment["AssignmentAction"].IntegerValue = 2;
                newAssignment["AssignmentName"].StringValue = assignmentName;
                newAssignment["AssignmentDescription"].StringValue = "LANRAVAN CI Deployment";
                newAssignment["DesiredConfigType"].IntegerValue = 1;
                newAssignment["DPLocality"].IntegerValue = 80;
                newAssignment["EvaluationSchedule"].StringValue = "0001200000100008";
                newAssignment["LogComplianceToWinEvent"].BooleanValue = true;
                newAssignment["NotifyUser"].BooleanValue = true;
                newAssignment["SendDetailedNonComplianceStatus"].BooleanValue = true;
                // StartTime is the current local time in DMTF format, consistent with UseGMTTimes
                // being false below.
                newAssignment["StartTime"].StringValue = ManagementDateTimeConverter.ToDmtfDateTime(System.DateTime.Now);
                newAssignment["SuppressReboot"].IntegerValue = 0;
                // sCollectionID is written as given. DeployPolicy checks for an assignment with
                // the same name and collection before calling here, but direct callers get no such
                // check.
                newAssignment["TargetCollectionID"].StringValue = sCollectionID;
                newAssignment["AssignedCIs"].IntegerArrayValue = assignedCIs;
                newAssignment["UseGMTTimes"].BooleanValue = false;
                newAssignment["EnforcementEnabled"].BooleanValue = true;
                newAssignment["Enabled"].BooleanValue = true;
                newAssignment["OverrideServiceWindows"].BooleanValue = true;

                newAssignment.Put();
            }
            catch (SmsException ex)
            {
                log.Error("Failed to create new assignment", ex, "AssignConfigurationBaseline");
                return LANRAVANResult.FAILED;
            }

            return LANRAVANResult.SUCCESS;
        }

        /// <summary>
        /// Creates and stores an empty baseline and returns it through the ref parameter. That
        /// parameter is assigned only after StoreNewItem succeeds, so on failure the caller's
        /// variable keeps its previous value.
        /// </summary>
        public LANRAVANResult CreateConfigurationBaseline(string configurationBaselineName, ref BaselineConfigurationItem baselineConfigurationItem)
        {
            log.Info(string.Format("Inside {0} function", System.Reflection.MethodInfo.GetCurrentMethod().Name), "CreateConfigurationBaseline");
            if (m_MIKSCCM.m_bIsConnected == false)
            {
                log.Error("Unable to perform action because no connection found to SCCM server", "CreateConfigurationBaseline");
                return LANRAVANResult.FAILED_TO_CONNECT_WITH_SCCM_SERVER;
            }
            ConnectionManagerBase wmiConnection = m_MIKSCCM.GetConnectionObject();
            try
            {
                IDcmStoreConnection connection = new ConsoleDcmConnection(wmiConnection);
                BaselineConfigurationItem configurationBaseline = (BaselineConfigurationItem)ConfigurationItem.CreateNew(connection, ConfigurationItemType.Baseline);
                configurationBaseline.Name = configurationBaselineName;
                configurationBaseline.ApplicableOnAllOperatingSystems = true;

                connection.StoreNewItem(configurationBaseline);
                baselineConfigurationItem = configurationBaseline;
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex, "CreateConfigurationBaseline");
                return LANRAVANResult.FAILED;
            }

            return LANRAVANResult.SUCCESS;
        }

        /// <summary>
        /// Adds a configuration item for the plugin to a baseline. A string names a new baseline to
        /// create along with the item. A BaselineConfigurationItem, or a
        /// ConfigurationBaselineProperties resolved to one, gets the item added, but only when none
        /// of its items already has the plugin's feature type. Anything else returns
        /// INVALID_BASELINE_NAME.
        /// </summary>
        public LANRAVANResult CreatePolicy(dynamic configurationBaseline, string configurationItemName, LANRAVANPlugin lanravanPlugin)
        {
            log.Info(string.Format("Inside {0} function", System.Reflection.MethodInfo.GetCurrentMethod().Name), "CreatePolicy");
            LANRAVANResult ret = LANRAVANResult.SUCCESS;
            if (m_MIKSCCM.m_bIsConnected == false)
            {
                log.Error("Unable to perform action because no connection found to SCCM server", "CreatePolicy");
                return LANRAVANResult.FAILED_TO_CONNECT_WITH_SCCM_SERVER;
            }

            Type bindingObject = ((dynamic)configurationBaseline).GetType();

            if (bindingObject.Name.Equals("ConfigurationBaselineProperties"))
            {
                // UniqueID is split at '/' into authoring scope and logical name; for example
                // "ScopeA/LogicalB" gives "ScopeA" and "LogicalB". It must contain a '/', or index
                // 1 throws, and this block is not inside a try.
                string cbAuthScopeName = ((string)((dynamic)configurationBaseline).UniqueID).Split(new char[] { '/' })[0];
                string cbLogicalName = ((string)((dynamic)configurationBaseline).UniqueID).Split(new char[] { '/' })[1];
                configurationBaseline = GetConfigurationItem(cbAuthScopeName, cbLogicalName, 0);
                // The type is read again so the checks below see the resolved item. If the lookup
                // returned null, GetType on the null dynamic throws.
                bindingObject = ((dynamic)configurationBaseline).GetType();
            }

            if (bindingObject.Name.Equals("BaselineConfigurationItem"))
            {
                ConfigurationItemInfo ciPolicy = null;
                // The return code is not checked; only ciPolicy matters. It stays null both when
                // no item with the plugin's feature type exists and when the lookup itself fails.
                GetSpecificConfigurationItemFromBaseline(lanravanPlugin, configurationBaseline, out ciPolicy);
                if (ciPolicy != null)
                {
                    log.Error(string.Format("A configuration item with feature type '{0}' is already added to the baseline. Please choose a different baseline", lanravanPlugin.featureType.ToString()), "CreatePolicy");
                    return LANRAVANResult.SAME_FEATURE_TYPE_POLICY_ALREADY_EXISTS;
                }
            }

            //configurationBaseline.Name as the configuration item name
            if (bindingObject.Name.Equals("String"))
            {
                // The string names a new baseline, which is created together with the plugin's
                // item.
                ret = CreateConfigurationBaselineAndConfigurationItem(configurationBaseline, configurationItemName, lanravanPlugin);
            }
            // baselineConfigurationItem as the configuration item name
            else if (bindingObject.Name.Equals("BaselineConfigurationItem"))
            {
                // Reached only after the duplicate feature-type check above found nothing.
                ret = GetConfigurationBaselineAndCreateConfigurationItem(configurationBaseline, configurationItemName, lanravanPlugin);
            }
            else
            {
                log.Error("Invalid Configuration Baseline passed as a parameter", "CreatePolicy");
                ret = LANRAVANResult.INVALID_BASELINE_NAME;
            }
            return ret;
        }

        /// <summary>
        /// Rebuilds the settings and rules of an existing configuration item from
        /// lanravanPlugin.ciPropertiesDictionary and stores it. Returns FAILED when the DCM
        /// connection cannot be opened, and FAILED_TO_MODIFY_POLICY when rebuilding or storing
        /// throws.
        /// </summary>
        public LANRAVANResult ModifyPolicy(object configurationBaseline, ConfigurationItemInfo configurationItemInfo, Dictionary<string, object> pluginPropertiesDictionary, LANRAVANPlugin lanravanPlugin)
        {
            log.Info(string.Format("Inside {0} function", System.Reflection.MethodInfo.GetCurrentMethod().Name), "ModifyPolicy");
            // ret moves from SUCCESS to UNEXPECTED_ERROR only in the catch below, and is then
            // mapped to FAILED_TO_MODIFY_POLICY.
            IXVEVO.Server.LANRAVAN.Common.ReturnType ret = IXVEVO.Server.LANRAVAN.Common.ReturnType.SUCCESS;
            if (m_MIKSCCM.m_bIsConnected == false)
            {
                log.Error("Unable to perform action because no connection found to SCCM server", "ModifyPolicy");
                return LANRAVANResult.FAILED_TO_CONNECT_WITH_SCCM_SERVER;
            }
            Type bindingObject = ((dynamic)configurationBaseline).GetType();

            if (bindingObject.Name.Equals("ConfigurationBaselineProperties"))
            {
                string cbAuthScopeName = ((string)((dynamic)configurationBaseline).UniqueID).Split(new char[] { '/' })[0];
                string cbLogicalName = ((string)((dynamic)configurationBaseline).UniqueID).Split(new char[] { '/' })[1];
                configurationBaseline = GetConfigurationItem(cbAuthScopeName, cbLogicalName, 0);
                bindingObject = ((dynamic)configurationBaseline).GetType();
            }

            ConnectionManagerBase wmiConnection = m_MIKSCCM.GetConnectionObject();
            IDcmStoreConnection connection = null;
            try
            {
                // The connection is built in its own try so a failure returns FAILED before the
                // item is cleared.
                connection = new ConsoleDcmConnection(wmiConnection);
            }
            catch (Exception)
            {
                log.Error("Unable to create DCM Connection", "ModifyPolicy");
                return LANRAVANResult.FAILED;
            }

            // configurationItemInfo must not be null, and its item is edited in place. The clears
            // run before the try, so if rebuilding throws, the in-memory item keeps only the
            // entries rebuilt before the failure.
            ConfigurationItem configurationItem = configurationItemInfo.configurationItem;
            Collection<SimpleSetting> simpleSettings = configurationItem.Settings.ChildSimpleSettings;
            CustomCollection<Rule> rules = configurationItem.Rules;
            // Both lists are emptied so the stored item holds exactly the plugin's current
            // entries, not old and new ones together.
            rules.Clear();
            simpleSettings.Clear();
            try
            {
                foreach (KeyValuePair<string, object> settingPair in lanravanPlugin.ciPropertiesDictionary)
                {
                    CreateSettingAndComplianceRule(ref configurationItem, settingPair);
                }
                connection.StoreNewItem(configurationItem);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex, "ModifyPolicy");
                ret = IXVEVO.Server.LANRAVAN.Common.ReturnType.UNEXPECTED_ERROR;
            }

            if (ret == IXVEVO.Server.LANRAVAN.Common.ReturnType.UNEXPECTED_ERROR)
            {
                log.Error("Error occurred while creating Configuration Baseline/Configuration Item", "ModifyPolicy");
                return LANRAVANResult.FAILED_TO_MODIFY_POLICY;
            }
            return LANRAVANResult.SUCCESS;
        }

        /// <summary>
        /// Deploys a baseline to a collection unless an assignment with the same name and
        /// collection already exists. The baseline may be a name string, a
        /// BaselineConfigurationItem, or a ConfigurationBaselineProperties resolved through its
        /// UniqueID. Its name serves as the assignment name, both for the existence check and
        /// inside AssignConfigurationBaseline.
        /// </summary>
        public LANRAVANResult DeployPolicy(dynamic configurationBaseline, string sCollectionID)
        {
            log.Info(string.Format("Inside {0} function", System.Reflection.MethodInfo.GetCurrentMethod().Name), "DeployPolicy");
            if (m_MIKSCCM.m_bIsConnected == false)
            {
                log.Error("Unable to perform action because no connection found to SCCM server", "DeployPolicy");
                return LANRAVANResult.FAILED_TO_CONNECT_WITH_SCCM_SERVER;
            }
            string assignmentName = null;
            Type bindingObject = ((dynamic)configurationBaseline).GetType();
            if (bindingObject.Name.Equals("ConfigurationBaselineProperties"))
            {
                string cbAuthScopeName = ((string)((dynamic)configurationBaseline).UniqueID).Split(new char[] { '/' })[0];
                string cbLogicalName = ((string)((dynamic)configurationBaseline).UniqueID).Split(new char[] { '/' })[1];
                configurationBaseline = GetConfigurationItem(cbAuthScopeName, cbLogicalName, 0);
                bindingObject = ((dynamic)configurationBaseline).GetType();
            }
            if (bindingObject.Name.Equals("String"))
            {
                // A string is used as the name directly, with no check that such a baseline
                // exists. AssignConfigurationBaseline's ID lookup then returns FAILED for a
                // missing one.
                assignmentName = (string)configurationBaseline;
            }
            else if (bindingObject.Name.Equals("BaselineConfigurationItem"))
            {
                assignmentName = ((dynamic)configurationBaseline).Name;
            }
            else
            {
                log.Error("Invalid Configuration Baseline passed as a parameter", "DeployPolicy");
                return LANRAVANResult.INVALID_BASELINE_NAME;
            }

            try
            {
                // Both literals are escaped; for example, a name a'b appears as a\'b inside the
                // quotes.
                string query = string.Format("select * from SMS_BaselineAssignment where AssignmentName = '{0}' and TargetCollectionID = '{1}'", EscapeWqlValue(assignmentName), EscapeWqlValue(sCollectionID));
                IResultObject result = m_MIKSCCM.RunQuery(query);
                // Any row returns SUCCESS at once, and zero rows fall through to create the
                // assignment.
                foreach (IResultObject baselineAssignment in result)
                {
                    // To ensure once the Configuration Baseline is deployed on a machine, it is not redeployed every time PatchSetup is ran.
                    return LANRAVANResult.SUCCESS;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex, "DeployPolicy");
                return LANRAVANResult.FAILED;
            }

            // The resolved object is passed on. A ConfigurationBaselineProperties argument
            // therefore arrives as a BaselineConfigurationItem and is looked up by name and
            // ModelName.
            LANRAVANResult retResult = AssignConfigurationBaseline(configurationBaseline, sCollectionID);

            // Both paths return retResult; the branch only adds a log line.
            if (retResult != LANRAVANResult.SUCCESS)
            {
                log.Error("Error occurred while assigning Configuration Baseline", "DeployPolicy");
                return retResult;
            }
            return retResult;
        }

        /// <summary>
        /// Returns the CI_ID of the first SMS_ConfigurationItem whose LocalizedDisplayName matches.
        /// Returns 0 when disconnected, when the query throws, or when nothing matches. With
        /// several matches, the first row in the query result wins.
        /// </summary>
        public int GetConfigurationItemID(string configurationItemName)
        {
            log.Info(string.Format("Inside {0} function", System.Reflection.MethodInfo.GetCurrentMethod().Name), "GetConfigurationItemID");
            if (m_MIKSCCM.m_bIsConnected == false)
            {
                log.Error("Unable to perform action because no connection found to SCCM server", "GetConfigurationItemID");
                return 0;
            }
            IResultObject result;
            try
            {
                string query = string.Format("select * from SMS_ConfigurationItem where LocalizedDisplayName = '{0}'", EscapeWqlValue(configurationItemName));
                result = m_MIKSCCM.RunQuery(query);
            }
            catch (Exception)
            {
                return 0;
            }
            // The loop returns on its first row, so at most one result is read.
            foreach (IResultObject itemClass in result)
            {
                return itemClass["CI_ID"].IntegerValue;
            }
            return 0;
        }

        /// <summary>
        /// Works like the one-argument overload but also requires ModelName to match. This
        /// separates objects that share a display name.
        /// </summary>
        public int GetConfigurationItemID(string configurationItemName, string modelName)
        {
            log.Info(string.Format("Inside {0} function", System.Reflection.MethodInfo.GetCurrentMethod().Name), "GetConfigurationItemID");
            if (m_MIKSCCM.m_bIsConnected == false)
            {
                log.Error("Unable to perform action because no connection found to SCCM server", "GetConfigurationItemID");
                return 0;
            }
            IResultObject result;
            try
            {
                string query = string.Format("select * from SMS_ConfigurationItem where LocalizedDisplayName = '{0}' and ModelName = '{1}'", EscapeWqlValue(configurationItemName), EscapeWqlValue(modelName));
                result = m_MIKSCCM.RunQuery(query);
            }
            catch (Exception)
            {
                return 0;
            }
            foreach (IResultObject itemClass in result)
            {
                return itemClass["CI_ID"].IntegerValue;
            }
            return 0;
        }

        /// <summary>
        /// Gets the first configuration item (or configuration baseline) with the given name as a IResultObject
        /// </summary>
        /// <param name="configurationItemName"></param>
        /// <param name="isBaseline"></param>
        /// <returns></returns>
        public IResultObject GetConfigurationItemByName(string configurationItemName, bool isBaseline = false)
        {
            // Returns the first matching row rather than a loaded ConfigurationItem. Returns null
            // when disconnected, when the query throws, or when nothing matches.
            log.Info(string.Format("Inside {0} function", System.Reflection.MethodInfo.GetCurrentMethod().Name), "GetConfigurationItemByName");
            if (m_MIKSCCM.m_bIsConnected == false)
            {
                log.Error("Unable to perform action because no connection found to SCCM server", "GetConfigurationItemByName");
                return null;
            }
            string query;
            // isBaseline adds the CIType_ID = 2 filter, the same one GetAllConfigurationBaselines
            // uses to list baselines.
            if (isBaseline == false)
            {
                query = string.Format("select * from SMS_ConfigurationItem where LocalizedDisplayName = '{0}'", EscapeWqlValue(configurationItemName));
            }
            else
            {
                query = string.Format("select * from SMS_ConfigurationItem where LocalizedDisplayName = '{0}' and CIType_ID = 2", EscapeWqlValue(configurationItemName));
            }
            IResultObject result = null;

            try
            {
                result = m_MIKSCCM.RunQuery(query);
            }
            catch (Exception)
            {
                return null;
            }
            // Reading rows is guarded separately from running the query. An exception while
            // iterating is logged and returns null. An empty result logs the same message and also
            // returns null.
            try
            {
                foreach (IResultObject itemClass in result)
                {
                    return itemClass;
                }
            }
            catch (Exception)
            {
                log.Error(string.Format("Unable to retrieve the configuration item with name = '{0}]", configurationItemName), "GetConfigurationItemByName");
                return null;
            }
            log.Error(string.Format("Unable to retrieve the configuration item with name = '{0}]", configurationItemName), "GetConfigurationItemByName");
            return null;

        }

        /// <summary>
        /// Generates PlatformApplicabilityConditionRule object (used by platform applicability for specifying that the configuration baseline applies
        /// on all windows client/server operating system)
        /// </summary>
        /// <returns></returns>
        private PlatformApplicabilityConditionRule GeneratePlatformApplicabilityConditionRule()
        {
            // OneOf with a single rule expression means the condition holds when the client's
            // operating system matches that one expression. A new rule object is built on every
            // call.
            log.Info(string.Format("Inside {0} function", System.Reflection.MethodInfo.GetCurrentMethod().Name), "GeneratePlatformApplicabilityConditionRule");
            ExpressionOperator matchRule = ExpressionOperator.OneOf;
            CustomCollection<RuleExpression> windowsAppliesTo = new CustomCollection<RuleExpression>();

            RuleExpression windowsRuleExpression = new RuleExpression("Windows/All_Windows_Client_Server");
            windowsAppliesTo.Add(windowsRuleExpression);

            OperatingSystemExpression operatingSystemExpression = new OperatingSystemExpression(matchRule, windowsAppliesTo);


            PlatformApplicabilityConditionRule platformApplicabilityConditionRule = new PlatformApplicabilityConditionRule(operatingSystemExpression);

            return platformApplicabilityConditionRule;
        }

        /// <summary>
        /// Gets all Configuration Items
        /// </summary>
        /// <returns></returns>
        public IResultObject GetAllConfigurationItems()
        {
            // Returns the raw query result for every SMS_ConfigurationItem row; there is no
            // CIType_ID filter, so baselines are included. Returns null when disconnected or when
            // the query throws.
            log.Info(string.Format("Inside {0} function", System.Reflection.MethodInfo.GetCurrentMethod().Name), "GetAllConfigurationItems");
            if (m_MIKSCCM.m_bIsConnected == false)
            {
                log.Error("Unable to perform action because no connection found to SCCM server", "GetAllConfigurationItems");
                return null;
            }
            try
            {
                string query = "select * from SMS_ConfigurationItem";
                return m_MIKSCCM.RunQuery(query);

            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex, "GetAllConfigurationItems");
                return null;
            }
        }

        /// <summary>
        /// Gets all Configuration Baseline
        /// </summary>
        /// <param name="configurationBaselineList"></param>
        /// <returns></returns>
        public IXVEVO.Server.LANRAVAN.Common.ReturnType GetAllConfigurationBaselines(out List<BaselineConfigurationItem> configurationBaselineList)
        {
            log.Info(string.Format("Inside {0} function", System.Reflection.MethodInfo.GetCurrentMethod().Name), "GetAllConfigurationBaselines");

            // The out list is created before any check. Callers such as
            // CheckIfConfigurationBaselineExists therefore always get a non-null list, which is
            // empty on connection or query failure.
            configurationBaselineList = new List<BaselineConfigurationItem>();
            if (m_MIKSCCM.m_bIsConnected == false)
            {
                log.Error("Unable to perform action because no connection found to SCCM server", "GetAllConfigurationBaselines");
                return IXVEVO.Server.LANRAVAN.Common.ReturnType.CONNECTION_FAILURE;
            }
            ConnectionManagerBase wmiConnection = m_MIKSCCM.GetConnectionObject();
            IDcmStoreConnection connection = null;
            try
            {
                // The DCM connection is opened once and reused for every row below.
                connection = new ConsoleDcmConnection(wmiConnection);
            }
            catch (Exception)
            {
                log.Error("Unable to open connection to DCM", "GetAllConfigurationBaselines");
                return IXVEVO.Server.LANRAVAN.Common.ReturnType.CONNECTION_FAILURE;
            }
            IResultObject result;
            string query = "select * from SMS_ConfigurationItem where CIType_ID = 2";
            try
            {

                result = m_MIKSCCM.RunQuery(query);

            }
            catch (Exception)
            {
                return IXVEVO.Server.LANRAVAN.Common.ReturnType.UNEXPECTED_ERROR;
            }

            log.Info(string.Format("Retrieved ConfigurationItem wmi objects"), "GetAllConfigurationBaselines");
            foreach (IResultObject itemClass in result)
            {
                log.Info(string.Format("Parsing configuration item wmi object "), "GetAllConfigurationBaselines");
                // CI_UniqueID has the form scope/logical; for example "ScopeA/LogicalB" splits
                // into "ScopeA" and "LogicalB". Together with CIVersion, these identify the exact
                // item to load.
                string[] sAuthoringScopeName_and_LogicalName = itemClass["CI_UniqueID"].StringValue.Split(new char[] { '/' });
                string sAuthoringScopeName = sAuthoringScopeName_and_LogicalName[0];
                string sLogicalName = sAuthoringScopeName_and_LogicalName[1];
                int iPackageVersion = itemClass["CIVersion"].IntegerValue;

                log.Info(string.Format("{0}: Getting configuration item - authoringScope = {1}, Name = {2}, Version = {3}",
                    System.Reflection.MethodInfo.GetCurrentMethod().Name, sAuthoringScopeName, sLogicalName, iPackageVersion), "GetAllConfigurationBaselines");

                // Each row costs one DCM load, and an exception here is not caught inside the
                // loop.
                ConfigurationItem configurationItem = connection.GetConfigurationItem(sAuthoringScopeName, sLogicalName, iPackageVersion);

                log.Info(string.Format("Retrieved ConfigurationItem: Id= {0} Name = {1} Type={2} ", configurationItem.LogicalName, configurationItem.Name, configurationItem.Type.ToString()), "GetAllConfigurationBaselines");

                BaselineConfigurationItem configurationBaseline = null;
                // The type test is exact, so only objects whose runtime type is
                // BaselineConfigurationItem are kept; others are logged and skipped.
                if (configurationItem.GetType() == typeof(BaselineConfigurationItem))
                    configurationBaseline = (BaselineConfigurationItem)configurationItem;
                else
                {
                    log.Error(string.Format("Configuration item type mismatch"), "GetAllConfigurationBaselines");
                }

                if (configurationBaseline != null)
                {
                    configurationBaselineList.Add(configurationBaseline);
                    log.Info(string.Format("Added CI to CI list "), "GetAllConfigurationBaselines");
                }
                else
                {
                    log.Info(string.Format("{0}: Unable to get a valid configuration item ",
                    System.Reflection.MethodInfo.GetCurrentMethod().Name), "GetAllConfigurationBaselines");
                }
            }
            log.Info(string.Format("{0}: Succcess ({1} items added)", System.Reflection.MethodInfo.GetCurrentMethod().Name, configurationBaselineList.Count), "GetAllConfigurationBaselines");
            return IXVEVO.Server.LANRAVAN.Common.ReturnType.SUCCESS;
        }

        /// <summary>
        /// Loads each item referenced by the baseline and pairs it with its FeatureType value.
        /// References whose item cannot be loaded are skipped, so the result can hold fewer items
        /// than references. The baseline must be non-null and of type Baseline; otherwise the out
        /// value is null and UNEXPECTED_ERROR is returned.
        /// </summary>
        public IXVEVO.Server.LANRAVAN.Common.ReturnType GetAllConfigurationItemsFromBaseline(BaselineConfigurationItem configurationBaseline,
            out ConfigurationBaselineInfo configurationBaselineInfo)
        {
            log.Info(string.Format("Inside {0} function", System.Reflection.MethodInfo.GetCurrentMethod().Name), "GetAllConfigurationItemsFromBaseline");
            List<ConfigurationItemInfo> configurationItems = new List<ConfigurationItemInfo>();
            if (configurationBaseline == null || configurationBaseline.Type != ConfigurationItemType.Baseline)
            {
                configurationBaselineInfo = null;
                log.Error("Invalid Configuration Baseline Received", "GetAllConfigurationItemsFromBaseline");
                return IXVEVO.Server.LANRAVAN.Common.ReturnType.UNEXPECTED_ERROR;
            }

            foreach (ConfigurationItemReference configurationItemReference in configurationBaseline.ConfigurationItemReferences)
            {
                ConfigurationItem configurationItem = GetConfigurationItem(configurationItemReference.AuthoringScopeId, configurationItemReference.LogicalName,
                    configurationItemReference.PackageVersion);
                if (configurationItem != null)
                {
                    dynamic ciFeatureType;
                    // The feature type is the constant of the item's rule named FeatureType. An
                    // item without such a rule gets the empty-string default set by
                    // RetrieveConfigurationItemProperty.
                    RetrieveConfigurationItemProperty(configurationItem, "FeatureType", out ciFeatureType);
                    ConfigurationItemInfo configurationItemInfo = new ConfigurationItemInfo(configurationItem.Name, ciFeatureType, configurationItem);
                    configurationItems.Add(configurationItemInfo);
                }
            }
            // Built even when no reference could be loaded, giving an empty item list together
            // with SUCCESS.
            configurationBaselineInfo = new ConfigurationBaselineInfo(configurationBaseline, configurationItems);

            return IXVEVO.Server.LANRAVAN.Common.ReturnType.SUCCESS;
        }

        /// <summary>
        /// Gets an exact configuration item within a configuration baseline, based on the assigned feature type of configuration item
        /// </summary>
        /// <param name="lanravanPlugin"></param>
        /// <param name="configurationBaseline"></param>
        /// <param name="configurationItemInfo"></param>
        /// <returns></returns>
        public IXVEVO.Server.LANRAVAN.Common.ReturnType GetSpecificConfigurationItemFromBaseline(LANRAVANPlugin lanravanPlugin, dynamic configurationBaseline,
            out ConfigurationItemInfo configurationItemInfo)
        {
            // Finds the first item in the baseline whose FeatureType value maps, through
            // LANRAVANPlugin.GetPluginType, to lanravanPlugin.featureType. configurationItemInfo
            // stays null when nothing matches, but SUCCESS is still returned, so callers such as
            // CreatePolicy test the out value rather than the return code.
            log.Info(string.Format("Inside {0} function", System.Reflection.MethodInfo.GetCurrentMethod().Name), "GetSpecificConfigurationItemFromBaseline");
            Type bindingObject = ((dynamic)configurationBaseline).GetType();
            configurationItemInfo = null;

            if (bindingObject.Name.Equals("BaselineConfigurationItem"))
            {
                string baselineName = ((dynamic)configurationBaseline).Name;
            }
            else if (bindingObject.Name.Equals("ConfigurationBaselineProperties"))
            {
                string baselineName = ((dynamic)configurationBaseline).Name;
                string cbAuthScopeName = ((string)((dynamic)configurationBaseline).UniqueID).Split(new char[] { '/' })[0];
                string cbLogicalName = ((string)((dynamic)configurationBaseline).UniqueID).Split(new char[] { '/' })[1];
                // Resolution uses package version 0, as in CreatePolicy and DeployPolicy.
                configurationBaseline = GetConfigurationItem(cbAuthScopeName, cbLogicalName, 0);
            }
            else
            {
                log.Error("Invalid Configuration Baseline passed as a parameter", "GetSpecificConfigurationItemFromBaseline");
                return IXVEVO.Server.LANRAVAN.Common.ReturnType.UNEXPECTED_ERROR;
            }
            // Catches a ConfigurationBaselineProperties whose lookup returned null, as well as an
            // item that is not a baseline.
            if (configurationBaseline == null || configurationBaseline.Type != ConfigurationItemType.Baseline)
            {
                log.Error("Invalid Configuration Baseline Received", "GetSpecificConfigurationItemFromBaseline");
                return IXVEVO.Server.LANRAVAN.Common.ReturnType.UNEXPECTED_ERROR;
            }
            // ConfigurationItemReferences is read through dynamic, because configurationBaseline
            // may have been replaced by the resolved item.
            foreach (var configurationItemReference in configurationBaseline.ConfigurationItemReferences)
            {
                ConfigurationItem configurationItem = GetConfigurationItem(configurationItemReference.AuthoringScopeId, configurationItemReference.LogicalName,
                    configurationItemReference.PackageVersion);
                if (configurationItem != null)
                {
                    dynamic ciFeatureType;
                    RetrieveConfigurationItemProperty(configurationItem, "FeatureType", out ciFeatureType);

                    if (LANRAVANPlugin.GetPluginType(ciFeatureType) == lanravanPlugin.featureType)
                    {
                        configurationItemInfo = new ConfigurationItemInfo(configurationItem.Name, ciFeatureType, configurationItem);
                        // Stops at the first match, so later items with the same feature type are
                        // not reported.
                        break;
                    }
                }
            }
            return IXVEVO.Server.LANRAVAN.Common.ReturnType.SUCCESS;
        }

        /// <summary>
        /// Gets a specific Configuration Item when its authoring scope id, logical id and package version are known
        /// </summary>
        /// <param name="authoringScopeID"></param>
        /// <param name="logicalName"></param>
        /// <param name="packageVersion"></param>
        /// <returns></returns>
        public ConfigurationItem GetConfigurationItem(string authoringScopeID, string logicalName, int packageVersion)
        {
            // Loads one item by authoring scope, logical name and version through a new DCM
            // connection. Returns null when disconnected or when the load throws. Callers here
            // pass version 0 for baselines resolved from UniqueID and the reference's
            // PackageVersion for items inside a baseline.
            log.Info(string.Format("Inside {0} function", System.Reflection.MethodInfo.GetCurrentMethod().Name), "GetConfigurationItem");
            if (m_MIKSCCM.m_bIsConnected == false)
            {
                log.Error("Unable to perform action because no connection found to SCCM server", "GetConfigurationItem");
                return null;
            }
            ConnectionManagerBase wmiConnection = m_MIKSCCM.GetConnectionObject();
            ConfigurationItem configurationItem = null;
            try
            {
                IDcmStoreConnection connection = new ConsoleDcmConnection(wmiConnection);
                configurationItem = connection.GetConfigurationItem(authoringScopeID, logicalName, packageVersion);
                return configurationItem;
            }
            catch (Exception ex)
            {
                log.Error("Unable to retrieve configuration item", ex, "GetConfigurationItem");
                return null;
            }
        }

        /// <summary>
        /// Gets a specific Configuration Item using its configuration item name. Look GetConfigurationItemByName function for additional info.
        /// </summary>
        /// <param name="configurationItemName"></param>
        /// <returns></returns>
        public ConfigurationItem GetConfigurationItem(string configurationItemName)
        {
            // Resolves a display name to the first matching SMS_ConfigurationItem row, then loads
            // the full item from that row's CI_UniqueID and CIVersion. The name lookup has no
            // CIType_ID filter, so a baseline with that name can be returned as well.
            log.Info(string.Format("Inside {0} function", System.Reflection.MethodInfo.GetCurrentMethod().Name), "GetConfigurationItem");
            if (m_MIKSCCM.m_bIsConnected == false)
            {
                log.Error("Unable to perform action because no connection found to SCCM server", "GetConfigurationItem");
                return null;
            }
            ConnectionManagerBase wmiConnection = m_MIKSCCM.GetConnectionObject();
            ConfigurationItem configurationItem = null;
            try
            {
                IDcmStoreConnection connection = new ConsoleDcmConnection(wmiConnection);
                IResultObject resultItemClass = GetConfigurationItemByName(configurationItemName);
                if (resultItemClass == null)
                {
                    return null;
                }
                // For example, a CI_UniqueID of "ScopeA/LogicalB" loads scope "ScopeA", logical
                // name "LogicalB", at the row's CIVersion.
                string[] authoringScope_and_LogicalName = resultItemClass["CI_UniqueID"].StringValue.Split(new char[] { '/' });
                string authoringScope = authoringScope_and_LogicalName[0];
                string logicalName = authoringScope_and_LogicalName[1];
                int packageVersion = resultItemClass["CIVersion"].IntegerValue;
                configurationItem = connection.GetConfigurationItem(authoringScope, logicalName, packageVersion);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex, "GetConfigurationItem");
                return null;
            }

            return configurationItem;
        }

        /// <summary>
        /// Retrieves all ConfigurationItemProperties such as all compliance settings and its values that are attached to ConfigurationItem
        /// This function converts a bundle of compliance rules into a dictionary.
        /// </summary>
        /// <param name="configurationItemInfo"></param>
        /// <param name="pluginPropertiesDictionary"></param>
        /// <returns></returns>
        public LANRAVANResult RetrieveConfigurationItemProperties(ConfigurationItemInfo configurationItemInfo, out Dictionary<string, object> pluginPropertiesDictionary)
        {
            // Builds a dictionary from rule name to each rule's constant comparison value, the
            // reverse of how CreateComplianceRule stores plugin values. A null
            // configurationItemInfo returns INVALID_POLICY_NAME with the out value left null.
            log.Info(string.Format("Inside {0} function", System.Reflection.MethodInfo.GetCurrentMethod().Name), "RetrieveConfigurationItemProperties");
            pluginPropertiesDictionary = null;
            try
            {
                if (configurationItemInfo == null)
                {
                    log.Error("Invalid ConfigurationItemInfo received", "RetrieveConfigurationItemProperties");
                    return LANRAVANResult.INVALID_POLICY_NAME;
                }
                pluginPropertiesDictionary = new Dictionary<string, object>();

                ConfigurationItem configurationItem = configurationItemInfo.configurationItem;
                CustomCollection<Rule> rules = configurationItem.Rules;

                foreach (var rule in rules)
                {
                    string ruleName = ((dynamic)rule).Name;
                    dynamic secondOperand = ((dynamic)rule).SecondOperand;
                    dynamic settingValue = null;
                    // secondOperand must be non-null, since GetType on a null dynamic throws and
                    // the catch then returns FAILED.
                    Type secondOperandType = secondOperand.GetType();
                    if (secondOperandType.Name.Equals("ConstantValue"))
                    {
                        ConstantValue constantValue = (ConstantValue)secondOperand;
                        settingValue = constantValue.Value;
                    }

                    // Rules whose second operand is not a ConstantValue are added with a null
                    // value. Two rules with the same name make Dictionary.Add throw, which the
                    // catch reports as FAILED.
                    pluginPropertiesDictionary.Add(ruleName, settingValue);
                }
                return LANRAVANResult.SUCCESS;
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex, "RetrieveConfigurationItemProperties");
                return LANRAVANResult.FAILED;
            }

        }

        /// <summary>
        /// Retrieves a specific compliance setting - "value" passed in compliance setting
        /// </summary>
        /// <param name="configurationItem"></param>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        /// <returns></returns>
        public IXVEVO.Server.LANRAVAN.Common.ReturnType RetrieveConfigurationItemProperty(ConfigurationItem configurationItem, string propertyName, out dynamic propertyValue)
        {
            log.Info(string.Format("Inside {0} function", System.Reflection.MethodInfo.GetCurrentMethod().Name), "RetrieveConfigurationItemProperty");
            // Set first so every return path, including the error ones, leaves the out value
            // assigned.
            propertyValue = "";
            try
            {
                if (configurationItem == null)
                {
                    log.Error("Invalid ConfigurationItem received", "RetrieveConfigurationItemProperty");
                    return IXVEVO.Server.LANRAVAN.Common.ReturnType.UNEXPECTED_ERROR;
                }

                CustomCollection<Rule> rules = configurationItem.Rules;

                // Scans every rule and keeps the constant of the one whose Name equals
                // propertyName exactly, with case counting. With no match, or a non-constant
                // operand, the empty-string default remains and SUCCESS is still returned. For
                // example, rules FeatureType="X" and Other="Y" with propertyName FeatureType give
                // "X".
                foreach (var rule in rules)
                {
                    string ruleName = ((dynamic)rule).Name;
                    // The loop does not break on a match, so a later rule with the same name
                    // overwrites an earlier one.
                    if (!ruleName.Equals(propertyName))
                    {
                        continue;
                    }
                    dynamic secondOperand = ((dynamic)rule).SecondOperand;
                    dynamic settingValue = "";
                    Type secondOperandType = secondOperand.GetType();
                    if (secondOperandType.Name.Equals("ConstantValue"))
                    {
                        ConstantValue constantValue = (ConstantValue)secondOperand;
                        settingValue = constantValue.Value;
                    }

                    propertyValue = settingValue;
                }
                return IXVEVO.Server.LANRAVAN.Common.ReturnType.SUCCESS;
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex, "RetrieveConfigurationItemProperty");
                return IXVEVO.Server.LANRAVAN.Common.ReturnType.UNEXPECTED_ERROR;
            }
        }

        /// <summary>
        /// Checks if a configuration baseline exists or not
        /// </summary>
        /// <param name="configurationBaselineName"></param>
        /// <returns></returns>
        public bool CheckIfConfigurationBaselineExists(string configurationBaselineName)
        {
            // configurationBaselineName must not be null, because Trim is called on it. The
            // trimmed name must equal a baseline's Name exactly, with case counting; " Base "
            // matches a baseline named "Base", but "base" does not.
            log.Info(string.Format("Inside {0} function", System.Reflection.MethodInfo.GetCurrentMethod().Name), "CheckIfConfigurationBaselineExists");
            configurationBaselineName = configurationBaselineName.Trim();
            List<BaselineConfigurationItem> configurationBaselines = null;
            // The return code is ignored. On failure the list is empty, so the answer is false,
            // the same as for a missing baseline.
            GetAllConfigurationBaselines(out configurationBaselines);
            foreach (var configurationBaseline in configurationBaselines)
            {
                if (configurationBaseline.Name.Equals(configurationBaselineName))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Escapes a value for use inside a quoted WQL string literal
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeWqlValue(string value)
        {
            // A null value is passed back unchanged.
            if (value == null)
            {
                return value;
            }
            // Backslashes are doubled before quotes are escaped. In the other order, the backslash
            // added for a quote would be doubled as well. For example, a'b\c becomes a\'b\\c.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }
    }
}
