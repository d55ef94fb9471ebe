using System.Runtime.InteropServices;

namespace IXVEVO.HotKeySupportUWP.CalraRio
{
    /// <summary>
    /// COM clients bind to this GUID and IUnknown vtable layout, so members must keep this order
    /// and signatures; reordering, inserting or removing a method breaks existing callers.
    /// </summary>
    [ComVisible(true), Guid("D03C2FC5-7E7E-4BE1-85C6-C579F534AECA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICaslSdkHandler
    {
        bool GetUsbcSupported();
        int GetNumberOfUsbPorts();
        int GetSizeOfUsbPort();
        bool GetBasicUsbSupport();
        bool GetUsb31Gen2Support();
        bool GetUsbUpstreamPowerDeliverySupport();
        bool GetUsbDownstreamPowerDeliverySupport();
        bool GetUsbDisplayPortSupport();
        bool GetUsbThunderboltSupport();
        bool GetUsbDisplayPortLaneX2Support();
        bool GetUsbDisplayPortLaneX4Support();
        int GetUsbMaxUpstreamPower();
        int GetUsbMaxDownstreamPower();
        bool GetSingleScanCodeSupported();
        ulong GetSingleScanCode();
        /// <summary>
        /// Returns false when the scan code could not be set.
        /// </summary>
        bool SetSingleScanCode(ulong ulSingleScanCode);
        ulong GetLastHotKey();
        int GetPrivacyPanelState();
        bool SetPrivacyPanelState(int iStatus);
        /// <summary>
        /// The return value reports whether the call succeeded; the three ref values are outputs
        /// and are only meaningful when it returns true.
        /// </summary>
        bool GetPrivacyPanelStateEx(ref int privacyPanelState, ref int visibilityLevel, ref bool support);
        bool SetPrivacyPanelStateEx(int iStatus, int adjustment);
        ulong GetSmartAdapterStatus();
        void RegFreeCOMHello(string message);
    }
}
