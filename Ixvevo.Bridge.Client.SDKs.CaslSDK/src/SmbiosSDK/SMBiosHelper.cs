// The client SDKs' SMBIOS reads: the raw SMBIOS tables as WMI hands them out (MSSmBios_RawSMBiosTables in root\WMI).
namespace Ixvevo.Bridge.Client.SDKs.SmbiosSDK
{
    using System.Collections.Generic;
    using System.Text;
    using System.Threading.Tasks;
    using Ixvevo.Bridge.Client.SDKs.WMISDK;

    public static class ApiConstants
    {
        public const int SMBIOS_TYPE1 = 1;
    }

    public static class SMBiosHelper
    {
        /// <summary>
        /// For each structure of the type, the string whose number stands at the offset of its formatted area
        /// (e.g. type 1, offset 4: the system manufacturer); a structure without it adds nothing.
        /// </summary>
        public static async Task<List<string>> ReadString(int type, int offset)
        {
            byte[] tables = await WMIHelper.GetWmiPropertyValueAsync<byte[]>("SMBiosData", "MSSmBios_RawSMBiosTables", null, @"root\WMI");
            List<string> found = new List<string>();
            for (int start = 0; start + 4 <= tables.Length && tables[start] != 127;)
            {
                int length = tables[start + 1];
                List<string> strings = new List<string>();
                int end = start + length;
                // The strings follow the formatted area, each ending in a zero; one more zero ends them (two without strings).
                for (; tables[end] != 0; end = System.Array.IndexOf(tables, (byte)0, end) + 1)
                {
                    strings.Add(Encoding.ASCII.GetString(tables, end, System.Array.IndexOf(tables, (byte)0, end) - end));
                }
                if (tables[start] == type && offset < length && tables[start + offset] > 0 && tables[start + offset] <= strings.Count)
                {
                    found.Add(strings[tables[start + offset] - 1]);
                }
                start = end + (strings.Count == 0 ? 2 : 1);
            }
            return found;
        }
    }
}
