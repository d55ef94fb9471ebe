/*
 * One row of a plug-in wizard's summary page: the setting's ID, its group, its name and the value
 * the wizard will save.
 */
namespace WPFUserControls
{
    public class PluginSummaryData
    {
        public string SettingID { get; set; }

        public string SettingGroupName { get; set; }

        public string SettingName { get; set; }

        public string SettingValue { get; set; }
    }
}
