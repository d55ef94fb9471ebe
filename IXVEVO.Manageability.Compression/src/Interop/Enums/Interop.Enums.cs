/*
 * PE header field values from winnt.h, typed for the header structures CompressionStreamCab reads
 * when it looks for a cabinet inside an executable.
 */
namespace IXVEVO.Manageability.Compression.Interop.Enums
{
    public enum MachineType : ushort
    {
        Native = 0,
        I386 = 0x014c, // Intel 386.
        Itanium = 0x200,
        X64 = 0x8664, // AMD64 (K8)
    }
    public enum MagicType : ushort
    {
        /// <summary>
        /// 0x10b marks a 32-bit optional header and 0x20b a 64-bit one; ImageNtHeaders32.IsValid
        /// accepts either.
        /// </summary>
        ImageNtOptionalHdr32Magic = 0x10b,
        ImageNtOptionalHdr64Magic = 0x20b,
    }

    public enum DllCharacteristicsType : ushort
    {
        RES_0 = 0x0001,
        RES_1 = 0x0002,
        RES_2 = 0x0004,
        RES_3 = 0x0008,
        IMAGE_DLL_CHARACTERISTICS_DYNAMIC_BASE = 0x0040,
        IMAGE_DLL_CHARACTERISTICS_FORCE_INTEGRITY = 0x0080,
        IMAGE_DLL_CHARACTERISTICS_NX_COMPAT = 0x0100,
        IMAGE_DLLCHARACTERISTICS_NO_ISOLATION = 0x0200,
        IMAGE_DLLCHARACTERISTICS_NO_SEH = 0x0400,
        IMAGE_DLLCHARACTERISTICS_NO_BIND = 0x0800,
        RES_4 = 0x1000,
        IMAGE_DLLCHARACTERISTICS_WDM_DRIVER = 0x2000,
        IMAGE_DLLCHARACTERISTICS_TERMINAL_SERVER_AWARE = 0x8000,
    }
}
