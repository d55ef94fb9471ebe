namespace IXVEVO.Server.LANRAVAN.SDK
{
/// <summary>
/// This enum is used to define the possible options for Recovery password.
/// </summary>
    public class RecoveryPasswordOptions
    {
        /// <summary>
        /// None Option
        /// Default 
        /// </summary>
        public static string DEFAULT_OPTION = "None";
        /// <summary>
        /// AD Option
        /// </summary>
        public static string AD_OPTION = "AD";

    }
}
