// Stand-in for WinRT's Windows.System.Power (not served for net48): the power supply status, read from this
// machine's mains supplies (/sys/class/power_supply/*: type Mains, online 1). A machine with no mains supply
// listed there (a desktop, a container) runs on mains, so it reads Adequate.
using System.IO;
using System.Linq;

namespace Windows.System.Power
{
    public enum PowerSupplyStatus
    {
        NotPresent = 0,
        Adequate = 2,
    }

    public static class PowerManager
    {
        private const string Supplies = "/sys/class/power_supply";

        public static PowerSupplyStatus PowerSupplyStatus
        {
            get
            {
                string[] mains = Directory.Exists(Supplies)
                    ? Directory.GetDirectories(Supplies).Where(d => File.Exists(Path.Combine(d, "type"))
                        && File.ReadAllText(Path.Combine(d, "type")).Trim() == "Mains").ToArray()
                    : new string[0];
                return mains.Length == 0 || mains.Any(d => File.ReadAllText(Path.Combine(d, "online")).Trim() == "1")
                    ? PowerSupplyStatus.Adequate : PowerSupplyStatus.NotPresent;
            }
        }
    }
}
