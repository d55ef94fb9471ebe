namespace IXVEVO.Server.LANRAVAN.SDK
{
    /// <summary>
    /// This enum defines the possible emthods for password entry.
    /// </summary>
    
    public class RecoveryPasswordMode
    {
        /// <summary>
        /// TPM with Key
        /// </summary>
        public static string TPMAndKey = "TPMAndKey";
        /// <summary>
        /// Key only
        /// </summary>
        public static string Key = "Key";
        /// <summary>
        /// TPM only
        /// </summary>
        public static string TPM = "TPM";
        /// <summary>
        /// TPM with PIN
        /// Default
        /// </summary>
        public static string TPMAndPIN = "TPMAndPIN";

    }
}
