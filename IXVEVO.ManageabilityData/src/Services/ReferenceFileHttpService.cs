using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.ManageabilityData.Interfaces;

namespace IXVEVO.ManageabilityData.Services
{
    /// <summary>
    /// Provides access to IXVEVO reference files over HTTP.
    /// </summary>
    internal class ReferenceFileHttpService : ReferenceFileDataService
    {
        public static readonly string UrlRelFolder = "ref/";

        public string Server { get; }
        private IDownloadService Service { get; }

        #region Constructors
        internal ReferenceFileHttpService(IDownloadService service, DataSource dataSource = DataSource.AWS, bool useProductionData = true) : base(dataSource, useProductionData)
        {
            Service = service;
            // Server may change dataSource through the ref parameter, so DataSource is set
            // afterwards from the value it actually used.
            Server = DownloadHttpService.Server(ref dataSource, base.IsProductionData);
            DataSource = dataSource;
        }
        #endregion

        protected string Url(string systemId, Platform.Architecture platformArchitecture, OsWindows os)
        {
            // Server is expected to end with a separator, because the relative folder is appended
            // to it directly.
            string url = DownloadHttpService.UrlProtocol + Server + UrlRelFolder + RelativePath(systemId, platformArchitecture, os, '/', true);
            string param = RequestParam?.ToUrl();
            // A query string is added only when the request parameters produce one, so a plain URL
            // has no trailing "?".
            if (!String.IsNullOrEmpty(param))
                url += "?" + param;
            return url;

        }
        protected override async Task<IContentInfo> GetAsync(string systemId, Platform.Architecture platformArchitecture, OsWindows os, Stream outStream, CancellationToken cancellationToken, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            // The download goes to memory first because the cab must be fully received before
            // Extract can write its content to outStream.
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
            // The server counts as reachable only when the probe for this fixed file returns an
            // HResult of 0.
            return (await Service.TestConnectionAsync(uri, cancellationToken)).HResult == 0;
        }
    }
}
