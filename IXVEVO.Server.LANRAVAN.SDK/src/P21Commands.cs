namespace IXVEVO.Server.LANRAVAN.SDK
{
    /// <summary>
    /// Represents commands implemented by SDK.
    /// </summary>
    public enum P21Commands
    {
        /// <summary>
        /// Initial Provision
        /// </summary>
        INITIAL_PROVISION = 1,
        /// <summary>
        /// Update Provision
        /// </summary>
        UPDATE_PROVISION,
        /// <summary>
        /// De Provision
        /// </summary>
        DE_PROVISION
    };
}
