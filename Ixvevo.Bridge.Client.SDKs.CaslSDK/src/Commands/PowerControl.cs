// The client SDK's power control commands: the battery information that the battery test reads.
using System;
using System.Threading.Tasks;
using Ixvevo.Bridge.Client.SDKs.CaslSDK.Helper;
using Ixvevo.Bridge.Client.SDKs.WMISDK;
using Newtonsoft.Json.Linq;

namespace Ixvevo.Bridge.Client.SDKs.CaslSDK.Commands
{
    public class PowerControl
    {
        #region GetBatteryInfo

        /// <summary>
        /// Reads one battery's information (the battery index in, 128 bytes out) as the GetBatteryInfoOutput XML of
        /// CaslSdkHelper.ConvertBatteryInfoArrayToXml; returns false and leaves szBatteryInfo unchanged on a nonzero
        /// return code or any exception.
        /// </summary>
        public bool GetBatteryInfo(byte byteBatteryIndex, ref string szBatteryInfo)
        {
            #region Declaration
            var ret = false;
            #endregion

            try
            {
                var task = Task.Run(async () =>
                {
                    int clientCommand = (int)Command.Read;
                    int commandData = (int)CommandTypes.BatteryInfo;
                    int argument = (int)InputOutputDataBytes.Bytes1;
                    byte[] inputData = new byte[] { byteBatteryIndex };
                    int outputSize = (int)InputOutputDataBytes.Bytes128;

                    return await WMIHelper.ExecuteBiosWmiCommandAsync(clientCommand, commandData, argument, inputData, outputSize);
                });
                task.Wait();

                if (task.Result["returnCode"].ToObject<int>() == 0)
                {
                    ret = CaslSdkHelper.ConvertBatteryInfoArrayToXml(task.Result["returnData"].ToObject<byte[]>(), ref szBatteryInfo);
                }
            }
            catch (Exception)
            {
            }

            return ret;
        }

        #endregion
    }
}
