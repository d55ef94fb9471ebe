using Ixvevo.Bridge.Client.SDKs.CaslSDK.Helper;
using Xunit;

namespace LANRAVAN.Tests
{
    public class CaslSdkTests
    {
        // A healthy 3-cell pack as the BIOS reports it: cell 4 unused, spread 50 mV, capacity in range.
        private static BatteryFunctionalTest.BatteryInfo Pack(ushort designVoltage = 11400, ushort temperature = 30,
            ushort cell1 = 3900, ushort cell2 = 3950, ushort cell3 = 3920, ushort cell4 = 0,
            ushort fullCharge = 4000, ushort maxError = 1, ushort voltage = 11800, ushort current = 1000, ushort status = 0)
        {
            return new BatteryFunctionalTest.BatteryInfo
            {
                DesignVoltage = designVoltage, Temperature = temperature,
                CellVoltage1 = cell1, CellVoltage2 = cell2, CellVoltage3 = cell3, CellVoltage4 = cell4,
                DesignCapacity = 4000, FullChargeCapacity = fullCharge, MaxError = maxError,
                Voltage = voltage, Current = current, StatusWord = status
            };
        }

        private static ushort Verdict(BatteryFunctionalTest.BatteryInfo info, ushort chargeCapacity = 80, bool ac = true,
            bool batteryCharge = true, bool lowTemp = false, ushort batteryCount = 1)
        {
            return new BatteryFunctionalTest().HpBatteryFunctionalTestLogic(info, ac, chargeCapacity, false, batteryCharge,
                true, false, false, false, lowTemp, batteryCount);
        }

        [Fact]
        public void FunctionalTestPassesAHealthyPackAndFlagsAWeakOneWithoutAc()
        {
            Assert.Equal(0, Verdict(Pack()));
            Assert.Equal(49, Verdict(Pack(), chargeCapacity: 30, ac: false));
        }

        [Theory]
        [InlineData(11400, 81, 3900, 3900, 0, 4000, 65)]    // over-temperature comes first
        [InlineData(11400, 30, 4150, 3600, 0, 4000, 64)]    // cell spread 550 mV
        [InlineData(12000, 30, 3900, 3900, 0, 4000, 68)]    // design voltage of no known pack
        [InlineData(11400, 30, 3900, 3900, 3900, 4000, 64)] // 3-cell design voltage but four cells read
        [InlineData(11400, 30, 3900, 3900, 0, 4401, 71)]    // full charge above 110% of design
        public void FunctionalTestReportsHardFailuresBeforeTheChargeLevel(int designVoltage, int temperature, int cell1,
            int cell2, int cell4, int fullCharge, int expected)
        {
            var info = Pack((ushort)designVoltage, (ushort)temperature, (ushort)cell1, (ushort)cell2, 3920, (ushort)cell4, (ushort)fullCharge);
            Assert.Equal(expected, Verdict(info, chargeCapacity: 30));
        }

        [Fact]
        public void FunctionalTestQualifiersFollowTheirPriority()
        {
            // low ambient temperature hides a calibration need; missing AC marks it
            Assert.Equal(5, Verdict(Pack(maxError: 6), ac: false, lowTemp: true));
            Assert.Equal(33, Verdict(Pack(maxError: 6), ac: false));
            // no charging counts as multi-battery only when a second battery is there
            Assert.Equal(0, Verdict(Pack(), batteryCharge: false));
            Assert.Equal(2, Verdict(Pack(), batteryCharge: false, batteryCount: 2));
        }

        [Fact]
        public void ChargeTestIsSkippedWithoutItsPreconditions()
        {
            var logic = new BatteryFunctionalTest();
            Assert.Equal(0xFF, logic.HpBatteryChargeTestLogic(Pack(), true, 80, false, true, true, false, false, 1));
            Assert.Equal(66, logic.HpBatteryChargeTestLogic(Pack(current: 0), true, 80, true, true, true, false, false, 1));
        }

        [Theory]
        [InlineData(15400, 10000)]
        [InlineData(11550, 7600)]
        [InlineData(7700, 5000)]
        public void ChargeTestFlagsTrickleOverchargeAtTheExactDesignVoltages(int designVoltage, int voltage)
        {
            var pack = Pack((ushort)designVoltage, voltage: (ushort)voltage, current: 1000);
            Assert.Equal(72, new BatteryFunctionalTest().HpBatteryChargeTestLogic(pack, true, 80, true, true, true, false, false, 1));
        }

        [Fact]
        public void DecodeReadsTheManufacturerAndSerialNumber()
        {
            var decode = new BatteryTestDecode();
            Assert.Equal(3, decode.GetBatteryWarrantyLength("312-1"));
            Assert.Equal(600, decode.GetBatteryDesignCycleCount("312-1"));
            Assert.Equal(1, decode.GetBatteryCalibrationType("312-1"));
            Assert.Equal(PACK_SUPPLIER.PACK_SUPPLIER_SIMPLO, decode.BatteryGetPackSupplier("312-1"));
            uint year = 0, month = 0, day = 0;
            Assert.True(decode.GetBatteryDateFromSerialNumber("0123 2019/05/17", ref year, ref month, ref day));
            Assert.Equal(new uint[] { 2019, 5, 17 }, new[] { year, month, day });
        }

        [Fact]
        public void DecodeHandlesTheShortFormAndTheUsDate()
        {
            var decode = new BatteryTestDecode();
            Assert.Equal(3, decode.GetBatteryWarrantyLength("812-1"));
            Assert.Equal(1000, decode.GetBatteryDesignCycleCount("38-2"));
            Assert.Equal(PACK_SUPPLIER.PACK_SUPPLIER_DYNAPACK, decode.BatteryGetPackSupplier("38-2"));
            Assert.Equal(PACK_SUPPLIER.PACK_SUPPLIER_MAX, decode.BatteryGetPackSupplier("38-C"));
            uint year = 0, month = 0, day = 0;
            Assert.True(decode.GetBatteryDateFromSerialNumber("SN 05/17/2019", ref year, ref month, ref day));
            Assert.Equal(2019u, year);
            Assert.False(decode.GetBatteryDateFromSerialNumber("SN 1999/05/17", ref year, ref month, ref day));
        }

        [Fact]
        public void DeepDischargeCheckUsesSupplierAndManufactureYear()
        {
            var decode = new BatteryTestDecode();
            var info = Pack(cell1: 1800);
            var old = new BatteryData { Manufacturer = "312-2", SerialNumber = "X 2017/01/01" };
            decode.BatteryCheckDeepDischargeAndLowVoltage(ref old, ref info);
            Assert.True(old.LowVoltageDisable);
            Assert.True(old.DeepDischarge);

            var unknown = new BatteryData { Manufacturer = "ABCD", SerialNumber = "X 2017/01/01" };
            decode.BatteryCheckDeepDischargeAndLowVoltage(ref unknown, ref info);
            Assert.False(unknown.LowVoltageDisable || unknown.DeepDischarge);

            // Sony packs, and Samsung packs made before 2018, are not checked
            var sony = new BatteryData { Manufacturer = "312-9", SerialNumber = "X 2017/01/01" };
            decode.BatteryCheckDeepDischargeAndLowVoltage(ref sony, ref info);
            Assert.False(sony.LowVoltageDisable || sony.DeepDischarge);
            var samsung = new BatteryData { Manufacturer = "312-5", SerialNumber = "X 2017/01/01" };
            decode.BatteryCheckDeepDischargeAndLowVoltage(ref samsung, ref info);
            Assert.False(samsung.LowVoltageDisable || samsung.DeepDischarge);
        }

        [Fact]
        public void BatteryInfoKeepsACtLabelShorterThanFourteen()
        {
            var raw = new byte[128];
            System.Text.Encoding.ASCII.GetBytes("6BZLU0").CopyTo(raw, 62);
            string xml = null;
            Assert.True(CaslSdkHelper.ConvertBatteryInfoArrayToXml(raw, ref xml));
            Assert.Contains("<CTLabel>6BZLU0</CTLabel>", xml);
        }
    }
}
