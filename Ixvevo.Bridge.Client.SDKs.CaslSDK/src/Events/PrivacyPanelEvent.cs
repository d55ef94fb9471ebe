using Ixvevo.Bridge.Client.SDKs.CaslSDK.Helper;
using Newtonsoft.Json.Linq;
using System.Xml;

namespace Ixvevo.Bridge.Client.SDKs.CaslSDK.Events
{
    /// <summary>
    /// Privacy Panel Event
    /// </summary>
    public class PrivacyPanelEvent : EventBase<string>
    {
        public PrivacyPanelEvent()
        {
            this.nEventId = 20;
        }

        #region Private Methods

        /// <summary>
        /// Packs three bytes of eventData: bits 0 to 7 are the state, bits 8 to 15 the visibility
        /// and bits 16 to 23 the control; higher bits are ignored. For example, 0xFF01FE gives
        /// State "On", Visibility 1 and Control "Invoke".
        /// </summary>
        private bool ConvertEventDataToXml(ulong ulEventData, ref string szEventData)
        {
            bool bResult = true;

            try
            {
                ulong byteStatus = (0x000000FF & ulEventData);
                ulong byteVisibility = ((0x0000FF00 & ulEventData) >> 8);
                ulong byteControl = ((0x00FF0000 & ulEventData) >> 16);

                XmlDocument xmlDoc = new XmlDocument();
                XmlNode xmlNode = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlDoc.AppendChild(xmlNode);
                XmlNode xmlMethodNode = xmlDoc.CreateElement("PrivacyPaneEventOutput", "schemas-hp-com.casl");
                xmlDoc.AppendChild(xmlMethodNode);
                XmlNode xmlOutputNode = xmlDoc.CreateElement("Output");
                xmlMethodNode.AppendChild(xmlOutputNode);
                XmlNode xmlDataNode = xmlDoc.CreateElement("Data");
                xmlOutputNode.AppendChild(xmlDataNode);
                XmlNode xmlValueNode = xmlDoc.CreateElement("State");
                xmlValueNode.InnerText = CaslSdkHelper.ConvertPrivacyPanelStateToString((int)byteStatus);
                xmlDataNode.AppendChild(xmlValueNode);
                xmlValueNode = xmlDoc.CreateElement("Visibility");
                xmlValueNode.InnerText = byteVisibility.ToString();
                xmlDataNode.AppendChild(xmlValueNode);
                xmlValueNode = xmlDoc.CreateElement("Control");

                // Only 0xFF means Invoke; any other control byte gives "None".
                if (byteControl == 0xFF)
                {
                    xmlValueNode.InnerText = "Invoke";
                }
                else
                {
                    xmlValueNode.InnerText = "None";
                }
                
                xmlDataNode.AppendChild(xmlValueNode);

                szEventData = xmlDoc.OuterXml;          
            }
            catch
            {
                bResult = false;
            }

            return bResult;
        }

        #endregion

        #region CaslEventBase Private Methods

        /// <summary>
        /// Raises the event with XML only when the eventId matches 20 and the data converts; any
        /// parse error is ignored.
        /// </summary>
        protected override void WmiNotificationHandler(string szData)
        {
            try
            {
                JObject jsonData = JObject.Parse(szData);
                
                if ((jsonData != null)&& jsonData.HasValues)
                {
                    if (jsonData["eventId"].ToString() == this.nEventId.ToString())
                    {
                        string szEventData = string.Empty;
                        if (ConvertEventDataToXml(jsonData["eventData"].ToObject<ulong>(), ref szEventData))
                        {
                            CaslEventHandler?.Invoke(this, new CaslEventArgs<string>(szEventData));
                        }
                    }
                }
            }
            catch { }
        }
        #endregion
    }
}
