using System;
using System.IO;
using System.Net;
using IXVEVO.ManageabilityData.Interfaces;

namespace IXVEVO.ManageabilityData
{
    /// <summary>
    /// Describes where content came from and how fetching it went; a default instance starts as
    /// new, empty and cancelled.
    /// </summary>
    internal class ContentInfo : ICloneable, IContentInfo
    {
        public Uri Uri { get; }
        public long ContentLength { get; private set; }
        public string ContentEncoding { get; private set; }
        public DateTime LastModified { get; private set; }
        public bool IsFromCache { get; private set; }
        public bool IsNew { get; private set; }
        public int HResult { get; private set; }
        public string ExceptionMessage { get; private set; }
        public WebExceptionStatus WebExceptionStatus { get; private set; }

        public ContentInfo(Uri uri = null)
        {
            Uri = uri;
            ContentLength = 0;
            ContentEncoding = string.Empty;
            LastModified = DateTime.MinValue;
            IsFromCache = false;
            IsNew = true;
            HResult = 0;
            ExceptionMessage = string.Empty;
            // RequestCanceled is the status until a Set call records success or failure.
            WebExceptionStatus = WebExceptionStatus.RequestCanceled;
        }

        public ContentInfo(string filePath)
            : this()
        {
            try
            {
                // A bad path is recorded through Set(ex) rather than thrown, so callers check
                // HResult.
                Uri = new Uri(filePath);
                var fileInfo = new FileInfo(filePath);
                ContentLength = fileInfo.Length;
                LastModified = fileInfo.LastWriteTime;
            }
            catch (Exception ex)
            {
                Set(ex);
            }
        }

        #region ICloneable functions
        public object Clone()
        {
            return MemberwiseClone();
        }
        #endregion

        public void Set(WebResponse response)
        {
            ContentLength = response.ContentLength;
            IsFromCache = response.IsFromCache;
        }

        public void Set(HttpWebResponse response, DateTime ifModifiedAfter)
        {
            ContentLength = response.ContentLength;
            ContentEncoding = response.ContentEncoding;
            LastModified = response.LastModified;
            IsFromCache = response.IsFromCache;
            // Content is new when no earlier timestamp was given or the server copy is newer;
            // otherwise the cached copy stands as a success.
            IsNew = ifModifiedAfter == DateTime.MinValue || ifModifiedAfter < LastModified;
            if (!IsNew)
            {
                WebExceptionStatus = WebExceptionStatus.Success;    // cache hit
            }
        }

        public void Set(Exception ex)
        {
            HResult = ex.HResult;
            ExceptionMessage = ex.Message;
            WebExceptionStatus = WebExceptionStatus.UnknownError;
            // Non-web exceptions keep UnknownError; web exceptions report their own status.
            if (ex is WebException wex)
            {
                WebExceptionStatus = wex.Status;
            }
        }

        public void Set(System.Threading.CancellationToken cancellationToken)
        {
            WebExceptionStatus = cancellationToken.IsCancellationRequested ? WebExceptionStatus.RequestCanceled : WebExceptionStatus.Success;
        }

    }
}
