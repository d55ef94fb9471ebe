namespace IXVEVO.Server.LANRAVAN.SDK
{
    /// <summary>
    /// Values for Inventory Import Type feature.
    /// </summary>
    public enum InventoryImportType
    {
        /// <summary>
        /// Import Inventory as Class.
        /// </summary>
        CLASS_ONLY = 1,
        /// <summary>
        /// Import Inventory as Report.
        /// </summary>
        REPORT_ONLY,
        /// <summary>
        /// Import Inventory as both class and Report.
        /// </summary>
        BOTH_CLASS_AND_REPORT
    }
}
