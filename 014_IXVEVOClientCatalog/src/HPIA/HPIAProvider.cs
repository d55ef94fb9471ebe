using IXVEVO.Client.Common;

namespace IXVEVO.Client.Catalog.HPIA
{
    internal class HPIAProvider
    {
    }
}
