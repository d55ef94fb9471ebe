/*
 * The tool-side knowledge base service: fetches the common knowledge base file through its data
 * service and reads the knowledge base from it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.ManageabilityData.Interfaces;

namespace IXVEVO.ManageabilityData.Services
{
    internal class KnowledgeBaseService : IKnowledgeBaseService
    {
        private readonly KnowledgeBaseDataService _service;

        public IContentInfo LastContentInfo { get; private set; }
        public IRequestParam RequestParam { get; } = new ManageabilityData.RequestParam();

        internal KnowledgeBaseService(KnowledgeBaseDataService service)
        {
            _service = service;
            _service.RequestParam = RequestParam;
        }

        public async Task<IKnowledgeBase> GetAsync(CancellationToken cancellationToken, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            using (IKnowledgeBaseFile kbFile = await _service.GetAsync(new ReferenceFile.Key(), cancellationToken, ifModifiedAfter, progressPercent, progressCompleted))
            {
                LastContentInfo = (IContentInfo)kbFile.ContentInfo.Clone();
                return new KnowledgeBase.KnowledgeBase(kbFile);
            }
        }
        public async Task<IKnowledgeBase> GetAsync(CancellationToken cancellationToken, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(cancellationToken, DateTime.MinValue, progressPercent, progressCompleted);
        }
        public async Task<IKnowledgeBase> GetAsync(DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(CancellationToken.None, ifModifiedAfter, progressPercent, progressCompleted);
        }
        public async Task<IKnowledgeBase> GetAsync(IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(CancellationToken.None, DateTime.MinValue, progressPercent, progressCompleted);
        }
    }
}
