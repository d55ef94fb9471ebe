using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    internal class P21Data
    {
        /* Defines global variables */
        public static string sP21CertificateSKKey = "P21SignKey";
        public static string sP21CertificateKEKey = "P21KEKey";
        public static string sP21CommandCounterKey = "P21CommandCounter";       
        public static string sOSRecoveryEnviromentSign = "OsRecoveryEnvironmentSign";
        public static string sOSRecoveryImageSign = "OsRecoveryImageSign";

        /* Defines the OS Recovery data structure constants */
        public static int hep1stHeartbeatTimeout = 7200;                    // Default time in seconds to wait for first heartbeat is 2 hours
        public static int hepHeartbeatTimeout = 60;                         // Default heart beat timeout of 60 sec
        public static short hepRestartMax = 5;                              // Number of automatic restarts for OS Recovery default to 5 restarts per 24 hours
        public static byte hepFlags = 0x03;                                 // Bit 0 = Enable OS Recovery. Bit 1 = Only publish the Diagnostics when new anomalies are encountered
        public static int hepForcedShutdownTimeout = 120;

        public static byte[] StructureToByteArray(object obj)
        {
            int len = Marshal.SizeOf(obj);

            byte[] arr = new byte[len];

            IntPtr ptr = Marshal.AllocHGlobal(len);

            Marshal.StructureToPtr(obj, ptr, false);

            Marshal.Copy(ptr, arr, 0, len);

            Marshal.FreeHGlobal(ptr);

            return arr;
        }

        public static void ByteArrayToStructure(byte[] bytearray, ref object obj)
        {
            int len = Marshal.SizeOf(obj);

            IntPtr i = Marshal.AllocHGlobal(len);

            // create structure from ptr
            Marshal.Copy(bytearray, 0, i, len);

            obj = Marshal.PtrToStructure(i, obj.GetType());

            // free the allocated memory
            Marshal.FreeHGlobal(i);
        }

        /* Helper for creating Command Type 20h object */
        public static CommandType20h GenerateCommandType20hObject()
        {
            CommandType20h ct20h = new CommandType20h();
            ct20h.osRecoveryCounter = new byte[4];
            ct20h.version = new byte[2];
            ct20h.modulusPublicKey = new byte[256];
            return ct20h;
        }

        public static CommandType21h GenerateCommandType21hObject()
        {
            CommandType21h ct21h = new CommandType21h();
            ct21h.osRecoveryCounter = new byte[4];
            ct21h.version = new byte[2];
            ct21h.modulusPublicKey = new byte[256];
            return ct21h;
        }

    }
}
