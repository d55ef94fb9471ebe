// Stand-in for the TPM firmware flash tool that 008's TpmFirmware starts as TPMConfig.exe -f"<image>". There is
// no TPM to flash: it reads the from and to versions out of the image's name (TPMnn_<from>_to_TPMnn_<to>.BIN),
// prints them and exits with the tool's codes: 0 flashed, 128 bad command line, 257 no image named,
// 275 an image name that carries no versions.
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace TPMConfig
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string image = null;
            foreach (string arg in args)
            {
                if (!arg.StartsWith("-f", StringComparison.OrdinalIgnoreCase))
                {
                    Console.Error.WriteLine("usage: TPMConfig -f\"image.BIN\"");
                    return 128;
                }
                image = arg.Substring(2).Trim('"');
            }
            if (string.IsNullOrEmpty(image))
            {
                return 257;
            }
            Match versions = Regex.Match(Path.GetFileName(image), @"^TPM(12|20)_([\d.]+)_to_TPM(12|20)_([\d.]+)\.BIN$", RegexOptions.IgnoreCase);
            if (!versions.Success)
            {
                Console.Error.WriteLine("No image info in " + image);
                return 275;
            }
            Console.WriteLine("TPM firmware {0} flashed to {1}", versions.Groups[2].Value, versions.Groups[4].Value);
            return 0;
        }
    }
}
