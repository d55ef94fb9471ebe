using System;
using Xunit;

namespace LANRAVAN.Tests
{
    /// <summary>The client firmware SDK's jobs and its COM server's, run as ClientHost runs them on the stand-in's BIOS
    /// (each puts back what it writes), and the rules they rest on.</summary>
    [Collection("BIOS")]
    public class FirmwareTests
    {
        private static string Run(string line)
        {
            return ClientHost.Program.Run(ConsoleHost.Program.Split(line));
        }

        [Fact]
        public void ScanCodeSetIsReadBack()
        {
            try
            {
                Assert.Equal("SetSingleScanCode: True", Run("hotkey-set 57427"));
                Assert.Equal("GetSingleScanCode: True, 57427", Run("hotkey-get"));
                Assert.Equal("GetLastHotKey: True, 57420", Run("hotkey-last"));
            }
            finally
            {
                Run("hotkey-set 57352");
            }
        }

        [Fact]
        public void PrivacyStateSetIsReadBack()
        {
            try
            {
                Assert.Equal("SetState: True", Run("privacy-set On Increase"));
                Assert.EndsWith("<Data><State>On</State><Visibility>3</Visibility></Data></Output></GetPrivacyPanelStateOutput>", Run("privacy-get"));
                Assert.StartsWith("GetSupported: True, True\n", Run("privacy-get"));
            }
            finally
            {
                Run("privacy-set Off Decrease");
            }
        }

        [Fact]
        public void PlatformAndUsbTypeCComeBack()
        {
            Assert.Equal("GetManufacturer: True, IXVEVO\nGetModelName: True, IXVEVO Lab Notebook 14\nGetUsbcSupported: True, True", Run("platform"));
            Assert.Equal("GetUSBCConfiguration: True, NumberOfPorts 2, SizeOfPort 6, BasicUsbSupport True, Usb31Gen2Support False, "
                + "UpstreamPowerDeliverySupport False, DownstreamPowerDeliverySupport True, DisplayPortSupport True, ThunderboltSupport True, "
                + "DisplayPortLaneX2Support True, DisplayPortLaneX4Support False, MaxUpstreamPower 0, MaxDownstreamPower 100", Run("usbc"));
        }

        [Fact]
        public void AdapterStatusComesBack()
        {
            Assert.Equal("GetStatus: True, 1", Run("adapter"));
        }

        [Fact]
        public void WarrantyDateSetIsReadBack()
        {
            try
            {
                Assert.Equal("SetWarranty: True", Run("warranty-set 2028-06-30"));
                Assert.Equal("GetWarranty: True, " + new DateTime(2028, 6, 30).ToString("d"), Run("warranty-get"));
            }
            finally
            {
                Run("warranty-set 2027-01-31");
            }
        }

        [Fact]
        public void ChargeControlSetIsReadBackAndARefusedSetIsFalse()
        {
            try
            {
                Assert.Equal("SetBatteryChargeControl: True", Run("charge-set 513"));
                Assert.Equal("GetBatteryChargeControl: True, 513", Run("charge-get"));
                // charge state 7 is none the BIOS knows
                Assert.Equal("SetBatteryChargeControl: False", Run("charge-set 1793 override"));
                Assert.Equal("GetBatteryChargeControl: True, 0", Run("charge-get override"));
            }
            finally
            {
                Run("charge-set 0");
            }
        }

        [Fact]
        public void BatteryTestPassesTheGoodBatteryAndFindsTheWornOneWeak()
        {
            Assert.StartsWith("GetBatteryTest: True, overall 0, logic 0, charge 255, charge capacity 95%", Run("battery-test 0"));
            Assert.StartsWith("GetBatteryTest: True, overall 48, logic 48, charge 255, charge capacity 40%", Run("battery-test 1"));
        }

        [Fact]
        public void RegisteredBatteryEventArrivesAndASecondRegistrationIsRefused()
        {
            Assert.Equal("Register: True", Run("event-register battery"));
            try
            {
                Assert.Equal("Register: False", Run("event-register battery"));
                Run("charge-set 513");
                Assert.Equal("BatteryEvent: 513", Run("event-wait"));
            }
            finally
            {
                Assert.Equal("UnRegister: True", Run("event-unregister battery"));
                Run("charge-set 0");
            }
        }

        [Fact]
        public void ComClientCallsTheHandlerThroughItsInterface()
        {
            try
            {
                Assert.Equal("SetPrivacyPanelStateEx: True", Run("casl SetPrivacyPanelStateEx 254 2"));
                Assert.Equal("GetPrivacyPanelStateEx: True, 254, 3, True", Run("casl GetPrivacyPanelStateEx"));
                Assert.Equal("SetPrivacyPanelState: False", Run("casl SetPrivacyPanelState 253"));
                Assert.Equal("SetSingleScanCode: True", Run("casl SetSingleScanCode 57400"));
                Assert.Equal("GetSingleScanCode: 57400", Run("casl GetSingleScanCode"));
                Assert.Equal("GetNumberOfUsbPorts: 2", Run("casl GetNumberOfUsbPorts"));
                Assert.Equal("GetSmartAdapterStatus: 1", Run("casl GetSmartAdapterStatus"));
            }
            finally
            {
                Run("privacy-set Off Decrease");
                Run("hotkey-set 57352");
            }
        }

        [Fact]
        public void PrivacyStateOfNoKnownNameIsNotSent()
        {
            Assert.Equal("SetState: False", Run("privacy-set Dim"));
            Assert.Contains("<State>Off</State><Visibility>2</Visibility>", Run("privacy-get"));
        }
    }
}
