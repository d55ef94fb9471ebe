// The provider framework's process-wide state: the log, the provider's registration, its managed mode and the
// encoded BIOS admin password that the current request carries.
using System;
using com.hp.siam.core;
using com.hp.siam.utilities;

namespace com.hp.siam
{
    public static class State
    {
        public static readonly Logger logger = new Logger();

        public static readonly WmiContext wmi = new WmiContext();

        public static readonly ManagedMode managedMode = new ManagedMode();

        public static bool IsRegistered { get; private set; }

        public static string RegisteredProviderCorrelationIdentifier { get; private set; }

        public static bool IsManaged { get; set; }

        /// <summary>Whether the provider's IsManaged property (the I1 interface) may change the managed mode.</summary>
        public static bool IsI1Allowed { get; set; } = true;

        /// <summary>Records the provider that this host process serves.</summary>
        public static void Register(string identifier, string name, string version, string publisher, string correlationId, Guid guid)
        {
            RegisteredProviderCorrelationIdentifier = correlationId;
            IsRegistered = true;
            logger.information("Registered provider {0} '{1}' {2} ({3}), correlation id {4}, {5}", identifier, name, version, publisher, correlationId, guid);
        }
    }

    public class WmiContext
    {
        /// <summary>The base64-encoded BIOS admin password of the put being served ("" when the request gives none).</summary>
        public string EncodedBap { get; set; } = "";
    }
}
