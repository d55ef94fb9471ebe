// Stand-in for the BIOS behind the BIOS command interface (BiosCommandInterface in root\WMI, methods BiosCommand0/4/128 by the
// size of their answer): the in-data (BiosCommandDataIn: Sign "BCMD", Command, CommandType, Size, Data) names a
// command, and the out-data (OutData: Sign, ReturnCode, Data) carries its return code and answer. The device's
// memory is the seeded BiosCommandData instances (Command, CommandType, Data, Writable: what a read of that type
// answers) and BiosBattery instances (what the battery info read packs, by Index). A write is checked as the device
// checks it and stored; writes to the charge control and the privacy panel raise the BIOS event (BiosEvent: eventId,
// eventData) that the change makes: 24 with the written word, 20 with state | visibility << 8. Return codes: 0
// success, 2 wrong signature, 3 unknown command, 4 unknown or read-only command type, 5 invalid parameters.
using System.Linq;
using System.Text;

namespace System.Management
{
    internal static class BiosCommandDevice
    {
        private const uint Read = 1;
        private const uint Write = 2;
        private const uint BatteryInfo = 0x07;
        private const uint ScanCode = 0x09;
        private const uint Features = 0x0D;
        private const uint Warranty = 0x10;
        private const uint ChargeControl = 0x1F;
        private const uint ChargeControlOverride = 0x2B;
        private const uint PrivacyPanel = 0x3E;

        internal static uint Execute(WmiNamespace ns, ManagementBaseObject inParameters, ManagementBaseObject outParameters, int sizeOut)
        {
            ManagementBaseObject inData = (ManagementBaseObject)inParameters["InData"];
            ManagementBaseObject outData = new ManagementBaseObject("BiosCommandDataOut" + sizeOut, null, outParameters.Computer, outParameters.Namespace);
            byte[] answer = new byte[sizeOut];
            outData["Sign"] = Encoding.ASCII.GetBytes("BCMD");
            outData["ReturnCode"] = Run(ns, inData, answer, outParameters);
            outData["Data"] = sizeOut > 0 ? answer : null;
            outParameters["OutData"] = outData;
            return 0;
        }

        private static uint Run(WmiNamespace ns, ManagementBaseObject inData, byte[] answer, ManagementBaseObject where)
        {
            uint command = Convert.ToUInt32(inData["Command"]);
            uint type = Convert.ToUInt32(inData["CommandType"]);
            byte[] data = ((byte[])inData["Data"] ?? new byte[0]).Take((int)Convert.ToUInt32(inData["Size"])).ToArray();
            if (Encoding.ASCII.GetString((byte[])inData["Sign"] ?? new byte[0]) != "BCMD")
            {
                return 2;
            }
            ManagementObject[] batteries = ns.InstancesOf("BiosBattery").OrderBy(b => Convert.ToUInt32(b["Index"])).ToArray();
            if (command == Read && type == BatteryInfo)
            {
                return data.Length != 1 || data[0] >= batteries.Length ? 5u : Pack(batteries[data[0]], answer);
            }
            ManagementObject register = ns.InstancesOf("BiosCommandData").FirstOrDefault(r => Convert.ToUInt32(r["CommandType"]) == type
                && (Convert.ToUInt32(r["Command"]) == command || (command == Write && Convert.ToUInt32(r["Command"]) == Read)));
            if (register == null)
            {
                return ns.InstancesOf("BiosCommandData").Any(r => Convert.ToUInt32(r["Command"]) == command) || command == Write ? 4u : 3u;
            }
            byte[] memory = (byte[])register["Data"];
            if (command != Write)
            {
                Array.Copy(memory, answer, Math.Min(memory.Length, answer.Length));
                return 0;
            }
            if (!Convert.ToBoolean(register["Writable"]))
            {
                return 4;
            }
            uint word = data.Length == 4 ? BitConverter.ToUInt32(data, 0) : 0;
            switch (type)
            {
                case ScanCode:
                    if (data.Length != 4 || word == 0 || word > 0xFFFF)
                    {
                        return 5;
                    }
                    break;
                case Warranty:
                    byte[] features = (byte[])ns.InstancesOf("BiosCommandData").First(r => Convert.ToUInt32(r["CommandType"]) == Features)["Data"];
                    int year = (features[1] & 0x10) != 0 ? 4 : 2;
                    if (data.Length != year + 4 || data.Any(b => b < '0' || b > '9')
                        || !Between(Number(data, year, 2), 1, 12) || !Between(Number(data, year + 2, 2), 1, 31))
                    {
                        return 5;
                    }
                    break;
                case ChargeControl:
                case ChargeControlOverride:
                    if (data.Length != 4 || data[0] > batteries.Length || data[1] > 4 || data[2] != 0 || data[3] != 0)
                    {
                        return 5;
                    }
                    Repository.Raise(ns, Event(where, 24, word));
                    break;
                case PrivacyPanel:
                    if (memory[0] == 0xFA)
                    {
                        return 4;
                    }
                    if (data.Length != 4 || (data[0] != 0 && data[0] < 0xFE) || data[1] > 2 || (data[0] == 0 && data[1] == 0))
                    {
                        return 5;
                    }
                    byte state = data[0] == 0 ? memory[0] : data[0];
                    byte visibility = (byte)Math.Max(0, Math.Min(4, memory[1] + (data[1] == 2 ? 1 : data[1] == 1 ? -1 : 0)));
                    data = new byte[] { state, visibility, 0, 0 };
                    Repository.Raise(ns, Event(where, 20, (uint)(state | visibility << 8)));
                    break;
            }
            register["Data"] = data;
            return 0;
        }

        private static bool Between(int value, int low, int high)
        {
            return value >= low && value <= high;
        }

        private static int Number(byte[] digits, int start, int count)
        {
            return int.Parse(Encoding.ASCII.GetString(digits, start, count));
        }

        private static ManagementBaseObject Event(ManagementBaseObject where, uint eventId, uint eventData)
        {
            ManagementBaseObject biosEvent = new ManagementBaseObject("BiosEvent", null, where.Computer, where.Namespace);
            biosEvent["eventId"] = eventId;
            biosEvent["eventData"] = eventData;
            return biosEvent;
        }

        /// <summary>A battery's readings as the battery info read answers them: fourteen little-endian words from byte 0,
        /// then the serial number (16 bytes), manufacturer (18) and CT label (16) in ASCII.</summary>
        private static uint Pack(ManagementObject battery, byte[] answer)
        {
            string[] words = { "DesignCapacity", "LastFullChargeCapacity", "RemainingCapacity", "MaxError", "CycleCount", "Temperature",
                "Voltage", "Current", "DesignVoltage", "StatusWord", "CellVoltage1", "CellVoltage2", "CellVoltage3", "CellVoltage4" };
            for (int i = 0; i < words.Length; i++)
            {
                BitConverter.GetBytes(Convert.ToUInt16(battery[words[i]])).CopyTo(answer, 2 * i);
            }
            Encoding.ASCII.GetBytes((string)battery["SerialNumber"]).Take(16).ToArray().CopyTo(answer, 28);
            Encoding.ASCII.GetBytes((string)battery["Manufacturer"]).Take(18).ToArray().CopyTo(answer, 44);
            Encoding.ASCII.GetBytes((string)battery["CTLabel"]).Take(16).ToArray().CopyTo(answer, 62);
            return 0;
        }
    }
}
