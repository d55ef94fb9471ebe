using Ixvevo.Bridge.Client.SDKs.CaslSDK.Helper;
using Newtonsoft.Json.Linq;

namespace Ixvevo.Bridge.Client.SDKs.CaslSDK.Events
{
    /// <summary>
    /// Battery Event
    /// </summary>
    public class BatteryEvent : EventBase<int>
    {
        /// <summary>
        /// Handles only notifications whose eventId is 24.
        /// </summary>
        public BatteryEvent()
        {
            this.nEventId = 24;
        }

        #region CaslEventBase Private Methods

        /// <summary>
        /// Passes eventData on as an int; malformed JSON or a missing field is ignored without
        /// raising the event.
        /// </summary>
        protected override void WmiNotificationHandler(string szData)
        {
            try
            {
                JObject jsonData = JObject.Parse(szData);
                
                if ((jsonData != null) && jsonData.HasValues)
                {
                    if (jsonData["eventId"].ToString() == this.nEventId.ToString())
                    {
                        CaslEventHandler?.Invoke(this, new CaslEventArgs<int>(jsonData["eventData"].ToObject<int>()));
                    }
                }
            }
            catch { }
        }
        #endregion
    }
}
