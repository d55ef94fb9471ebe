using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using IXVEVO.ManageabilityData.Interfaces;
using System.Linq;
using System.Runtime.Versioning;

namespace IXVEVO.ManageabilityData
{
    /// <summary>
    /// Builds the query string for a reference file request; every string field except the app
    /// prefix is stored already URL-encoded, so ToUrl appends values as they are.
    /// </summary>
    internal class RequestParam : IRequestParam
    {
        private const string ParamFmt = "{0}={1}&";
        /// <summary>
        /// Shared by all instances and set through Client, so changing the application name or
        /// version alters every later request URL.
        /// </summary>
        private static string _appNameVersion;

        private string _osVersion;
        private string _osArchitecture;
        private string _productName;

        #region Reference Files cloud request
        /// <summary>
        /// A negative value means "not set" and the parameter is left out of the URL.
        /// </summary>
        public int Workflow { get; set; } = -1;
        public int Operation { get; set; } = -1;
        public string ProductName
        {
            get { return _productName; }
            set { _productName = WebUtility.UrlEncode(value); }
        }
        public string OsVersion
        {
            get { return _osVersion; }
            set { _osVersion = WebUtility.UrlEncode(value); }
        }
        public string OsArchitecture
        {
            get { return _osArchitecture; }
            set { _osArchitecture = WebUtility.UrlEncode(value); }
        }
        private string _customString;
        /// <summary>
        /// Setting this also rebuilds EncodedCustomString; null clears both.
        /// </summary>
        public string CustomString {
            get { return _customString; }
            set {
                _customString = value;
                EncodedCustomString = null;
                if (_customString == null) {
                    return;
                }

                byte[] customStringBytes = Encoding.UTF8.GetBytes(_customString);

                using (var inputStream = new MemoryStream(customStringBytes)) {
                    using (var outputStream = new MemoryStream()) {
                        // The GZip stream must be disposed before ToArray, or the compressed bytes
                        // are not fully flushed to outputStream.
                        using (var compressedOutputStream = new GZipStream(outputStream, CompressionMode.Compress)) {
                            inputStream.CopyTo(compressedOutputStream);
                        }
                        // Base64 can contain '+', '/' and '=', so the result is URL-encoded again
                        // to survive the query string.
                        EncodedCustomString = WebUtility.UrlEncode(Convert.ToBase64String(outputStream.ToArray()));
                    }
                }
            }
        }
        public string EncodedCustomString { get; private set; }

        public string ToUrl() {
            var paramBuilder = new StringBuilder();

            if (!string.IsNullOrEmpty(_appNameVersion))
            {
                // The prefix already ends in '&' from ParamFmt.
                paramBuilder.AppendFormat(_appNameVersion);
            }

            if (Workflow >= 0)
            {
                paramBuilder.AppendFormat(ParamFmt, "wf", Workflow);
            }

            if (Operation >= 0)
            {
                paramBuilder.AppendFormat(ParamFmt, "op", Operation);
            }

            if (!string.IsNullOrEmpty(ProductName))
            {
                paramBuilder.AppendFormat(ParamFmt, "pn", ProductName);
            }

            if (!string.IsNullOrEmpty(OsVersion))
            {
                paramBuilder.AppendFormat(ParamFmt, "osv", OsVersion);
            }

            if (!string.IsNullOrEmpty(OsArchitecture))
            {
                paramBuilder.AppendFormat(ParamFmt, "osa", OsArchitecture);
            }

            if (!string.IsNullOrEmpty(EncodedCustomString))
            {
                paramBuilder.AppendFormat(ParamFmt, "cstr", EncodedCustomString);
            }

            // Every parameter ends with '&', so the trailing one is dropped; with no parameters
            // the result is an empty string.
            if (paramBuilder.Length > 0)
                paramBuilder.Remove(paramBuilder.Length - 1, 1);

            return paramBuilder.ToString();
        }
        #endregion

        internal static void SetApplicationNameVersion(string appShortName, Version appVersion)
        {
            _appNameVersion = null;
            if (!string.IsNullOrEmpty(appShortName) && appVersion != null)
            {
                _appNameVersion = string.Format(ParamFmt,
                    WebUtility.UrlEncode(appShortName.ToLower()),
                    // Do not include release number in version.
                    WebUtility.UrlEncode(string.Format("{0}.{1}.{2}", appVersion.Major, appVersion.Minor, appVersion.Build)));
            }
        }
    }
}
