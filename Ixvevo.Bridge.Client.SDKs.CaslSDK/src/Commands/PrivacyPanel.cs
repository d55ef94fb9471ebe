using System;
using System.Threading.Tasks;
using System.Xml;
using Ixvevo.Bridge.Client.SDKs.CaslSDK.Helper;
using Ixvevo.Bridge.Client.SDKs.WMISDK;
using Newtonsoft.Json.Linq;

namespace Ixvevo.Bridge.Client.SDKs.CaslSDK.Commands
{
    public class PrivacyPanel
    {
        private const string szPrivacyPanelByte = "j4";
        const string szValueProperty = "Value";
        private const string szInstrumentedBIOSNameSpace = @"ROOT\HP\InstrumentedBIOS";
        private const string szBIOSEnumerationWmiClass = "HPBIOS_BIOSString";
        /// <summary>
        /// Sets bIsSupported to false before querying, so a caller never sees a stale value when
        /// the method returns false.
        /// </summary>
        public bool GetSupported(ref bool bIsSupported)
        {
            #region Declaration
            var ret = false;
            bIsSupported = false;
            #endregion

            try
            {
                // The asynchronous query runs on the thread pool and is waited on synchronously;
                // any fault surfaces from Wait or Result and is swallowed below, leaving the
                // return value false.
                var task = Task.Run(async () =>
                      await WMIHelper.GetWmiPropertyValueAsync<string>(szValueProperty, szBIOSEnumerationWmiClass, @"Name=""Feature Byte""", szInstrumentedBIOSNameSpace));
                task.Wait();

                // Only the first occurrence is tested; a later even-aligned "j4" is not considered
                // if the first one falls on an odd offset.
                if (task.Result.Contains(szPrivacyPanelByte))
                {
                    var index = task.Result.IndexOf(szPrivacyPanelByte, 0);
                    // The feature string is read as two-character entries, so a match counts only
                    // at an even offset; the upper bound keeps at least five characters from the
                    // match to the end, e.g. length 20 accepts an index up to 15.
                    if ((index % 2 == 0) && (index >= 0) && (index <= (task.Result.Length - 5)))
                        bIsSupported = true;
                }

                // True means the query itself succeeded; support is reported separately through
                // bIsSupported, which stays false on any failure.
                ret = true;
            }
            catch (Exception)
            {
            }
            return ret;
        }
        public bool GetState(ref String szState)
        {
            #region Declaration
            var ret = false;
            #endregion

            try
            {
                var task = Task.Run(async () =>
                {
                    int clientCommand = (int)Command.Read;
                    int commandData = (int)CommandTypes.PrivacyPanelState;
                    int argument = 0;
                    byte[] inputData = null;
                    int outputSize = (int)InputOutputDataBytes.Bytes4;

                    return await WMIHelper.ExecuteBiosWmiCommandAsync(clientCommand, commandData, argument, inputData, outputSize);
                });
                task.Wait();

                // A nonzero return code leaves szState unchanged and the method returns false.
                if (task.Result["returnCode"].ToObject<int>() == 0)
                {
                    var byteBuffer = new byte[(int)InputOutputDataBytes.Bytes4];

                    // The preallocated buffer is replaced by whatever the response holds, so its
                    // length comes from the response, not from Bytes4.
                    byteBuffer = task.Result["returnData"].ToObject<byte[]>();

                    // Byte 0 becomes the State text and byte 1 the Visibility number; a response
                    // shorter than two bytes makes the conversion fail and return false.
                    ret = ConvertPrivacyPanelDataArrayToXml(byteBuffer, ref szState);
                }
            }
            catch (Exception)
            {
            }

            return ret;
        }
        public bool SetState(string szState)
        {
            #region Declaration
            var ret = false;
            #endregion

            try
            {
                UInt16 command = (UInt16)Command.Write;
                UInt16 commandType = (UInt16)CommandTypes.PrivacyPanelState;
                UInt16 inputDataSize = (UInt16)InputOutputDataBytes.Bytes4;
                var inputData = new Byte[(UInt16)InputOutputDataBytes.Bytes4];
                // The buffer starts zeroed so bytes 2 and 3, which the XML never sets, are sent as
                // zero.
                Array.Clear(inputData, 0, inputData.Length);
                int returnDataSize = 0;

                // The XML must yield a recognised State or Adjustment before anything is sent to
                // the firmware.
                ret = (ConvertPrivacyPanelStateXmlToDataArray(szState, inputData));
                if (ret == true)
                {
                    // Reset so that only a zero firmware return code reports success.
                    ret = false;
                    var task = Task.Run(async () =>
                    {
                        return await WMIHelper.ExecuteBiosWmiCommandAsync(
                             command,
                             commandType,
                             inputDataSize,
                             inputData,
                             returnDataSize);
                    });

                    task.Wait();

                    if (task.Result["returnCode"].ToObject<int>() == 0)
                    {
                        ret = true;
                    }
                }
            }
            catch
            {
            }
            return ret;
        }
        #region Supporting_Functions

        #region ConvertPrivacyPanelStateToString
        /// <summary>
        /// Values outside the mapped cases, including ones the enum defines but this switch does
        /// not list, report "Invalid".
        /// </summary>
        private String ConvertPrivacyPanelStateToString(int nState)
        {
            String szState = String.Empty;

            switch (nState)
            {
                case (int)PRIVACY_PANEL.PRIVACY_PANEL_NOT_SUPPORTED:
                    szState = "Unsupported";
                    break;
                case (int)PRIVACY_PANEL.PRIVACY_PANEL_RESERVED_1:
                case (int)PRIVACY_PANEL.PRIVACY_PANEL_RESERVED_2:
                    szState = "Reserved";
                    break;
                case (int)PRIVACY_PANEL.PRIVACY_PANEL_FSV_ENABLED:
                    szState = "FSVEnabled";
                    break;
                case (int)PRIVACY_PANEL.PRIVACY_PANEL_ON:
                    szState = "On";
                    break;
                case (int)PRIVACY_PANEL.PRIVACY_PANEL_OFF:
                    szState = "Off";
                    break;
                default:
                    szState = "Invalid";
                    break;
            }

            return szState;
        }
        #endregion

        #region ConvertPrivacyPanelStateToInt
        /// <summary>
        /// Matching ignores case and surrounding whitespace; unknown text returns false and leaves
        /// nState unchanged. "RESERVED" maps to the not-supported value.
        /// </summary>
        private bool ConvertPrivacyPanelStateToInt(string szState, ref int nState)
        {
            bool ret = true;

            switch (szState.Trim().ToUpper())
            {
                case "NONE":
                    nState = (int)PRIVACY_PANEL.PRIVACY_PANEL_NONE;
                    break;
                case "ON":
                    nState = (int)PRIVACY_PANEL.PRIVACY_PANEL_ON;
                    break;
                case "OFF":
                    nState = (int)PRIVACY_PANEL.PRIVACY_PANEL_OFF;
                    break;
                case "FSVENABLED":
                    nState = (int)PRIVACY_PANEL.PRIVACY_PANEL_FSV_ENABLED;
                    break;
                case "FSVDISABLED":
                    nState = (int)PRIVACY_PANEL.PRIVACY_PANEL_FSV_DISABLED;
                    break;
                case "MAX":
                    nState = (int)PRIVACY_PANEL.PRIVACY_PANEL_MAX;
                    break;
                case "RESERVED":
                    nState = (int)PRIVACY_PANEL.PRIVACY_PANEL_NOT_SUPPORTED;
                    break;
                default:
                    ret = false;
                    break;
            }
            return ret;
        }
        #endregion

        #region ConvertPrivacyPanelAdjustmentToInt
        /// <summary>
        /// Same matching rules as the state conversion; unknown text returns false and leaves
        /// nAdjustment unchanged.
        /// </summary>
        private bool ConvertPrivacyPanelAdjustmentToInt(string szAdjustment, ref Int32 nAdjustment)
        {
            bool ret = true;

            switch (szAdjustment.Trim().ToUpper())
            {
                case "NONE":
                    nAdjustment = (int)PRIVACY_PANEL.PRIVACY_PANEL_NONE;
                    break;
                case "DECREASE":
                    nAdjustment = (int)PRIVACY_PANEL.PRIVACY_PANEL_DECREASE;
                    break;
                case "INCREASE":
                    nAdjustment = (int)PRIVACY_PANEL.PRIVACY_PANEL_INCREASE;
                    break;
                default:
                    ret = false;
                    break;
            }
            return ret;
        }
        #endregion

        #region ConvertPrivacyPanelDataArrayToXml
        /// <summary>
        /// Builds a namespaced GetPrivacyPanelStateOutput root holding Output/Data/State and
        /// Visibility; any exception, such as a missing byte, returns false and leaves szXmlData
        /// unchanged.
        /// </summary>
        private bool ConvertPrivacyPanelDataArrayToXml(byte[] arrayData, ref string szXmlData)
        {
            bool ret = false;
            try
            {
                var xmldoc = new XmlDocument();
                XmlNode node = xmldoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmldoc.AppendChild(node);

                XmlNode rootelement = xmldoc.CreateElement("GetPrivacyPanelStateOutput", "schemas-hp-com.casl");
                xmldoc.AppendChild(rootelement);

                var element1 = xmldoc.CreateElement("Output");
                rootelement.AppendChild(element1);

                var element2 = xmldoc.CreateElement("Data");
                element1.AppendChild(element2);

                var element3 = xmldoc.CreateElement("State");
                int nState = Convert.ToInt32(arrayData[0]);
                element3.InnerText = (String)ConvertPrivacyPanelStateToString(nState);
                element2.AppendChild(element3);

                element3 = xmldoc.CreateElement("Visibility");
                element3.InnerText = Convert.ToInt32(arrayData[1]).ToString();
                element2.AppendChild(element3);

                szXmlData = xmldoc.OuterXml;
                ret = true;
            }
            catch
            {
            }

            return ret;
        }
        #endregion

        #region ConvertPrivacyPanelStateXmlToDataArray
        /// <summary>
        /// Expects a root whose Input/Data children hold State and/or Adjustment elements, matched
        /// case-insensitively. The buffer must be exactly four bytes.
        /// </summary>
        private bool ConvertPrivacyPanelStateXmlToDataArray(String xmlString, byte[] byteInputData)
        {
            var ret = false;
            if (!string.IsNullOrEmpty(xmlString))
            {
                if (byteInputData.Length == 4)
                {
                    Int32 nState = 0, nAdjustment = 0;
                    var xmlDoc = new XmlDocument();
                    // No resolver, so the input cannot pull in external entities or DTDs.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(xmlString);

                    foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
                    {
                        if (node.Name == "Input")
                        {
                            foreach (XmlNode mainNode in node.ChildNodes)
                                if (mainNode.Name == "Data")
                                {
                                    foreach (XmlNode childNode in mainNode.ChildNodes)
                                    {
                                        switch (childNode.Name.Trim().ToUpper())
                                        {
                                            case "STATE":
                                                // ret reflects only the last State or Adjustment
                                                // element read, so a valid element followed by an
                                                // unknown one still fails the whole request.
                                                ret = ConvertPrivacyPanelStateToInt(childNode.InnerText, ref nState);
                                                break;

                                            case "ADJUSTMENT":
                                                ret = ConvertPrivacyPanelAdjustmentToInt(childNode.InnerText, ref nAdjustment);
                                                break;
                                        }
                                    }
                                }
                        }
                    }

                    // Fields that were absent stay 0; each value is masked to its low byte, e.g.
                    // 0x1FF writes 0xFF.
                    if (ret)
                    {
                        byteInputData[0] = (Byte)(0xFF & nState);
                        byteInputData[1] = (Byte)(0xFF & nAdjustment);
                    }
                }
            }
            return ret;
        }
        #endregion

        #endregion
    }
}
