/*
 * HTTP download service: creates the web requests with the client's settings and records each
 * response's Last-Modified against the caller's date. The data server's address is the client
 * setting ServerUrl.
 */
using System;
using System.Net;
using System.Net.Cache;
using System.Threading.Tasks;

namespace IXVEVO.ManageabilityData.Services
{
    internal class DownloadHttpService : DownloadService
    {
        public static HttpRequestCachePolicy BypassCachePolicy { get; } = new HttpRequestCachePolicy(HttpRequestCacheLevel.BypassCache);

        /// <summary>Scheme part of the server address, e.g. "http://"</summary>
        public static string UrlProtocol => new Uri(Client.Instance.ServerUrl).Scheme + Uri.SchemeDelimiter;

        public static void SetSecurityProtocol()
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Host and path of the server address for the data source; every remote source is served
        /// from the one address.
        /// </summary>
        public static string Server(ref DataSource dataSource, bool isProductionData)
        {
            Uri uri = new Uri(Client.Instance.ServerUrl);
            return uri.Authority + uri.AbsolutePath;
        }

        protected override WebRequest CreateWebRequest(Uri uri, HttpRequestCachePolicy cachePolicy = null)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            if (cachePolicy != null)
            {
                request.CachePolicy = cachePolicy;
            }
            Client.Instance.SetRequest(request);
            return request;
        }

        protected override async Task<WebResponse> GetResponseAsync(WebRequest request, ContentInfo contentInfo, DateTime ifModifiedAfter)
        {
            WebResponse response = await request.GetResponseAsync();
            contentInfo.Set((HttpWebResponse)response, ifModifiedAfter);
            return response;
        }
    }
}
