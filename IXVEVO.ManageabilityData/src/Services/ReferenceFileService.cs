/*
 * Reference image (update catalog) service: all of its work is in ReferenceFileTypeBaseService.
 */
using IXVEVO.ManageabilityData.Interfaces;

namespace IXVEVO.ManageabilityData.Services
{
    internal class ReferenceFileService : ReferenceFileTypeBaseService, IReferenceFileService
    {
        internal ReferenceFileService(IReferenceFileDataService service) : base(service)
        {
        }
    }
}
