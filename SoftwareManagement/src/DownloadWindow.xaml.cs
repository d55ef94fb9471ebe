using SoftwareManagement.Helpers;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SoftwareManagement
{
    /// <summary>
    /// Interaction logic for DownloadWindow.xaml
    /// </summary>
    public partial class DownloadWindow : Window
    {
        /// <summary>
        /// Holds the URLs in download order; the files run strictly one after another, each started
        /// only when the previous one completes.
        /// </summary>
        private string[] _downloadUrls = null;
        private bool _done = false;
        private bool _success = true;
        private FtpDownloadHelper _ftpDownloadHelper = null;
        private string _downloadDirectory = null;
        private int _currentIndex = 0;

        public DownloadWindow(string[] downloadUrls, string downloadDirectory)
        {
            InitializeComponent();
            _downloadUrls = downloadUrls;
            _downloadDirectory = downloadDirectory;
        }

        /// <summary>
        /// With a null or empty URL list nothing starts, so the dialog stays open until the user
        /// presses Cancel.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if(_downloadUrls != null && _downloadUrls.Count() != 0)
            {
                if(!Directory.Exists(_downloadDirectory))
                {
                    Directory.CreateDirectory(_downloadDirectory);
                }
                // Queued through the dispatcher so the first download begins after the window has
                // finished loading.
                Dispatcher.BeginInvoke(new Action(() => StartDownload(0)));
            }
        }

        private string GetFilenameFromUrl(string url)
        {
            return url.Substring(url.LastIndexOf('/') + 1);
        }

        private void StartDownload(int index)
        {
            CurrentFileTextBlock.Text = (index + 1).ToString();
            TotalFilesBlock.Text = _downloadUrls.Count().ToString();
            UrlTextBlock.Text = _downloadUrls[index];
            DownloadedTextBlock.Text = "0";
            TotalTextBlock.Text = "0";
            // The directory and file name are joined by plain concatenation, so the directory must
            // already end with a path separator.
            _ftpDownloadHelper = new FtpDownloadHelper(_downloadUrls[index], _downloadDirectory + GetFilenameFromUrl(_downloadUrls[index]));
            _ftpDownloadHelper.DownloadProgress += new FtpDownloadHelper.DownloadProgressHandler(_ftpDownloadHelper_DownloadProgress);
            _ftpDownloadHelper.DownloadCompleted += new FtpDownloadHelper.DownloadCompletedHandler(_ftpDownloadHelper_DownloadCompleted);
            _ftpDownloadHelper.StartAsync();
        }

        /// <summary>
        /// WebClient may raise this off the UI thread, so the controls are updated through the
        /// dispatcher.
        /// </summary>
        private void _ftpDownloadHelper_DownloadProgress(long bytesReceived, long totalBytes, int percentageComplete)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                DownloadedTextBlock.Text = bytesReceived.ToString();
                TotalTextBlock.Text = totalBytes.ToString();
                DownloadProgressBar.Value = percentageComplete;
            }));
        }

        /// <summary>
        /// Returns the deepest inner exception's message, which usually names the real cause rather
        /// than a wrapper.
        /// </summary>
        private string GetInnerExceptionMessage(Exception error)
        {
            while (error.InnerException != null)
            {
                error = error.InnerException;
            }
            return error.Message;
        }

        /// <summary>
        /// Every outcome is handled on the UI thread. _currentIndex still points at the file that
        /// just finished, so it must be used before it is incremented.
        /// </summary>
        private void _ftpDownloadHelper_DownloadCompleted(bool cancelled, Exception error)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (cancelled)
                {
                    // WebClient may leave a partial file behind; it is removed and the dialog
                    // closes with false.
                    File.Delete(_downloadDirectory + GetFilenameFromUrl(_downloadUrls[_currentIndex]));
                    DialogResult = false;
                }
                else
                {
                    if (error != null)
                    {
                        // The error replaces the URL text. The dialog stays open so the message
                        // can be read, and the button then closes it with false.
                        UrlTextBlock.Text = GetInnerExceptionMessage(error);
                        _success = false;
                        File.Delete(_downloadDirectory + GetFilenameFromUrl(_downloadUrls[_currentIndex]));
                        CancelButton.Content = "Done";
                        _done = true;
                    }
                    else
                    {
                        _currentIndex++;
                        if (_currentIndex < _downloadUrls.Count())
                        {
                            // The next file starts only after the previous one completed without
                            // error.
                            StartDownload(_currentIndex);
                        }
                        else
                        {
                            UrlTextBlock.Text = "Completed";
                            // Setting DialogResult closes a dialog shown with ShowDialog.
                            DialogResult = true;
                            CancelButton.Content = "Done";
                            _done = true;
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Before completion this button requests cancellation; once finished it closes the dialog
        /// with the recorded result.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (_done)
            {
                DialogResult = _success;
            }
            else if (_ftpDownloadHelper == null)
            {
                DialogResult = false;
            }
            else
            {
                CancelButton.Content = "Cancelling";
                // Disabled so a second cancel cannot be sent while the first is pending.
                CancelButton.IsEnabled = false;
                _ftpDownloadHelper.CancelAsync();
            }
        }
    }
}
