
/*
 * Declares an internal class in the HPIA namespace that has no members.
 */
namespace IXVEVO.Client.Catalog.HPIA
{
    internal class HPIAProvider
    {
    }
}
