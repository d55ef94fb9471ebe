/*
 * Provides access to the knowledge base files over HTTP, as ReferenceFileHttpService does for
 * reference files.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.ManageabilityData.Interfaces;

namespace IXVEVO.ManageabilityData.Services
{
    internal class KnowledgeBaseHttpService : KnowledgeBaseDataService
    {
        public string Server { get; }
        private IDownloadService Service { get; }

        internal KnowledgeBaseHttpService(IDownloadService service, DataSource dataSource = DataSource.AWS, bool useProductionData = true) : base(dataSource, useProductionData)
        {
            Service = service;
            Server = DownloadHttpService.Server(ref dataSource, IsProductionData);
            DataSource = dataSource;
        }

        protected string Url(string systemId, Platform.Architecture platformArchitecture, OsWindows os)
        {
            string url = DownloadHttpService.UrlProtocol + Server + RelFolder + "/" + RelativePath(systemId, platformArchitecture, os, '/', true);
            string param = RequestParam?.ToUrl();
            if (!String.IsNullOrEmpty(param))
                url += "?" + param;
            return url;
        }

        protected override async Task<IContentInfo> GetAsync(string systemId, Platform.Architecture platformArchitecture, OsWindows os, Stream outStream, CancellationToken cancellationToken, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            using (MemoryStream cabStream = new MemoryStream())
            {
                IContentInfo result = await Service.GetAsync(new Uri(Url(systemId, platformArchitecture, os)), cabStream, cancellationToken, ifModifiedAfter, progressPercent, progressCompleted);
                Extract(result, cabStream, outStream);
                return result;
            }
        }

        public override async Task<bool> TestConnectionAsync(CancellationToken cancellationToken)
        {
            Uri uri = new Uri(DownloadHttpService.UrlProtocol + Server + "HPIAMsg.cab");
            return (await Service.TestConnectionAsync(uri, cancellationToken)).HResult == 0;
        }
    }
}
