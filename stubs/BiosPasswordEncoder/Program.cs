// Stand-in for the BIOS password encoder program that the server SDK starts as
// "HPQPswd.exe /s /p"<password>" /f"<file>"" and whose output file it reads back. It writes the password's
// UTF-16LE bytes to the file: a plain reversible encoding, no encryption.
using System;
using System.IO;
using System.Text;

namespace BiosPasswordEncoder
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string password = null;
            string file = null;
            foreach (string arg in args)
            {
                if (arg.StartsWith("/p", StringComparison.OrdinalIgnoreCase))
                {
                    password = arg.Substring(2);
                }
                else if (arg.StartsWith("/f", StringComparison.OrdinalIgnoreCase))
                {
                    file = arg.Substring(2);
                }
            }
            if (password == null || file == null)
            {
                Console.Error.WriteLine("usage: HPQPswd /s /p\"password\" /f\"file\"");
                return 1;
            }
            File.WriteAllBytes(file, Encoding.Unicode.GetBytes(password));
            return 0;
        }
    }
}
