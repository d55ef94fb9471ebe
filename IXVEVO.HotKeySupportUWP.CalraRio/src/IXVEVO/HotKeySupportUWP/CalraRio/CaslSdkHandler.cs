// The COM server's handler: ICaslSdkHandler over the client SDK's commands (hotkeys, platform and USB Type-C,
// privacy panel, smart adapter), each member calling the command its name says.
using System;
using System.Runtime.InteropServices;
using Ixvevo.Bridge.Client.SDKs.CaslSDK.Commands;
using Ixvevo.Bridge.Client.SDKs.CaslSDK.Helper;

namespace IXVEVO.HotKeySupportUWP.CalraRio
{
    [ComVisible(true), Guid("5B7B0C4E-2F1A-4C7D-9E3B-8A6D1F0C2E95"), ClassInterface(ClassInterfaceType.None)]
    public class CaslSdkHandler : ICaslSdkHandler
    {
        private readonly HotKeys hotKeys = new HotKeys();
        private readonly Platform platform = new Platform();
        private readonly PrivacyPanel privacyPanel = new PrivacyPanel();
        private readonly SmartAdapter smartAdapter = new SmartAdapter();

        public bool GetUsbcSupported()
        {
            bool bSupported = false;
            platform.GetUsbcSupported(ref bSupported);
            return bSupported;
        }

        /// <summary>
        /// The USB Type-C configuration; all zeros and false when it cannot be read.
        /// </summary>
        private USBTypeCInfo GetUSBCConfiguration()
        {
            USBTypeCInfo usbTypeCInfo = new USBTypeCInfo();
            platform.GetUSBCConfiguration(ref usbTypeCInfo);
            return usbTypeCInfo;
        }

        public int GetNumberOfUsbPorts() { return GetUSBCConfiguration().NumberOfPorts; }

        public int GetSizeOfUsbPort() { return GetUSBCConfiguration().SizeOfPort; }

        public bool GetBasicUsbSupport() { return GetUSBCConfiguration().BasicUsbSupport; }

        public bool GetUsb31Gen2Support() { return GetUSBCConfiguration().Usb31Gen2Support; }

        public bool GetUsbUpstreamPowerDeliverySupport() { return GetUSBCConfiguration().UpstreamPowerDeliverySupport; }

        public bool GetUsbDownstreamPowerDeliverySupport() { return GetUSBCConfiguration().DownstreamPowerDeliverySupport; }

        public bool GetUsbDisplayPortSupport() { return GetUSBCConfiguration().DisplayPortSupport; }

        public bool GetUsbThunderboltSupport() { return GetUSBCConfiguration().ThunderboltSupport; }

        public bool GetUsbDisplayPortLaneX2Support() { return GetUSBCConfiguration().DisplayPortLaneX2Support; }

        public bool GetUsbDisplayPortLaneX4Support() { return GetUSBCConfiguration().DisplayPortLaneX4Support; }

        public int GetUsbMaxUpstreamPower() { return GetUSBCConfiguration().MaxUpstreamPower; }

        public int GetUsbMaxDownstreamPower() { return GetUSBCConfiguration().MaxDownstreamPower; }

        public bool GetSingleScanCodeSupported()
        {
            bool bSupported = false;
            hotKeys.GetSingleScanCodeSupported(ref bSupported);
            return bSupported;
        }

        public ulong GetSingleScanCode()
        {
            ulong ulSingleScanCode = 0;
            hotKeys.GetSingleScanCode(ref ulSingleScanCode);
            return ulSingleScanCode;
        }

        public bool SetSingleScanCode(ulong ulSingleScanCode)
        {
            return hotKeys.SetSingleScanCode(ulSingleScanCode);
        }

        public ulong GetLastHotKey()
        {
            ulong ulLastHotKey = 0;
            hotKeys.GetLastHotKey(ref ulLastHotKey);
            return ulLastHotKey;
        }

        /// <summary>
        /// The panel's state code (PRIVACY_PANEL); -1 when it cannot be read or has no code.
        /// </summary>
        public int GetPrivacyPanelState()
        {
            int privacyPanelState = -1, visibilityLevel = 0;
            bool support = false;
            GetPrivacyPanelStateEx(ref privacyPanelState, ref visibilityLevel, ref support);
            return privacyPanelState;
        }

        public bool SetPrivacyPanelState(int iStatus)
        {
            return SetPrivacyPanelStateEx(iStatus, (int)PRIVACY_PANEL.PRIVACY_PANEL_NONE);
        }

        public bool GetPrivacyPanelStateEx(ref int privacyPanelState, ref int visibilityLevel, ref bool support)
        {
            string szState = null;
            if (!privacyPanel.GetSupported(ref support) || !privacyPanel.GetState(ref szState))
            {
                return false;
            }
            var xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.LoadXml(szState);
            string state = xmlDoc.GetElementsByTagName("State")[0].InnerText;
            privacyPanelState = -1;
            for (int code = (int)PRIVACY_PANEL.PRIVACY_PANEL_NOT_SUPPORTED; code <= (int)PRIVACY_PANEL.PRIVACY_PANEL_OFF; code++)
            {
                if (CaslSdkHelper.ConvertPrivacyPanelStateToString(code) == state)
                {
                    privacyPanelState = code;
                }
            }
            visibilityLevel = Convert.ToInt32(xmlDoc.GetElementsByTagName("Visibility")[0].InnerText);
            return true;
        }

        /// <summary>
        /// Sends the state and adjustment (PRIVACY_PANEL codes) by their names; a code without a name is refused.
        /// </summary>
        public bool SetPrivacyPanelStateEx(int iStatus, int adjustment)
        {
            return privacyPanel.SetState("<SetPrivacyPanelStateInput xmlns=\"schemas-hp-com.casl\"><Input><Data><State>" + NameOf(iStatus)
                + "</State><Adjustment>" + NameOf(adjustment) + "</Adjustment></Data></Input></SetPrivacyPanelStateInput>");
        }

        private static string NameOf(int code)
        {
            return ((PRIVACY_PANEL)code).ToString().Replace("PRIVACY_PANEL_", "").Replace("_", "");
        }

        public ulong GetSmartAdapterStatus()
        {
            ulong ulStatus = 0;
            smartAdapter.GetStatus(ref ulStatus);
            return ulStatus;
        }

        public void RegFreeCOMHello(string message)
        {
            Console.WriteLine(message);
        }
    }
}
