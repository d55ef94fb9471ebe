using IXVEVO.Manageability.Compression.Interop.Enums;
using System.Runtime.InteropServices;
using System.Text;

namespace IXVEVO.Manageability.Compression.Interop.Structures
{
    [StructLayout(LayoutKind.Sequential)]
    public struct ImageDosHeader
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public char[] e_magic;            /* Magic number */
        public ushort e_cblp;            /* Bytes on last page of file */
        public ushort e_cp;              /* Pages in file */
        public ushort e_crlc;            /* Relocations */
        public ushort e_cparhdr;         /* Size of header in paragraphs */
        public ushort e_minalloc;        /* Minimum extra paragraphs needed */
        public ushort e_maxalloc;        /* Maximum extra paragraphs needed */
        public ushort e_ss;              /* Initial (relative) SS value */
        public ushort e_sp;              /* Initial SP value */
        public ushort e_csum;            /* Checksum */
        public ushort e_ip;              /* Initial IP value */
        public ushort e_cs;              /* Initial (relative) CS value */
        public ushort e_lfarlc;          /* File address of relocation table */
        public ushort e_ovno;            /* Overlay number */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ushort[] e_res1;    /* Reserved words */

        public ushort e_oemid;           /* OEM identifier (for e_oeminfo) */
        public ushort e_oeminfo;         /* OEM information; e_oemid specific */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public ushort[] e_res2;    /* Reserved words */

        public int e_lfanew;            /* File address of new exe header */

        private string EMagic => new string(e_magic);

        public bool IsValid => EMagic == "MZ";
    }
    // IMAGE_NT_HEADERS structure definition for .NET
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct ImageNtHeaders32
    {
        [FieldOffset(0)]
        public uint Signature;
        [FieldOffset(4)]
        public ImageFileHeader FileHeader;
        [FieldOffset(24)]
        public ImageOptionalHeader32 OptionalHeader;
        private string SignatureStr => Encoding.UTF8.GetString(System.BitConverter.GetBytes(Signature));
        public bool IsValid => SignatureStr == "PE\0\0" &&
               (OptionalHeader.Magic == MagicType.ImageNtOptionalHdr32Magic || OptionalHeader.Magic == MagicType.ImageNtOptionalHdr64Magic);
    }

    // IMAGE_FILE_HEADER (winnt.h)
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ImageFileHeader
    {
        public MachineType Machine;
        public ushort NumberOfSections;
        public uint TimeDateStamp;
        public uint PointerToSymbolTable;
        public uint NumberOfSymbols;
        public ushort SizeOfOptionalHeader;
        public ushort Characteristics;
    }

    // IMAGE_OPTIONAL_HEADER32 (winnt.h), up to its data directories, which the code does not read
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ImageOptionalHeader32
    {
        public MagicType Magic;
        public byte MajorLinkerVersion;
        public byte MinorLinkerVersion;
        public uint SizeOfCode;
        public uint SizeOfInitializedData;
        public uint SizeOfUninitializedData;
        public uint AddressOfEntryPoint;
        public uint BaseOfCode;
        public uint BaseOfData;
        public uint ImageBase;
        public uint SectionAlignment;
        public uint FileAlignment;
        public ushort MajorOperatingSystemVersion;
        public ushort MinorOperatingSystemVersion;
        public ushort MajorImageVersion;
        public ushort MinorImageVersion;
        public ushort MajorSubsystemVersion;
        public ushort MinorSubsystemVersion;
        public uint Win32VersionValue;
        public uint SizeOfImage;
        public uint SizeOfHeaders;
        public uint CheckSum;
        public ushort Subsystem;
        public DllCharacteristicsType DllCharacteristics;
        public uint SizeOfStackReserve;
        public uint SizeOfStackCommit;
        public uint SizeOfHeapReserve;
        public uint SizeOfHeapCommit;
        public uint LoaderFlags;
        public uint NumberOfRvaAndSizes;
    }
}
