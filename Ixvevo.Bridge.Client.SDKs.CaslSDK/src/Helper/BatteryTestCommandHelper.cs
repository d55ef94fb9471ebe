using System; 
using System.Xml; 
using System.Threading.Tasks; 
using Windows.System.Power; 
using Ixvevo.Bridge.Client.SDKs.CaslSDK.Commands; 

namespace Ixvevo.Bridge.Client.SDKs.CaslSDK.Helper 
{ 
    public class BatteryTestCommandHelper 
    { 
        const UInt16 BATT_STATUS_OVER_CHARGED_ALARM = 0x8000; 
        const UInt16 BATT_STATUS_OVER_TEMP_ALARM = 0x1000; 
 
        public ChargeControlSupport ChargeControlSupported; 
        XmlDocument[] TestBatteryXmlData = new XmlDocument[2]; 
 
        public const int BAT_MANUF_SIGNATURE_BYTE1 = 0x2D; 
        public const int BAT_MANUF_SIGNATURE_BYTE2 = 0x41; 
 
        public const byte BAT_CTLABEL_SIGNATURE_BYTE1 = 0x00; 
        public const byte BAT_CTLABEL_SIGNATURE_BYTE2 = 0x01; 
 
        public const String ANTI_COUNTERFEIT_BATTERY_STRING_1 = "HRDWFEATS=NONHPBATDET:1"; 
        public const String ANTI_COUNTERFEIT_BATTERY_STRING_2 = "HRDWFEATS"; 
        public const String ANTI_COUNTERFEIT_BATTERY_STRING_3 = "NONHPBATDET:1"; 
 
        public bool GetACPowerStatus() 
        { 
            // Only NotPresent counts as off mains; an inadequate supply still returns true.
            if (PowerManager.PowerSupplyStatus == PowerSupplyStatus.NotPresent) 
            { 
                return false; 
            } 
            return true; 
        } 
 
        public bool GetSmartAdapterStatus(ref ulong ACAdapterStatus) 
        { 
            SmartAdapter _smartObj = new SmartAdapter(); 
 
            // A failed query returns false, so the caller cannot tell it apart from a rejected
            // adapter except by ACAdapterStatus, which may hold whatever the query left there.
            if (_smartObj.GetStatus(ref ACAdapterStatus) != true) 
            { 
                return false; 
            } 
 
            // Adapter status codes 2, 3 and 4 count as not accepted; every other code the query
            // returns counts as accepted.
            switch (ACAdapterStatus) 
            { 
                case 2: 
                case 3: 
                case 4: 
                    return false; 
                default: 
                    break; 
            } 
 
            return true; 
        } 
 
        /// <summary>
        /// Each tag must exist in the report, or indexing [0] throws; each numeric tag must hold a
        /// decimal integer from 0 to 65535, or Convert.ToUInt16 throws. A null document leaves both
        /// ref arguments unchanged.
        /// </summary>
        public void ParseBatteryData(XmlDocument BatteryXmlData, ref BatteryData BatteryData, ref BatteryFunctionalTest.BatteryInfo BatteryInfo) 
        { 
            // Null is accepted so a missing report leaves the previous readings in place.
            if (BatteryXmlData != null) 
            { 
                // GetElementsByTagName searches the whole document, so the first matching element
                // is used wherever it sits.
                XmlNodeList BatteryDataNodeList = BatteryXmlData.GetElementsByTagName("Manufacturer"); 
                BatteryData.Manufacturer = BatteryDataNodeList[0].InnerText; 
 
                BatteryDataNodeList = BatteryXmlData.GetElementsByTagName("SerialNumber"); 
                BatteryData.SerialNumber = BatteryDataNodeList[0].InnerText; 
                 
                BatteryDataNodeList = BatteryXmlData.GetElementsByTagName("CTLabel"); 
                BatteryData.CTLabel = BatteryDataNodeList[0].InnerText;  
 
                BatteryDataNodeList = BatteryXmlData.GetElementsByTagName("RemainingCapacity"); 
                BatteryData.RemainingCapacity = Convert.ToUInt16(BatteryDataNodeList[0].InnerText);  
 
                BatteryDataNodeList = BatteryXmlData.GetElementsByTagName("CellVoltage1"); 
                BatteryInfo.CellVoltage1 = Convert.ToUInt16(BatteryDataNodeList[0].InnerText); 
               
                BatteryDataNodeList = BatteryXmlData.GetElementsByTagName("CellVoltage2"); 
                BatteryInfo.CellVoltage2 = Convert.ToUInt16(BatteryDataNodeList[0].InnerText); 
 
                BatteryDataNodeList = BatteryXmlData.GetElementsByTagName("CellVoltage3"); 
                BatteryInfo.CellVoltage3 = Convert.ToUInt16(BatteryDataNodeList[0].InnerText); 
 
                BatteryDataNodeList = BatteryXmlData.GetElementsByTagName("CellVoltage4"); 
                BatteryInfo.CellVoltage4 = Convert.ToUInt16(BatteryDataNodeList[0].InnerText); 
 
                BatteryDataNodeList = BatteryXmlData.GetElementsByTagName("Current"); 
                BatteryInfo.Current = Convert.ToUInt16(BatteryDataNodeList[0].InnerText); 
 
                BatteryDataNodeList = BatteryXmlData.GetElementsByTagName("CycleCount"); 
                BatteryInfo.CycleCount = Convert.ToUInt16(BatteryDataNodeList[0].InnerText); 
 
                BatteryDataNodeList = BatteryXmlData.GetElementsByTagName("DesignCapacity"); 
                BatteryInfo.DesignCapacity = Convert.ToUInt16(BatteryDataNodeList[0].InnerText); 
 
                BatteryDataNodeList = BatteryXmlData.GetElementsByTagName("DesignVoltage"); 
                BatteryInfo.DesignVoltage = Convert.ToUInt16(BatteryDataNodeList[0].InnerText); 
 
                BatteryDataNodeList = BatteryXmlData.GetElementsByTagName("LastFullChargeCapacity"); 
                BatteryInfo.FullChargeCapacity = Convert.ToUInt16(BatteryDataNodeList[0].InnerText); 
 
                BatteryDataNodeList = BatteryXmlData.GetElementsByTagName("MaxError"); 
                BatteryInfo.MaxError = Convert.ToUInt16(BatteryDataNodeList[0].InnerText); 
 
                BatteryDataNodeList = BatteryXmlData.GetElementsByTagName("StatusWord"); 
                BatteryInfo.StatusWord = Convert.ToUInt16(BatteryDataNodeList[0].InnerText); 
 
                BatteryDataNodeList = BatteryXmlData.GetElementsByTagName("Temperature"); 
                BatteryInfo.Temperature = Convert.ToUInt16(BatteryDataNodeList[0].InnerText); 
 
                BatteryDataNodeList = BatteryXmlData.GetElementsByTagName("Voltage"); 
                BatteryInfo.Voltage = Convert.ToUInt16(BatteryDataNodeList[0].InnerText); 
            } 
        } 
 
        /// <summary>
        /// The out value is 0 on entry, so it is only meaningful when Supported is returned.
        /// </summary>
        public ChargeControlSupport GetChargeControlStatus(out ulong ulBatteryChargeControl) 
        { 
            ulBatteryChargeControl = 0; 
            Diagnostics BatteryChargeControl = new Diagnostics(); 
 
            // The override reading is preferred; the plain charge-control reading is asked for
            // only when the override query fails.
            if (BatteryChargeControl.GetBatteryChargeControlOverride(ref ulBatteryChargeControl)) 
            { 
                return ChargeControlSupport.Supported; 
            } 
            else if (BatteryChargeControl.GetBatteryChargeControl(ref ulBatteryChargeControl)) 
            { 
                return ChargeControlSupport.Supported; 
            } 
            else 
            { 
                return ChargeControlSupport.NotSupported; 
            } 
        } 
 
        /// <summary>
        /// Returns false only when both set calls fail.
        /// </summary>
        public bool SetBatteryChargeState(byte BatteryIndex, ChargeControl ChargeState) 
        { 
            ulong InputOptions = new ulong(); 
            Diagnostics BatteryChargeControl = new Diagnostics(); 
 
            // Battery index 99 is sent as 0 in the override request only; the fallback below sends
            // the raw index, so 99 stays 99 there.
            InputOptions = (BatteryIndex == 99) ? 0UL : BatteryIndex; 
            // Bits 0-7 hold the battery index and bits 8-15 the charge state, e.g. index 1 with
            // state 2 gives 0x0201.
            InputOptions |= ((ulong)(byte)ChargeState << 8); 
 
            // The override call is tried first; the plain charge-control call is used only when
            // the override call fails.
            if (!BatteryChargeControl.SetBatteryChargeControlOverride(InputOptions)) 
            { 
                InputOptions = BatteryIndex; 
                InputOptions |= ((ulong)(byte)ChargeState << 8); 
 
                if (!BatteryChargeControl.SetBatteryChargeControl(InputOptions)) 
                { 
                    return false; 
                } 
            } 
            // This waits 3 seconds on the calling thread after either call succeeds, so the new
            // charge state can take effect before the next reading.
            System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(3)).Wait(); 
 
            return true; 
        } 
    } 
}
