using System;
using System.Threading.Tasks;
using Ixvevo.Bridge.Client.SDKs.CaslSDK.Helper;
using Newtonsoft.Json.Linq;
using Ixvevo.Bridge.Client.SDKs.WMISDK;

namespace Ixvevo.Bridge.Client.SDKs.CaslSDK.Commands
{
    /// <summary>
    /// Wraps the firmware WMI hotkey commands. Every method blocks until the call finishes and
    /// reports failure by returning false instead of throwing.
    /// </summary>
    public class HotKeys
    {  
        /// <summary>
        /// Get a hotkey eligible to be used during SM
        /// </summary>
        /// <param name="ulSingleScanCode">Keyboard scancode</param>        
        public bool GetSingleScanCode(ref UInt64 ulSingleScanCode)
        {
            bool status = false;
            try
            {
                // The async WMI call runs on a pool thread and the caller blocks on Wait(). This
                // keeps a caller's synchronization context from deadlocking the continuation.
                Task<JObject> t = Task.Run(async () =>
                {
                    int command = 1;
                    int data = 9;
                    int sizeIn = 0;
                    byte[] dataIn = null;
                    int sizeOut = 4;
                    return await WMIHelper.ExecuteBiosWmiCommandAsync(command, data, sizeIn, dataIn, sizeOut);
                });

                t.Wait();

                // On a non-success return code the ref argument is left unchanged and false is
                // returned.
                if (t.Result["returnCode"].ToObject<int>() == (int)ApiResults.Success)
                {
                    // The call only succeeds if the four returned bytes convert to a value. A
                    // short or malformed buffer yields false even though the firmware reported
                    // success.
                    status = CaslSdkHelper.ConvertByteToWord(t.Result["returnData"].ToObject<byte[]>(), ref ulSingleScanCode);
                }
            }
            catch (Exception ex) //do nothing
            {
            }
            return status;
        }

        /// <summary>
        /// Check if the platform supports hotkeys 
        /// </summary>
        /// <param name="bSupported">Specifies whether the hotkeys are supported or not, 'true' if supported or else 'false'</param>
        public bool GetSingleScanCodeSupported(ref bool bSupported)
        {
            UInt64 ulSingleScanCode = 0;

            bool status = true;
            try
            {
                // Support is inferred from whether a read succeeds. GetSingleScanCode catches its
                // own exceptions, so status normally stays true and only bSupported carries the
                // result.
                bSupported = GetSingleScanCode(ref ulSingleScanCode);
            }
            catch (Exception ex)
            {
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Sets a hotkey eligible to be used during SM
        /// </summary>
        /// <param name="ulSingleScanCode">Keyboard scancode</param>        
        public bool SetSingleScanCode(UInt64 ulSingleScanCode)
        {
            bool status = false;
            try
            {
                Task<JObject> t = Task.Run(async () =>
                {
                    int command = 2;
                    int data = 9;
                    int sizeIn = 4;
                    // The buffer length must match sizeIn (4) for the firmware to accept the scan
                    // code.
                    byte[] dataIn = new byte[4];
                    CaslSdkHelper.ConvertWordToBytes(ulSingleScanCode, dataIn);
                    int sizeOut = 0;
                    return await WMIHelper.ExecuteBiosWmiCommandAsync(command, data, sizeIn, dataIn, sizeOut);
                });

                t.Wait();

                // No data is returned (sizeOut is 0), so the return code alone decides success.
                if (t.Result["returnCode"].ToObject<int>() == (int)ApiResults.Success)
                {
                    status = true;
                }
            }
            catch
            {
            }

            return status;
        }

        /// <summary>
        /// Get last hotkey pressed
        /// </summary>
        /// <param name="ulLastHotKey">Value of the last pressed hotkey</param>        
        public bool GetLastHotKey(ref UInt64 ulLastHotKey)
        {
            bool status = false;
            try
            {
                Task<JObject> t = Task.Run(async () =>
                {
                    int command = 1;
                    int data = 10;
                    int sizeIn = 0;
                    byte[] dataIn = null;
                    int sizeOut = 4;
                    return await WMIHelper.ExecuteBiosWmiCommandAsync(command, data, sizeIn, dataIn, sizeOut);
                });

                t.Wait();

                if (t.Result["returnCode"].ToObject<int>() == (int)ApiResults.Success)
                {
                    status = CaslSdkHelper.ConvertByteToWord(t.Result["returnData"].ToObject<byte[]>(), ref ulLastHotKey);
                }
            }
            catch (Exception ex)//do nothing
            {
            }
            return status;
        }
    }
}
