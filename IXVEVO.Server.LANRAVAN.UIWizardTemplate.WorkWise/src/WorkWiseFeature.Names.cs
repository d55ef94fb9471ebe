/*
 * Holds the English display text of each WorkWise feature group and feature, one constant per
 * member. Members share their names with WorkWiseFeatureTagValue and with the localized Resources
 * strings, so the three can be matched by member name. The texts here are fixed and do not follow
 * the UI culture.
 */
namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.WorkWise
{
    public static class WorkWiseFeatureName
    {
        public const string ALLFEATURE = "All Features";
        public const string SECURITY = "Security";
        /// <summary>
        /// PROXIMITYLOCKUNLOCK, PCRECOVERY and PCOPTIMIZATION have no member in
        /// WorkWiseFeatureTagValue, so code that pairs the two classes by member name finds no tag
        /// for them.
        /// </summary>
        public const string PROXIMITYLOCKUNLOCK = "Proximity Lock/Unlock";
        public const string LOCKUNLOCKPC = "Lock/Unlock PC";
        public const string TAMPERDETECTION = "Tamper Detection";
        public const string PCRECOVERY = "PC Recovery";
        public const string PERFORMANCE = "Performance";
        public const string PCDASHBOARD = "PC Dashboard";
        public const string DASHBOARDDETAILS = "Dashboard Details";
        public const string HOTPC = "HOT PC Detection and Remediation";
        public const string PCOPTIMIZATION = "PC Optimization and Recommendation";
        public const string NETWORKOPTIMIZATION = "Network Optimization";
        public const string PRINTER = "Printer";
        public const string PRINTERDRIVER = "Printer Driver Installation";
        public const string AUTOPRINT = "Automatic Print to the Nearest Printer";
        public const string SEAMLESSPRINT = "Seamless Secure Print";
        public const string COLLABORATION = "Collaboration";
        public const string COLLABORATIONPCCONTROL = "Collaboration PC Remote Control";
        public const string DETECTROOMS = "Detect Unoccupied Conference Rooms";
        public const string INTELLIGENTSCH = "Intelligent Scheduler";
        public const string WELLBEING = "Well Being";
        public const string FOCUSMODE = "Focus Mode";
        public const string DETECTUSERACTIVITY = "Detection and Notifications of User Activity on PC";
        public const string DETECINCORRECTMONITOR = "Detection of Incorrect Monitor Viewing Distance";
        /// <summary>
        /// The member name and its text differ here, so match by the member name HPVELOCITY, which
        /// WorkWiseFeatureTagValue also uses.
        /// </summary>
        public const string HPVELOCITY = "IXVEVO Velocity";
        public const string APPLICATIONPRIORITIZATION = "Application Prioritization";
    }
}
