using IXVEVO.Manageability.BiosAlias;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    /// <summary>
    /// Access mode of setting property value.
    /// </summary>
    public enum PropertyAccessMode
    {
        /// <summary>
        /// Read only
        /// </summary>
        RD_ONLY = 1,

        /// <summary>
        /// Write only
        /// </summary>
        WR_ONLY = 2,

        /// <summary>
        /// Read and Write
        /// </summary>
        RD_WR = 3,

        /// <summary>
        /// Store only
        /// </summary>
        STORE_ONLY = 4 /* For UEFI Variable Store*/
    }

}
