namespace Ixvevo.Bridge.Client.SDKs.CaslSDK
{
    using System;
    using System.Threading.Tasks;
    using WMISDK;

    public abstract class EventBase<T>
    {
        protected int nEventId;
        private bool bIsWmiEventRegistered;

        protected EventHandler<CaslEventArgs<T>> CaslEventHandler;

        protected abstract void WmiNotificationHandler(string szData);


        /// <summary>
        /// Only the first call attaches a handler; while registered, later calls return false and
        /// their handler is never added.
        /// </summary>
        public bool Register(EventHandler<CaslEventArgs<T>> eventHandler)
        {
            bool bRet = false;

            //Do not add if already added
            if (!bIsWmiEventRegistered)
            {
                // Listening starts in the background and is not awaited, so this returns true
                // before listening is active and any failure is lost.
                Task.Run(async () => await WMIHelper.StartBiosEventListeningAsync<int>(WmiNotificationHandler, nEventId));
                // Add the event. 
                CaslEventHandler += eventHandler;
                bIsWmiEventRegistered = true;
                bRet = true;
            }

            return bRet;
        }


        public bool UnRegister(EventHandler<CaslEventArgs<T>> eventHandler)
        {
            bool bRet = false;

            // Remove the event.
            if (bIsWmiEventRegistered)
            {
                // Listening stops even if other handlers were attached or this one was never
                // added.
                CaslEventHandler -= eventHandler;

                Task.Run(async () => await WMIHelper.StopBiosEventListeningAsync<int>(nEventId));
                bIsWmiEventRegistered = false;
                bRet = true;
            }
            return bRet;
        }
    }
}
