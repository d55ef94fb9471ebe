namespace IXVEVO.ManageabilityData
{
    /// <summary>
    /// Requested Data Source
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// Smart Connection Management
        /// </summary>
        Auto,
        /// <summary>
        /// Local
        /// </summary>
        Local,
        /// <summary>
        /// IXVEVO public facing cloud services
        /// </summary>
        IXVEVO,
        /// <summary>
        /// Private AWS eCS data
        /// </summary>
        AWS,
        /// <summary>
        /// Remote data, as the reports ask for it (served like AWS)
        /// </summary>
        Remote_Cache
    }
}
