// The client side's part: plays the WMI host (calls the providers' get/put/exec with a request XML) and the
// client tools that call the client libraries (BIOS configuration, firmware/battery SDK, data and compression
// libraries). It reads one command a line from standard input and prints what the project's code returns.
using System;
using System.Collections.Generic;
using Examples;

namespace ClientHost
{
    public static partial class Program
    {
        private const string Usage = "commands (names with spaces in double quotes):\n";

        public static int Main(string[] args)
        {
            Console.WriteLine("Client host. Type help for the commands.");
            Words.ReadCommands(Run);
            // The log's file sink writes asynchronously: what is still queued is written before the host exits.
            Serilog.Log.CloseAndFlush();
            return 0;
        }

        public static string Run(List<string> words)
        {
            return RunBios(words) ?? RunProviders(words) ?? RunFirmware(words) ?? RunData(words) ?? RunDownloads(words)
                ?? Usage + BiosUsage + ProvidersUsage + FirmwareUsage + DataUsage + DownloadsUsage;
        }
    }
}
