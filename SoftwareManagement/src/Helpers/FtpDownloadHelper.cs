using System;
using System.Net;
using System.Security;

namespace SoftwareManagement.Helpers
{
    /// <summary>
    /// Wraps one WebClient FTP file download and forwards its progress and completion as plain
    /// callbacks.
    /// </summary>
    public class FtpDownloadHelper
    {
        public delegate void DownloadProgressHandler(long bytesReceived, long totalBytes, int percentageComplete);
        public delegate void DownloadCompletedHandler(bool cancelled, Exception error);

        private string _downloadUrl = null;
        private string _downloadFilePath = null;
        private WebClient _webClient = null;

        public event DownloadProgressHandler DownloadProgress;
        public event DownloadCompletedHandler DownloadCompleted;

        public FtpDownloadHelper(string downloadUrl, string downloadFilePath)
        {
            _downloadUrl = downloadUrl;
            _downloadFilePath = downloadFilePath;
        }

        /// <summary>
        /// Never set or read by this class.
        /// </summary>
        public long FileSize
        {
            set;
            get;
        }

        /// <summary>
        /// Does nothing when the URL or target path is null or empty, so no events will fire in
        /// that case.
        /// </summary>
        public void StartAsync()
        {
            if (!String.IsNullOrEmpty(_downloadUrl) && !String.IsNullOrEmpty(_downloadFilePath))
            {
                _webClient = new WebClient();
                // Anonymous FTP login; the password is the e-mail address conventionally sent as
                // the anonymous password.
                _webClient.Credentials = new NetworkCredential("anonymous", "softwaremanagement@mail.example");
                _webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(_webClient_DownloadProgressChanged);
                _webClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(_webClient_DownloadFileCompleted);
                _webClient.DownloadFileAsync(new Uri(_downloadUrl), _downloadFilePath);
            }
        }

        /// <summary>
        /// Safe to call before StartAsync; after it, the completion event reports Cancelled = true.
        /// </summary>
        public void CancelAsync()
        {
            if (_webClient != null)
            {
                _webClient.CancelAsync();
            }
        }

        private void _webClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (this.DownloadProgress != null)
            {
                this.DownloadProgress(e.BytesReceived, e.TotalBytesToReceive, e.ProgressPercentage);
            }
        }

        /// <summary>
        /// Fires once per download whether it succeeded, failed or was cancelled.
        /// </summary>
        private void _webClient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (this.DownloadCompleted != null)
            {
                this.DownloadCompleted(e.Cancelled, e.Error);
            }
        }
    }
}
