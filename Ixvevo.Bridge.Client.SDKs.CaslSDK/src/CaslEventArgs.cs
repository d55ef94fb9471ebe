namespace Ixvevo.Bridge.Client.SDKs.CaslSDK
{
    using System;

    /// <summary>
    /// Carries the payload of one notification to subscribers.
    /// </summary>
    public class CaslEventArgs<T> : EventArgs
    {
        public CaslEventArgs(T tData)
        {
            Data = tData;
        }

        public T Data { get; set; }
    }
}
