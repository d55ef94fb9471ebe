/*
 * Names intersection and union as 0 and 1, with -1 for undefined.
 */
namespace IXVEVO.Server.LANRAVAN.Report
{
    internal enum OperationType
    {
        UDEFINED = -1,
        INTERSECTION = 0,
        UNION = 1,
    }
}
