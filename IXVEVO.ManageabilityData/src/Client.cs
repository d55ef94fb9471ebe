using System;
using System.Globalization;
using System.Net;
using System.Resources;
using System.Security;
using IXVEVO.ManageabilityData.Interfaces;

namespace IXVEVO.ManageabilityData
{
    /// <summary>
    /// Single shared instance holding the connection settings applied to every web request.
    /// </summary>
    public class Client
    {
        /// <summary>
        /// Default cloud service connection limit.
        /// </summary>
        public const int DefaultConnectionLimit = 5;

        /// <summary>
        /// Default HTTP connection timeout (milliseconds).
        /// </summary>
        public const int DefaultTimeout = 60000;

        /// <summary>
        /// Identify the API's client application's short name (e.g. CM, SA, CMSLib, etc.).
        /// </summary>
        private string _applicationShortName;
        public string ApplicationShortName
        {
            get
            {
                return _applicationShortName;
            }
            set
            {
                _applicationShortName = value;
                // Both name and version setters refresh the shared request prefix, which stays
                // empty until both are set.
                RequestParam.SetApplicationNameVersion(_applicationShortName, ApplicationVersion);
            }
        }

        /// <summary>
        /// Identify the API's client application's version.
        /// </summary>
        private Version _applicationVersion;
        public Version ApplicationVersion
        {
            get
            {
                return _applicationVersion;
            }
            set
            {
                _applicationVersion = value;
                RequestParam.SetApplicationNameVersion(ApplicationShortName, _applicationVersion);
            }
        }

        /// <summary>
        /// Identify the user agent for Web request.
        /// </summary>
        public string UserAgent { get; set; }

        /// <summary>
        /// Address of the reference file data server (e.g. http://127.0.0.1:8000/), ending with '/'.
        /// </summary>
        public string ServerUrl { get; set; }

        /// <summary>
        /// Supports string localization for MgmtData assembly.
        /// </summary>
        public ResourceManager ResourceManager { get; set; }

        /// <summary>
        /// Supports string localization for MgmtData assembly.
        /// </summary>
        public CultureInfo CultureInfo { get; set; }

        /// <summary>
        /// Identify the cloud service connection timeout (milliseconds).
        /// </summary>
        public int ConnectionTimeout { get; set; } = DefaultTimeout;

        /// <summary>
        /// Limit concurrent connections to the cloud service.
        /// </summary>
        private int _connectionLimit = DefaultConnectionLimit;
        public int ConnectionLimit
        {
            get
            {
                return _connectionLimit;
            }
            set
            {
                // Values above the default of 5 are capped; smaller or negative values pass
                // through unchanged.
                _connectionLimit = Math.Min(DefaultConnectionLimit, value);
            }
        }

        /// <summary>
        /// Identify the proxy server information for cloud service requests.
        /// </summary>
        public ProxyInfo Proxy { get; } = new ProxyInfo();

        /// <summary>
        /// This class encapsulates proxy server information.
        /// </summary>
        public class ProxyInfo
        {
            /// <summary>
            /// Name or address of proxy server.
            /// </summary>
            public string Url { get; set; }

            /// <summary>
            /// Port number of the proxy server.
            /// </summary>
            public int Port { get; set; }

            /// <summary>
            /// User name associated with credential.
            /// </summary>
            public string Username { get; set; }

            /// <summary>
            /// Password for the user name associated with the credential.
            /// </summary>
            public SecureString Password { get; set; }

            /// <summary>
            /// Domain associated with these Basic credentials.
            /// </summary>
            public string Domain { get; set; }
        }

        public static Client Instance { get; } = new Client();

        private Client() { }

        /// <summary>
        /// A proxy is applied only when both address and a positive port are set; credentials need
        /// both a username and a non-empty password.
        /// </summary>
        public void SetRequest(WebRequest webRequest)
        {
            // Configure proxy server if provided.
            if (Proxy != null && !string.IsNullOrEmpty(Proxy.Url) && Proxy.Port > 0)
            {
                var proxy = new WebProxy(Proxy.Url, Proxy.Port);

                // Only set credentials when username and password are provided
                if (!string.IsNullOrEmpty(Proxy.Username) && Proxy.Password != null && Proxy.Password.Length > 0)
                {
                    proxy.Credentials = string.IsNullOrEmpty(Proxy.Domain)
                        ? new NetworkCredential(Proxy.Username, Proxy.Password)
                        : new NetworkCredential(Proxy.Username, Proxy.Password, Proxy.Domain);
                }
                webRequest.Proxy = proxy;
            }
        }
        /// <summary>
        /// Sets HTTP-specific options first, then applies the proxy settings shared with plain web
        /// requests.
        /// </summary>
        public void SetRequest(HttpWebRequest webRequest)
        {
            webRequest.Timeout = ConnectionTimeout;
            // The limit is set on the ServicePoint, which is shared by requests to the same host.
            webRequest.ServicePoint.ConnectionLimit = ConnectionLimit;
            if (!string.IsNullOrEmpty(UserAgent)) webRequest.UserAgent = UserAgent;
            SetRequest((WebRequest)webRequest);
        }
    }
}
