using System;
using Ixvevo.Bridge.Client.SDKs.CaslSDK.Helper;
using System.Threading.Tasks;
using Ixvevo.Bridge.Client.SDKs.WMISDK;
using Newtonsoft.Json.Linq;

namespace Ixvevo.Bridge.Client.SDKs.CaslSDK.Commands
{
    public class SmartAdapter
    {
        #region GetSmartAdapterStatus

        /// <summary>
        /// Reads the power adapter status through a four-byte firmware read; returns false and
        /// leaves ulStatus unchanged on a nonzero return code or any exception.
        /// </summary>
        public bool GetStatus(ref ulong ulStatus)
        {
            #region Declaration
            var ret = false;
            #endregion

            try
            {
                var task = Task.Run(async () =>
                {
                    int clientCommand = (int)Command.Read;
                    int commandData = (int)CommandTypes.SmartAdapterStatus;
                    int argument = 0;
                    byte[] inputData = null;
                    int outputSize = (int)InputOutputDataBytes.Bytes4;

                    return await WMIHelper.ExecuteBiosWmiCommandAsync(clientCommand, commandData, argument, inputData, outputSize);
                });
                task.Wait();

                if (task.Result["returnCode"].ToObject<int>() == 0)
                {
                    var byteBuffer = new byte[(int)InputOutputDataBytes.Bytes4];

                    // The response replaces the preallocated buffer, so the helper below receives
                    // the length the firmware actually returned.
                    byteBuffer = task.Result["returnData"].ToObject<byte[]>();

                    // Success of the whole call depends on the helper accepting the returned
                    // bytes.
                    ret = CaslSdkHelper.ConvertByteToWord(byteBuffer, ref ulStatus);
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
