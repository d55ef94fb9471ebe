using System;
using System.IO;
using System.Net;
using System.Threading;

namespace IXVEVO.ManageabilityData.Interfaces
{
    /// <summary>
    /// Response content
    /// </summary>
    public interface IContent : IDisposable
    {
        /// <summary>
        /// IContentInfo
        /// </summary>
        IContentInfo ContentInfo { get; }

        /// <summary>
        /// The response data as a StreanReader
        /// </summary>
        StreamReader DataStream { get; }
    }

    /// <summary>
    /// Response content info
    /// </summary>
    public interface IContentInfo
    {
        /// <summary>
        /// Uri (url)
        /// </summary>
        Uri Uri { get; }
        
        /// <summary>
        /// Length in number of bytes
        /// </summary>
        long ContentLength { get; }

        /// <summary>
        /// Encoding type
        /// </summary>
        string ContentEncoding { get; }

        /// <summary>
        /// From header last modified data
        /// </summary>
        DateTime LastModified { get; }

        /// <summary>
        /// The data is the cached version of the response
        /// </summary>
        bool IsFromCache { get; }

        /// <summary>
        /// Response is not from cache, expired or not in cache yet 
        /// </summary>
        bool IsNew { get; }

        /// <summary>
        /// <see cref="HRESULT"/>
        /// https://en.wikipedia.org/wiki/HRESULT
        /// </summary>
        int HResult { get; }

        /// <summary>
        /// Exception message
        /// </summary>
        string ExceptionMessage { get; }

        /// <summary>
        /// <see cref="WebExceptionStatus"/>
        /// If HResult is 0 will be null
        /// </summary>
        WebExceptionStatus WebExceptionStatus { get; }

        /// <summary>
        /// Set information from a WebResonse
        /// </summary>
        /// <param name="response">from a web request</param>
        void Set(WebResponse response);

        /// <summary>
        /// Set information from a WebResonse
        /// </summary>
        /// <param name="response">from a web request</param>
        /// <param name="ifModifiedAfter">if modified after, else NoContent</param>
        void Set(HttpWebResponse response, System.DateTime ifModifiedAfter);

        /// <summary>
        /// Set information from an Exception
        /// </summary>
        /// <param name="ex">Exception</param>
        void Set(Exception ex);

        /// <summary>
        /// Set information from a CancellationToken
        /// </summary>
        /// <param name="cancellationToken">CancellationToken</param>
        void Set(CancellationToken cancellationToken);

        /// <summary>
        /// Clone properties
        /// </summary>
        /// <returns>this new CloneInfo</returns>
        object Clone();
    }

    /// <summary>
    /// Content service
    /// </summary>
    public interface IContentService
    {
        /// <summary>
        /// Latest content information
        /// </summary>
        IContentInfo LastContentInfo { get; }

        /// <summary>
        /// Request params
        /// </summary>
        IRequestParam RequestParam { get; }
    }

    /// <summary>
    /// XML content
    /// </summary>
    public interface IContentXml : IContent
    {
        /// <summary>
        /// DataStream as an XML Document
        /// </summary>
        System.Xml.XmlDocument XmlDoc { get; }

        /// <summary>
        /// Get XMLRoot
        /// </summary>
        System.Xml.XmlNode XmlRoot { get; }

        /// <summary>
        /// Cast to defined Content class
        /// </summary>
        /// <returns>Instance of Content Class</returns>
        Object Transform();
    }

    /// <summary>
    /// ZIP content
    /// </summary>
    public interface IContentZip : IContent
    {
        /// <summary>
        /// DataStream as a ZipArchive
        /// </summary>
        System.IO.Compression.ZipArchive ZipDoc { get; }

        /// <summary>
        /// Zip Entries
        /// </summary>
        System.IO.Compression.ZipArchiveEntry[] Entries { get; }
    }
}
