namespace IXVEVO.Server.LANRAVAN.SDK
{
    /// <summary>
    /// Service Certificate.
    /// </summary>
    public enum P21Certificate
    {
        /// <summary>
        /// Represents Sign Certificate
        /// </summary>
        SIGN = 1,
        /// <summary>
        /// Represents Key Enforcement Certificate
        /// </summary>
        KEY_ENFORCEMENT
    };
}
