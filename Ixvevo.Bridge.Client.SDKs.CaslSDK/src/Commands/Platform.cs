using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvevo.Bridge.Client.SDKs.SmbiosSDK;
using Newtonsoft.Json.Linq;
using Ixvevo.Bridge.Client.SDKs.WMISDK;

namespace Ixvevo.Bridge.Client.SDKs.CaslSDK.Commands
{
    /// <summary>
    /// Capabilities summarised across all USB Type-C ports. Flags are true if any port reports
    /// them, and powers hold the largest value seen.
    /// </summary>
    public struct USBTypeCInfo
    {
        public int NumberOfPorts { get; set; }
        public int SizeOfPort { get; set; }
        public bool BasicUsbSupport { get; set; }
        public bool Usb31Gen2Support { get; set; }
        public bool UpstreamPowerDeliverySupport { get; set; }
        public bool DownstreamPowerDeliverySupport { get; set; }
        public bool DisplayPortSupport { get; set; }
        public bool ThunderboltSupport { get; set; }
        public bool DisplayPortLaneX2Support { get; set; }
        public bool DisplayPortLaneX4Support { get; set; }
        public int MaxUpstreamPower { get; set; }
        public int MaxDownstreamPower { get; set; }
    }

    /// <summary>
	/// Provides API to get platform information for computer systems.
	/// </summary>
    public class Platform
    {
            /// <summary>
            /// Returns the system manufacturer information.
            /// </summary>
            /// <param name="szManufacturer">System manufacturer name.</param>
            /// <returns>'true' if successful or else 'false'.</returns>
            public bool GetManufacturer(ref string szManufacturer)
            {
                bool status = false;
                // String index 4 within SMBIOS type 1 is passed to the helper.
                int index = 4;
                try
                {                
                    Task<List<string>> t = Task.Run(async () => 
                    {
                        return await SMBiosHelper.ReadString((int)ApiConstants.SMBIOS_TYPE1, index);
                    });

                    t.Wait();

                    // Only the first string is used. An empty result throws inside the try, so the
                    // method returns false and leaves szManufacturer unchanged.
                    szManufacturer = t.Result[0];

                    status = true;
                }
                catch
                {           
                }
                return status;
            }

            /// <summary>
            /// Returns the name of this system.
            /// </summary>
            /// <param name="szModelName">The name of this system.</param>
            /// <returns>'true' if successful or else 'false'.</returns>
            public bool GetModelName(ref string szModelName)
            {
                bool status = false;
                // String index 5 within SMBIOS type 1 is passed to the helper.
                int index = 5;
                try
                {
                    Task<List<string>> t = Task.Run(async () =>
                    {
                        return await SMBiosHelper.ReadString((int)ApiConstants.SMBIOS_TYPE1, index);
                    });

                    t.Wait();

                    // An empty result throws and is caught, so the method returns false and
                    // szModelName is left as passed in.
                    szModelName = t.Result[0];

                    status = true;
                }
                catch
                {
                }
                return status;
            }

            /// <summary>
            /// Checks whether USB Type-C is supported
            /// </summary>
            /// <param name="bSupported">'true' if USB Type-C is supported or else 'false'</param>
            /// <returns>'true' if successful or else 'false'.</returns>
            public bool GetUsbcSupported(ref bool bSupported)
            {
                bool status = false;

                try
                {
                    // This uses the same command as GetUSBCConfiguration. Only byte 0 of the
                    // 128-byte reply is read here.
                    Task<JObject> t = Task.Run(async () =>
                    {
                        int command = 131083;
                        int data = 0;
                        int sizeIn = 0;
                        byte[] dataIn = null;
                        int sizeOut = 128;
                    
                        return await WMIHelper.ExecuteBiosWmiCommandAsync(command, data, sizeIn, dataIn, sizeOut);
                    });

                    t.Wait();

                    if (t.Result["returnCode"].ToObject<int>() == (int)ApiResults.Success)
                    {
                        bSupported = true;

                        byte[] platformBuffer = new byte[128];
                        platformBuffer = t.Result["returnData"].ToObject<byte[]>();

                        // A non-zero first byte means supported. For example, 0 gives false and 2
                        // gives true. This overwrites the true assigned just above.
                        Int16 supported = (Int16)(255 & (int)platformBuffer[0]);
                        bSupported = supported > 0 ? true : false;

                        status = true;
                    }
                }
                catch(Exception ex)
                {                   
                }

                return status;

            }

            /// <summary>
            /// Reads the USB Type-C configuration
            /// </summary>
            /// <param name="usbTypeCInfo">USB Type-C configuration info</param>
            /// <returns>'true' if successful or else 'false'.</returns>
            public bool GetUSBCConfiguration(ref USBTypeCInfo usbTypeCInfo)
            {
                bool status = false;

                // Every field is reset first, so a failed or partial read starts from zeros and
                // false instead of the caller's old values.
                usbTypeCInfo.NumberOfPorts = 0;
                usbTypeCInfo.SizeOfPort = 0;
                usbTypeCInfo.BasicUsbSupport = false;
                usbTypeCInfo.Usb31Gen2Support = false;
                usbTypeCInfo.UpstreamPowerDeliverySupport = false;
                usbTypeCInfo.DownstreamPowerDeliverySupport = false;
                usbTypeCInfo.DisplayPortSupport = false;
                usbTypeCInfo.ThunderboltSupport = false;
                usbTypeCInfo.DisplayPortLaneX2Support = false;
                usbTypeCInfo.DisplayPortLaneX4Support = false;
                usbTypeCInfo.MaxUpstreamPower = 0;
                usbTypeCInfo.MaxDownstreamPower = 0;

                try
                {
                    Task<JObject> t = Task.Run(async () =>
                    {
                        int command = 131083;
                        int data = 0;
                        int sizeIn = 0;
                        byte[] dataIn = null;
                        int sizeOut = 128;
                    
                        return await WMIHelper.ExecuteBiosWmiCommandAsync(command, data, sizeIn, dataIn, sizeOut);
                    });

                    t.Wait();

                    if (t.Result["returnCode"].ToObject<int>() == (int)ApiResults.Success)
                    {
                        byte[] platformBuffer = new byte[128];
                        // The reply is taken as returned and replaces the preallocated array. Any
                        // index past its end throws, is caught, and returns false with the fields
                        // filled so far kept.
                        platformBuffer = t.Result["returnData"].ToObject<byte[]>();

                        // Layout: byte 0 is the port count, byte 1 is the record size, and port
                        // records start at offset 2.
                        int numberOfPorts = platformBuffer[0]; // Number of USB Type-C Ports
                        usbTypeCInfo.NumberOfPorts = numberOfPorts;

                        int sizeOfPort = platformBuffer[1]; // Size of each USB Type-C Port
                        usbTypeCInfo.SizeOfPort = sizeOfPort;

                        int portCount = 2;

                        // Records are walked by stepping sizeOfPort bytes. For example, a size of
                        // 8 gives offsets 2, 10 and 18 for three ports. A port count of 0 leaves
                        // all defaults and still returns true.
                        for (int i = 0; i < numberOfPorts; i++, portCount += sizeOfPort)
                        {
                            byte byteBasicSupport = platformBuffer[portCount];

                            int basicUSBSupport = byteBasicSupport & 0x01;
                            // Each flag only ever turns on. A later port without the bit does not
                            // clear it, so the result is the OR across ports.
                            usbTypeCInfo.BasicUsbSupport = (basicUSBSupport == 1) ? true : usbTypeCInfo.BasicUsbSupport;

                            int usb31Gen2Support = (byteBasicSupport & 0x02) >> 1;
                            usbTypeCInfo.Usb31Gen2Support = (usb31Gen2Support == 1) ? true : usbTypeCInfo.Usb31Gen2Support;

                            int usbDeviceImpl = (byteBasicSupport & 0x04) >> 2;
                            usbTypeCInfo.UpstreamPowerDeliverySupport = (usbDeviceImpl == 1) ? true : usbTypeCInfo.UpstreamPowerDeliverySupport;

                            int pdImpl = (byteBasicSupport & 0x08) >> 3;
                            usbTypeCInfo.DownstreamPowerDeliverySupport = (pdImpl == 1) ? true : usbTypeCInfo.DownstreamPowerDeliverySupport;

                            int dpMode = (byteBasicSupport & 0x16) >> 4;
                            usbTypeCInfo.DisplayPortSupport = (dpMode == 1) ? true : usbTypeCInfo.DisplayPortSupport;

                            int tbtMode = (byteBasicSupport & 0x32) >> 5;
                            usbTypeCInfo.ThunderboltSupport = (tbtMode == 1) ? true : usbTypeCInfo.ThunderboltSupport;

                            // Two bytes are combined, and the mask keeps the low 10 bits, so the
                            // value is capped at 1023.
                            int maxDownstreamPower = (platformBuffer[portCount + 3] | platformBuffer[portCount + 3 + 1]) & 0x3FF;
                            // The largest downstream power across ports is kept.
                            usbTypeCInfo.MaxDownstreamPower = (maxDownstreamPower > usbTypeCInfo.MaxDownstreamPower) ? maxDownstreamPower : usbTypeCInfo.MaxDownstreamPower;

                            byte byteDPLaneSupport = platformBuffer[portCount + 3 + 2];

                            // Lane bits come from a separate byte. Bit 0 maps to the x2 flag and
                            // bit 1 to the x4 flag.
                            int dpLaneSupport = byteDPLaneSupport & 0x01;
                            usbTypeCInfo.DisplayPortLaneX2Support = (dpLaneSupport == 1) ? true : usbTypeCInfo.DisplayPortLaneX2Support;

                            int dpLaneX4Support = (byteDPLaneSupport & 0x02) >> 1;
                            usbTypeCInfo.DisplayPortLaneX4Support = (dpLaneX4Support == 1) ? true : usbTypeCInfo.DisplayPortLaneX4Support;
                        }
                        // Success is reported only after every port record is read without an
                        // index error.
                        status = true;
                    }
                }
                catch(Exception ex)
                {               
                }

                return status;
            }
    }
}
