/*
 * Holds the short tag value of each WorkWise feature group and feature, under the same member
 * names as WorkWiseFeatureName. A tag is a compact identifier with no spaces and is distinct from
 * the display text. The two match only for Security, Performance and Collaboration.
 */
namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.WorkWise
{
    public static class WorkWiseFeatureTagValue
    {
        public const string ALLFEATURE = "AllFeatures";
        public const string SECURITY = "Security";
        public const string LOCKUNLOCKPC = "LockUnlock";
        public const string TAMPERDETECTION = "Tampering";
        public const string PERFORMANCE = "Performance";
        public const string PCDASHBOARD = "PcDashboard";
        /// <summary>
        /// A tag need not echo the display wording: HOTPC's text is "HOT PC Detection and
        /// Remediation" but its tag is "TempPC", so derive one from the other only through the
        /// member name.
        /// </summary>
        public const string HOTPC = "TempPC";
        public const string DASHBOARDDETAILS = "DashboardDetails";
        public const string HPVELOCITY = "HPVelocity";
        public const string APPLICATIONPRIORITIZATION = "AppPrioritization";
        public const string NETWORKOPTIMIZATION = "NetworkOptimization";
        public const string PRINTER = "Print";
        public const string PRINTERDRIVER = "AddPrinter";
        public const string AUTOPRINT = "AutoPrint";
        public const string SEAMLESSPRINT = "SecurePrint";
        public const string COLLABORATION = "Collaboration";
        public const string COLLABORATIONPCCONTROL = "PCRemoteControl";
        public const string DETECTROOMS = "DetectUnOccupiedRoom";
        public const string INTELLIGENTSCH = "IntelligentSchedular";
        public const string WELLBEING = "WellBeing";
        public const string FOCUSMODE = "FocusMode";
        public const string DETECTUSERACTIVITY = "UserActivity";
        public const string DETECINCORRECTMONITOR = "DetectIncorrectViewDistance";
    }
}
