/*
 * Holds the page's display name as a constant for lookups.
 */
namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.WorkWise
{
    internal static class NodeName
    {
        public const string WorkWisePage = "IXVEVO WorkWise";

    }
}
