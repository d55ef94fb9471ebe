/*
 * Defines the byte layouts of firmware command packets, named by command type, together with the
 * HEPCommand codes. Each fixed-size packet begins with a four-byte counter followed by its command
 * fields. Marshalling such a packet yields a block whose length is the sum of its SizeConst values
 * and one-byte fields. Types 20h and 21h have no fixed layout: their arrays carry no size, and the
 * one-byte userNameSize and passwordSize fields sit before the arrays that hold the name and
 * password.
 */
using System.Management;
using System.Xml.Serialization;
using IXVEVO.Server.LANRAVAN.Common;
using IXVEVO.Server.LANRAVAN.SDK;
using System.Runtime.InteropServices;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    /// <summary>Command codes sent in a CommandType04h packet.</summary>
    public enum HEPCommand : ushort
    {
        /// <summary>
        /// The enum's ushort base is two bytes wide, the same width as CommandType04h.hepCommand.
        /// </summary>
        DEACTIVATE_HEP = 1
    }

    // Firmware command packets: sequential and packed, so that Marshal.SizeOf and StructureToPtr give
    // exactly the bytes that are signed. The array sizes are those the plugins fill.
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CommandType03h
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] hepCommandCounter;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] hep1stHeartbeatTimeout;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] hepHeartbeatTimeout;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public byte[] hepRestartMax;
        /// <summary>
        /// Offsets are 0 to 3 for the counter, 4 to 7 and 8 to 11 for the two timeouts, 12 to 13
        /// for the restart maximum, 14 for this byte and 15 to 18 for forcedShutdownTimeout, so the
        /// packet is 19 bytes.
        /// </summary>
        public byte flags;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] forcedShutdownTimeout;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CommandType04h
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] hepCommandCounter;
        /// <summary>
        /// Marshalled size is 4 + 2 = 6 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public byte[] hepCommand;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CommandType07h
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] hepManifestCounter;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public byte[] hepTotalManifestSize;
        /// <summary>
        /// A SHA-256 digest is 32 bytes, which this field holds exactly, so the packet totals 4 + 2
        /// + 32 = 38 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] hepSHA256ManifestDigest;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CommandType12h
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] p21Counter;
        /// <summary>
        /// 256 bytes is 2048 bits of modulus, and the packet totals 260 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)] public byte[] p21SignPublicKeyModulus;
    }

    // 20h and 21h carry variable-length fields; the plugin writes them field by field.
    public struct CommandType20h
    {
        public byte[] osRecoveryCounter;
        public byte[] version;
        public byte[] modulusPublicKey;
        /// <summary>
        /// Being one byte, this size can state at most 255, and the same limit holds for
        /// passwordSize.
        /// </summary>
        public byte userNameSize;
        public byte[] username;
        public byte passwordSize;
        public byte[] password;
        public byte[] customRecoveryEnvironmentLocation;
    }

    public struct CommandType21h
    {
        public byte[] osRecoveryCounter;
        public byte[] version;
        public byte[] modulusPublicKey;
        public byte userNameSize;
        public byte[] username;
        public byte passwordSize;
        public byte[] password;
        public byte[] customRecoveryLocation;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CommandType23h
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] osRecoveryCounter;
        /// <summary>
        /// The PRProvisionType flags combined reach at most 1 + 2 + 4 + 8 + 16 = 31, which fits in
        /// this byte, and the packet totals 5 bytes.
        /// </summary>
        public byte provisionType;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CommandType24h
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] osRecoveryCounter;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] biosConfigurationFlags;
        /// <summary>
        /// The packet totals 4 + 4 + 4 = 12 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] reConfigurationFlags;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CommandType26h
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] osRecoveryCounter;
        /// <summary>
        /// PRDayOfTheWeek flags with all eight set sum to 255, so any combination fits in this
        /// byte, and the packet totals 8 bytes.
        /// </summary>
        public byte dayOfTheWeek;
        public byte hour;
        public byte minute;
        public byte windowsSize;
    }
}
