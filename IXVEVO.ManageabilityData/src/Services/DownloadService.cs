/*
 * Copies a remote resource into a caller-supplied stream and returns an IContentInfo describing
 * the outcome instead of throwing. A subclass supplies CreateWebRequest and may override
 * GetResponseAsync. The main GetAsync sends the request and lets GetResponseAsync record the
 * response into a ContentInfo. It then copies the body in BufferSize chunks while reporting
 * progress. The other Get and GetAsync overloads only fill in default tokens and dates and funnel
 * into that method. The array form runs several single downloads at once, capped by
 * Client.Instance.ConnectionLimit.
 */
using System;
using System.Net;
using System.IO;
using System.Threading;
using IXVEVO.ManageabilityData.Interfaces;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.Cache;

namespace IXVEVO.ManageabilityData.Services
{
    abstract class DownloadService : IDownloadService
    {
        /// <summary>
        /// Also the floor for BufferSize: the setter keeps the larger of this and the requested
        /// value, so setting 1 MB still leaves 5 MB, while 8 MB is kept as is.
        /// </summary>
        public const int DefaultBufferSize = 5 * 1024 * 1024;
        private int _bufferSize = DefaultBufferSize; // default 5MB
        public int BufferSize
        {
            get { return _bufferSize; }
            set { _bufferSize = Math.Max(DefaultBufferSize, value); }
        }
        protected abstract WebRequest CreateWebRequest(Uri uri, HttpRequestCachePolicy cachePolicy = null);
        /// <summary>
        /// The base version awaits the response and records it with contentInfo.Set(response)
        /// before returning it, and it does not use ifModifiedAfter. GetAsync relies on Set having
        /// run before it reads contentInfo.IsNew.
        /// </summary>
        protected virtual async Task<WebResponse> GetResponseAsync(WebRequest request, ContentInfo contentInfo, DateTime ifModifiedAfter)
        {
            WebResponse response = await request.GetResponseAsync();
            contentInfo.Set(response);
            return response;
        }

        /// <summary>
        /// Any failure, whether in the request, the read or the write, lands in the catch and is
        /// stored on the returned ContentInfo, so callers inspect that object rather than catching
        /// exceptions. outStream is written but never disposed or rewound here.
        /// </summary>
        public async Task<IContentInfo> GetAsync(Uri uri, Stream outStream, CancellationToken cancellationToken, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            WebRequest request = CreateWebRequest(uri);
            ContentInfo contentInfo = new ContentInfo(uri);
            try
            {
                using (WebResponse response = await GetResponseAsync(request, contentInfo, ifModifiedAfter))
                {
                    // The body is read only when IsNew is set after GetResponseAsync; otherwise
                    // the response is disposed unread and outStream stays untouched.
                    if (contentInfo.IsNew)
                    {
                        using (Stream inStream = response.GetResponseStream())
                        {
                            if (inStream != null)
                            {
                                byte[] buffer = new byte[BufferSize];
                                int byteCount;
                                do
                                {
                                    // The token goes to ReadAsync and is also checked after each
                                    // chunk. Cancelling either throws from the read into the catch
                                    // or ends the loop after the current chunk is written.
                                    byteCount = await inStream.ReadAsync(buffer, 0, BufferSize, cancellationToken);
                                    if (byteCount > 0)
                                    {
                                        outStream.Write(buffer, 0, byteCount);
                                        // Percent compares the stream's whole length with
                                        // ContentLength, e.g. 2 MB written of 8 MB gives 2*100/8 =
                                        // 25, so bytes outStream held before the call count too.
                                        // Because of the ?. call, Length is read only when a
                                        // reporter was given.
                                        if (response.ContentLength > 0)
                                            progressPercent?.Report((int)(outStream.Length * 100 / response.ContentLength));
                                    }
                                } while (!cancellationToken.IsCancellationRequested && byteCount > 0);
                                // Reached once the loop ends, by end of stream or by cancellation;
                                // the completion report is true only if no cancellation was
                                // requested.
                                contentInfo.Set(cancellationToken);
                                progressCompleted?.Report(!cancellationToken.IsCancellationRequested);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                contentInfo.Set(ex);
            }
            return contentInfo;
        }

        public async Task<IContentInfo> TestConnectionAsync(Uri uri, CancellationToken cancellationToken)
        {
            // Opens and immediately disposes the response without reading its body. Only what
            // GetResponseAsync records on contentInfo, or the caught exception, reflects the
            // check.
            WebRequest request = CreateWebRequest(uri, DownloadHttpService.BypassCachePolicy);
            ContentInfo contentInfo = new ContentInfo(uri);
            try
            {
                using (await GetResponseAsync(request, contentInfo, DateTime.MinValue))
                {
                }
            }
            catch (Exception ex)
            {
                contentInfo.Set(ex);
            }
            return contentInfo;
        }

        /// <summary>
        /// These overloads put CancellationToken.None and DateTime.MinValue in place of omitted
        /// arguments and forward to the full GetAsync.
        /// </summary>
        public async Task<IContentInfo> GetAsync(Uri uri, Stream outStream, CancellationToken cancellationToken, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null) => await GetAsync(uri, outStream, cancellationToken, DateTime.MinValue, progressPercent, progressCompleted);
        public async Task<IContentInfo> GetAsync(Uri uri, Stream outStream, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null) => await GetAsync(uri, outStream, CancellationToken.None, ifModifiedAfter, progressPercent, progressCompleted);
        public async Task<IContentInfo> GetAsync(Uri uri, Stream outStream, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null) => await GetAsync(uri, outStream, CancellationToken.None, DateTime.MinValue, progressPercent, progressCompleted);
        /// <summary>
        /// Runs the async call on a pool thread and blocks on Result, so its awaits never need to
        /// resume on the caller's synchronization context while the caller is blocked.
        /// </summary>
        public IContentInfo Get(Uri uri, Stream outStream, CancellationToken cancellationToken, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null) => Task.Run(async () => await GetAsync(uri, outStream, cancellationToken, ifModifiedAfter, progressPercent, progressCompleted)).Result;
        public IContentInfo Get(Uri uri, Stream outStream, CancellationToken cancellationToken, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null) => Get(uri, outStream, cancellationToken, DateTime.MinValue, progressPercent, progressCompleted);
        public IContentInfo Get(Uri uri, Stream outStream, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null) => Get(uri, outStream, CancellationToken.None, ifModifiedAfter, progressPercent, progressCompleted);
        public IContentInfo Get(Uri uri, Stream outStream, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null) => Get(uri, outStream, CancellationToken.None, DateTime.MinValue, progressPercent, progressCompleted);
        /// <summary>
        /// outStreams must be at least as long as uris and is matched to it by index. Results are
        /// added as each download finishes, so the array follows completion order. A cancellation
        /// seen before the loop ends leaves later uris unstarted and absent from the result.
        /// </summary>
        public async Task<IContentInfo[]> GetAsync(Uri[] uris, Stream[] outStreams, CancellationToken cancellationToken, DateTime ifModifiedAfter, IProgress<Tuple<int, int>> progressPercent = null, IProgress<Tuple<int, bool>> progressCompleted = null)
        {
            List<IContentInfo> contentInfos = new List<IContentInfo>();
            List<Task> tasks = new List<Task>();
            // Each task waits on this semaphore before downloading, so at most ConnectionLimit
            // downloads run together. The using block closes only after Task.WhenAll, so no task
            // releases a disposed semaphore.
            using (SemaphoreSlim sem = new SemaphoreSlim(Client.Instance.ConnectionLimit))
            {
                for (int i = 0; i < uris.Length; ++i)
                {
                    if (cancellationToken.IsCancellationRequested)
                        break;
                    Uri uri = uris[i];
                    Stream outStream = outStreams[i];
                    // Copied per iteration so each lambda keeps its own index instead of the loop
                    // variable's final value.
                    int index = i;
                    tasks.Add(Task.Run(() =>
                    {
                        try
                        {
                            sem.Wait(cancellationToken);
                        }
                        catch (OperationCanceledException)
                        {
                            return;
                        }
                        try
                        {
                            // Per-item Progress wrappers tag each report with the item's index,
                            // e.g. uris[2] at 40% reports (2, 40). They are built on pool threads,
                            // so reports may arrive on pool threads and interleave across items.
                            IContentInfo contentInfo = GetAsync(uri, outStream, cancellationToken, ifModifiedAfter, new Progress<int>(p => progressPercent?.Report(new Tuple<int, int>(index, p))), new Progress<bool>(p => progressCompleted?.Report(new Tuple<int, bool>(index, p)))).Result;
                            // Tasks finish concurrently, so adding to the shared list is locked.
                            lock (contentInfos)
                                contentInfos.Add(contentInfo);
                        }
                        finally
                        {
                            sem.Release();
                        }
                    }));
                }
                await Task.WhenAll(tasks);
            }
            return contentInfos.ToArray();
        }
        public async Task<IContentInfo[]> GetAsync(Uri[] uris, Stream[] outStreams, CancellationToken cancellationToken, IProgress<Tuple<int, int>> progressPercent = null, IProgress<Tuple<int, bool>> progressCompleted = null) => await GetAsync(uris, outStreams, cancellationToken, DateTime.MinValue, progressPercent, progressCompleted);
        public async Task<IContentInfo[]> GetAsync(Uri[] uris, Stream[] outStreams, DateTime ifModifiedAfter, IProgress<Tuple<int, int>> progressPercent = null, IProgress<Tuple<int, bool>> progressCompleted = null) => await GetAsync(uris, outStreams, CancellationToken.None, ifModifiedAfter, progressPercent, progressCompleted);
        public async Task<IContentInfo[]> GetAsync(Uri[] uris, Stream[] outStreams, IProgress<Tuple<int, int>> progressPercent = null, IProgress<Tuple<int, bool>> progressCompleted = null) => await GetAsync(uris, outStreams, CancellationToken.None, DateTime.MinValue, progressPercent, progressCompleted);
        public IContentInfo[] Get(Uri[] uris, Stream[] outStreams, CancellationToken cancellationToken, DateTime ifModifiedAfter, IProgress<Tuple<int, int>> progressPercent = null, IProgress<Tuple<int, bool>> progressCompleted = null) => Task.Run(async () => await GetAsync(uris, outStreams, cancellationToken, ifModifiedAfter, progressPercent, progressCompleted)).Result;
        public IContentInfo[] Get(Uri[] uris, Stream[] outStreams, CancellationToken cancellationToken, IProgress<Tuple<int, int>> progressPercent = null, IProgress<Tuple<int, bool>> progressCompleted = null) => Get(uris, outStreams, cancellationToken, DateTime.MinValue, progressPercent, progressCompleted);
        public IContentInfo[] Get(Uri[] uris, Stream[] outStreams, DateTime ifModifiedAfter, IProgress<Tuple<int, int>> progressPercent = null, IProgress<Tuple<int, bool>> progressCompleted = null) => Get(uris, outStreams, CancellationToken.None, ifModifiedAfter, progressPercent, progressCompleted);
        public IContentInfo[] Get(Uri[] uris, Stream[] outStreams, IProgress<Tuple<int, int>> progressPercent = null, IProgress<Tuple<int, bool>> progressCompleted = null) => Get(uris, outStreams, CancellationToken.None, DateTime.MinValue, progressPercent, progressCompleted);
    }
}
