using System;

namespace Ixvevo.Bridge.Client.SDKs.CaslSDK.Helper
{
    /// <summary>
    /// Holds only the nested struct below; the class has no members of its own.
    /// </summary>
    public partial class BatteryTestDecode
    {
        public struct SYSDIAGBATTERIESTYPE
        {
            public string ManufacturerName;
            public string SystemID;
            public UInt16 Type;
        }
    }
    
}
