// The provider contracts. A singleton provider serves get/put/exec as static WMI tasks; an instance provider
// serves them on each instance.
namespace com.hp.siam.contracts
{
    public interface IzGenericSingletonServiceContract
    {
    }

    public interface IzGenericInstanceServiceContract
    {
    }
}
