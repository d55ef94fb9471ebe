// Base of every WMI provider class: the identity that each provider reports.
namespace com.hp.siam.core
{
    public class SW_ManagedServiceBase
    {
        public virtual string ID { get; set; }

        public virtual string Description { get; set; }

        public virtual string Publisher { get; set; }
    }
}
