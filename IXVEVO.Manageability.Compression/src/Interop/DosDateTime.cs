// The DTF engines convert file dates through kernel32's DosDateTimeToFileTime and FileTimeToDosDateTime.
// Where that P/Invoke is not found (Mono off Windows), the engine's two conversion methods are patched
// to the managed conversion of the same DOS date and time fields; on Windows the P/Invoke path stays.
using HarmonyLib;
using Microsoft.Deployment.Compression;
using System;

namespace IXVEVO.Manageability.Compression.Interop
{
    internal static class DosDateTime
    {
        internal static void UseManagedWhereMissing()
        {
            try
            {
                CompressionEngine.DateTimeToDosDateAndTime(DateTime.Now, out _, out _);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                var harmony = new Harmony(typeof(DosDateTime).FullName);
                harmony.Patch(AccessTools.Method(typeof(CompressionEngine), nameof(CompressionEngine.DateTimeToDosDateAndTime)), new HarmonyMethod(typeof(DosDateTime), nameof(ToDos)));
                harmony.Patch(AccessTools.Method(typeof(CompressionEngine), nameof(CompressionEngine.DosDateAndTimeToDateTime)), new HarmonyMethod(typeof(DosDateTime), nameof(FromDos)));
            }
        }

        private static bool ToDos(DateTime dateTime, out short dosDate, out short dosTime)
        {
            dosDate = (short)(((dateTime.Year - 1980) << 9) | (dateTime.Month << 5) | dateTime.Day);
            dosTime = (short)((dateTime.Hour << 11) | (dateTime.Minute << 5) | (dateTime.Second / 2));
            return false;
        }

        private static bool FromDos(short dosDate, short dosTime, out DateTime dateTime)
        {
            dateTime = dosDate == 0 && dosTime == 0 ? DateTime.MinValue
                : new DateTime(1980 + ((dosDate >> 9) & 0x7F), (dosDate >> 5) & 0xF, dosDate & 0x1F, (dosTime >> 11) & 0x1F, (dosTime >> 5) & 0x3F, 2 * (dosTime & 0x1F), DateTimeKind.Local);
            return false;
        }
    }
}
