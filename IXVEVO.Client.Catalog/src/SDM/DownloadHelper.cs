/*
 * Downloads files with WebClient in three ways: a fire-and-forget asynchronous start, a blocking
 * call that returns success, and an awaitable task. Each call builds its own client, applies the
 * default system proxy when one exists, and sets the process-wide TLS protocol list. The
 * asynchronous and task paths send progress and completion through shared handlers, which log, set
 * the shared completed flag and re-raise the public events. The blocking path only resets that
 * flag and raises no events.
 */
using IXVEVO.Server.LANRAVAN.Logger;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace IXVEVO.Client.Catalog.SDM
{
    /// <summary>
    /// Summary description for DownloadHelper</summary>
    internal class DownloadHelper
    {
        public event EventHandler<DownloadProgressChangedEventArgs> OnDownloadProgressChange;
        public event EventHandler<AsyncCompletedEventArgs> OnDownloadComplete;

        protected ILogger Log = LogService.GetInstance();
        private List<WebClient> clientList = new List<WebClient>();

        public bool DownloadCompleted
        {
            get
            {
                return _completed;
            }
        }
        /// <summary>
        /// Volatile because Completed can set it on a different thread from the one reading
        /// DownloadCompleted. Every download resets it to false at the start, and only a successful
        /// completion event sets it true, so with overlapping downloads it reflects whichever one
        /// last started or finished.
        /// </summary>
        private volatile bool _completed;

        public void DownloadFileAsync(string address, string location)
        {
            try
            {
                using (WebClient asyncClient = new WebClient())
                {
                    clientList.Add(asyncClient);
                    IWebProxy proxy = WebRequest.DefaultWebProxy;
                    if (proxy != null)
                    {
                        asyncClient.Proxy = proxy;
                    }
                    // This sets the global ServicePointManager value, so it affects every later
                    // connection in the process, not only this client.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;
                    Uri URL = new Uri(address);
                    // Reset before starting so DownloadCompleted reads false until Completed
                    // reports success.
                    _completed = false;
                    asyncClient.DownloadFileCompleted += new AsyncCompletedEventHandler(Completed);
                    asyncClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadProgress);
                    // Returns at once; the outcome arrives only through the Completed and
                    // DownloadProgress handlers.
                    asyncClient.DownloadFileAsync(URL, location);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
            }
        }

        private void DownloadProgress(object sender, DownloadProgressChangedEventArgs e)
        {
            // Produces a line such as "downloaded 512 of 2048 bytes. 25 % complete...", then
            // forwards the same event args to subscribers.
            Log.Info($"{(string)e.UserState}    downloaded {e.BytesReceived} of {e.TotalBytesToReceive} bytes. {e.ProgressPercentage} % complete...");
            if (OnDownloadProgressChange != null)
            {
                OnDownloadProgressChange(this, e);
            }
        }

        private void Completed(object sender, AsyncCompletedEventArgs e)
        {
            // A cancelled download shows a modal message box and an error is only logged. In
            // neither case is OnDownloadComplete raised, so subscribers hear about successful
            // downloads only.
            if (e.Cancelled)
            {
                MessageBox.Show("Download has been canceled.");
            }
            else if (e.Error != null)
            {
                Log.Error(e.Error.Message);
            }
            else
            {
                _completed = true;
                Log.Info("Download Completed: " + e.UserState);
                if (OnDownloadComplete != null)
                {
                    OnDownloadComplete(this, e);
                }
            }
        }

        /// <summary>
        /// Blocks until the file is written. Returns true on success and false after logging any
        /// exception; for example, a malformed address makes new Uri throw and yields false. It
        /// raises no events and leaves DownloadCompleted false.
        /// </summary>
        public bool DownloadFile(string address, string location)
        {
            bool retVal = false;
            try
            {
                using (WebClient syncClient = new WebClient())
                {
                    IWebProxy proxy = WebRequest.DefaultWebProxy;
                    if (proxy != null)
                    {
                        syncClient.Proxy = proxy;
                    }
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;
                    Uri URL = new Uri(address);
                    _completed = false;
                    syncClient.DownloadFile(URL, location);
                    retVal = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Awaitable variant whose progress and completion also pass through the shared handlers.
        /// Unlike the other two methods, it rethrows after logging, so the caller's await sees the
        /// failure.
        /// </summary>
        public async Task DownloadFileTask(string address, string location)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    IWebProxy proxy = WebRequest.DefaultWebProxy;
                    if (proxy != null)
                    {
                        client.Proxy = proxy;
                    }
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;
                    Uri URL = new Uri(address);
                    _completed = false;
                    client.DownloadFileCompleted += new AsyncCompletedEventHandler(Completed);
                    client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadProgress);
                    // The using block keeps the client alive until the awaited download finishes,
                    // and disposes it afterward.
                    await client.DownloadFileTaskAsync(URL, location);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                throw;
            }
        }
    }
}
