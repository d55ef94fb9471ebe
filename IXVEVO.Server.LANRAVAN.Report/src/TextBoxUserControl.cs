namespace IXVEVO.Server.LANRAVAN.Report
{
}
