namespace IXVEVO.Server.LANRAVAN.SDK
{
    /// <summary>
    /// This enum is defines the partition types possible.
    /// </summary>
    public class PartitionType
    {
        /// <summary>
        /// Primary Partition
        /// </summary>
        public static string Primary = "Primary";
        /// <summary>
        /// Extended Partition
        /// </summary>
        public static string Extended = "Extended";
        /// <summary>
        /// Logical Partition
        /// </summary>
        public static string Logical = "Logical";
        /// <summary>
        /// Hidden Partition for Image Capture
        /// </summary>
        public static string Hidden = "Hidden";
        /// <summary>
        /// EFI System Partition
        /// </summary>
        public static string EFI = "EFI";
        /// <summary>
        /// Microsoft Reserved Partition
        /// </summary>
        public static string MSR = "MSR";
    }
}
