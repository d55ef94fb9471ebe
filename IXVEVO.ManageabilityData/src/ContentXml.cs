using System;
using System.IO;
using System.Text;
using System.Xml;
using IXVEVO.ManageabilityData.Interfaces;

namespace IXVEVO.ManageabilityData
{
    /// <summary>
    /// This class encapsulates XML content received from a remote source (or a local cache).
    /// It wraps ContentInfo and a MemoryStream.
    /// </summary>
    public abstract class ContentXml : Content, IContentXml
    {
        public XmlDocument XmlDoc { get; }
        public XmlNode XmlRoot { get; }

        /// <summary>
        /// XML is parsed only when no error is recorded and the stream holds data; otherwise XmlDoc
        /// and XmlRoot stay null.
        /// </summary>
        protected ContentXml(IContentInfo contentInfo, MemoryStream dataStream)
            : base(contentInfo)
        {
            if (ContentInfo.HResult == 0 && dataStream != null && dataStream.Length > 0)
            {
                try
                {
                    // XML Reader Guidance from MSFT (https://msdn.microsoft.com/en-us/library/ms950821.aspx):
                    // - Do not use a XmlValidatingReader for validation, use XmlReader (or XmlTextReader) with XmlReaderSettings object.
                    //   -- Not applicable in this API.
                    // - Do not rely on platform defaults for character encoding; always encode explicitly (multi-lingual).
                    //   -- Server encoding matches below encoding and usage is done in accordance with MSDN doc here:
                    //      https://msdn.microsoft.com/en-us/library/system.xml.xmlreader_methods(v=vs.110).aspx
                    // - Do not discard whitespace (xml:space="preserve")
                    //   -- Not applicable in this API.
                    // - Do not suppress whitespace in XML text nodes.  
                    //   -- Suppressed whitespace not observed in testing below encoding option.

                    DataStream = new StreamReader(dataStream, Encoding.UTF8, true);
                    RewindDataStream();
                    XmlDoc = new XmlDocument();
                    XmlDoc.Load(DataStream);
                    XmlRoot = XmlDoc.DocumentElement;
                }
                catch (Exception ex)
                {
                    // Parse failures are recorded in ContentInfo instead of thrown, leaving XmlDoc
                    // partly loaded or null.
                    ContentInfo.Set(ex);
                }
            }
        }

        /// <summary>
        /// Buffered reader data must be discarded before seeking, or old characters would be read
        /// after the rewind.
        /// </summary>
        public void RewindDataStream(bool skipBom = true)
        {
            DataStream.DiscardBufferedData();
            DataStream.BaseStream.Seek(0, SeekOrigin.Begin);
            // To avoid XmlException "Data at the root level is invalid.", skip potential byte order mask (BOM; see: https://msdn.microsoft.com/en-us/library/ms815707.aspx).
            if (skipBom && DataStream.Peek() == 0xfeff)
            {
                DataStream.Read();
            }
        }

        public abstract object Transform();
    }
}
