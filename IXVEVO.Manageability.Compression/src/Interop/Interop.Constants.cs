/*
 * Win32 constants taken from the Windows SDK headers named in the comments.
 * CompressionStreamWim.Create passes GENERIC_WRITE and CREATE_ALWAYS from here to WIMCreateFile.
 */
namespace IXVEVO.Manageability.Compression.Interop
{
    public class Constants
    {
        // Windows SDK\7.1\Include\winnt.h(FILE_ATTRIBUTE_NORMAL)
        public const short FILE_ATTRIBUTE_NORMAL = 0x0080;
        public const short INVALID_HANDLE_VALUE = -1;

        // Windows SDK\7.1\Include\winnt.h
        public const uint GENERIC_READ = 0x80000000;
        public const uint GENERIC_WRITE = 0x40000000;

        // Windows SDK\7.1\Include\winnt.h
        public const uint FILE_SHARE_READ = 0x1;
        public const uint FILE_SHARE_WRITE = 0x2;

        // winbase.h
        public const uint CREATE_NEW = 1;
        /// <summary>
        /// As a creation disposition it creates the file or overwrites an existing one, which is
        /// why every PackFiles call on a wim starts a fresh file.
        /// </summary>
        public const uint CREATE_ALWAYS = 2;
        public const uint OPEN_EXISTING = 3;

        // Windows SDK\7.1\Include\setupapi.h(SetupDiGetClassDevs)
        public const int DIGCF_DEFAULT = 0x00000001; // only valid with DIGCF_DEVICEINTERFACE
        public const int DIGCF_PRESENT = 0x00000002;
        public const int DIGCF_ALLCLASSES = 0x00000004;
        public const int DIGCF_PROFILE = 0x00000008;
        public const int DIGCF_DEVICEINTERFACE = 0x00000010;
    }
}
