/*
 * Holds the string constants used as node names, from the start page to saved reports; as const
 * fields, they are compiled into each caller.
 */
namespace IXVEVO.Server.LANRAVAN.Report
{
    internal static class NodeName
    {
        public const string StartPage = "IXVEVO Reports";
        public const string Hardware = "Hardware";
        public const string Compliance = "Compliance";
        public const string Bulletin = "Bulletin";
        public const string Settings = "Settings";
        public const string SavedReports = "Saved Reports";
    }
}
