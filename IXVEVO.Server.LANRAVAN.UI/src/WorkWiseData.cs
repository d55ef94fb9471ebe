/*
 * Holds one string setting per feature area and compares two such sets field by field.
 */
namespace IXVEVO.Server.LANRAVAN.UI
{
    public struct WorkWiseData
    {
        public string allFeatures;

        public string security;

        public string lockUnlock;

        public string tamperDetection;

        public string performance;

        public string pcDashBoard;

        public string dashBoardDetails;

        public string hotPCRemediation;

        public string printer;

        public string printerDriverInstaller;

        /// <summary>
        /// Ordinal, case-sensitive comparison of all ten fields. Every field of this instance must
        /// be non-null because Equals is called on it, while a null field in other simply compares
        /// unequal.
        /// </summary>
        public bool Equals(WorkWiseData other)
        {
            if (this.allFeatures.Equals(other.allFeatures) && this.security.Equals(other.security)
                && this.lockUnlock.Equals(other.lockUnlock) && this.tamperDetection.Equals(other.tamperDetection)
                && this.performance.Equals(other.performance) && this.pcDashBoard.Equals(other.pcDashBoard)
                && this.dashBoardDetails.Equals(other.dashBoardDetails) && this.hotPCRemediation.Equals(other.hotPCRemediation)
                 && this.printer.Equals(other.printer) && this.printerDriverInstaller.Equals(other.printerDriverInstaller))
            {
                return true;
            }
            return false;
        }    
    }
}
