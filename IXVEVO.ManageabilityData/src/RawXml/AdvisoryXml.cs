/*
 * Maps an advisory XML document, an ImagePal root holding repeated doc elements, onto plain fields
 * through XmlSerializer. Deserialize turns a ReferenceFile's data stream into an array of these
 * records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace IXVEVO.ManageabilityData.RawXml
{
    public class AdvisoryXml
    {
        /// <summary>
        /// Typed fields such as this int and the DateTime fields below must hold text XmlSerializer
        /// can convert, or Deserialize throws for the whole document.
        /// </summary>
        [XmlElement("priority")]
        public int Priority;

        [XmlElement("document_type")]
        public string DocType;

        [XmlElement("document_type_details")]
        public DocTypeDetails TypeDetails;

        [XmlElement("original_docid")]
        public string OriginalDocId;

        [XmlElement("content_version")]
        public int ContentVersion;

        [XmlElement("creation_date")]
        public DateTime CreationDate;

        [XmlElement("content_update_date")]
        public DateTime UpdateDate;

        [XmlElement("object_name")]
        public string ObjectName;

        [XmlElement("ia_identifier")]
        public string CrossReferenceId;

        [XmlElement("language_code")]
        public string LanguageCode;

        [XmlElement("regions")]
        public DocRegions Regions;

        [XmlElement("full_title")]
        public string FullTitle;

        [XmlElement("product_group_names")]
        public DocProducts Products;

        [XmlElement("OperatingSystems")]
        public DocOperatingSystems OSes;

        [XmlElement("Softpaqs")]
        public DocSoftpaqs Softpaqs;

        [XmlElement("ComponentVersions")]
        public DocComponentVersions ComponentVersions;

        /// <summary>
        /// Each wrapper struct maps one container element whose repeated children fill the array
        /// directly. For example,
        /// &lt;regions&gt;&lt;region&gt;A&lt;/region&gt;&lt;region&gt;B&lt;/region&gt;&lt;/regions&gt;
        /// gives Names = {A, B}. A missing container leaves the array null.
        /// </summary>
        public struct DocTypeDetails
        {
            [XmlElement("document_type_detail")]
            public string[] Names;
        };
        public struct DocRegions
        {
            [XmlElement("region")]
            public string[] Names;
        };
        public struct DocProducts
        {
            [XmlElement("product_group_name")]
            public string[] Names;
        };
        /// <summary>
        /// OS and OSRaw children are collected separately, each into its own array.
        /// </summary>
        public struct DocOperatingSystems
        {
            [XmlElement("OSRaw")]
            public string[] RawNames;
            [XmlElement("OS")]
            public string[] Names;
        };
        public struct DocSoftpaqs
        {
            [XmlElement("Softpaq")]
            public string[] Names;
        };
        public struct DocComponentVersions
        {
            [XmlElement("Version")]
            public string[] Names;
        };
        [XmlRoot("ImagePal", IsNullable = false)]
        public class AdvisoryXmlRoot
        {
            [XmlElement("doc")]
            public AdvisoryXml[] Docs;
        }

        /// <summary>
        /// A new serializer is built on every call, and malformed XML makes Deserialize throw an
        /// InvalidOperationException to the caller.
        /// </summary>
        public static AdvisoryXml[] Deserialize(ReferenceFile refFile)
        {
            List<AdvisoryXml> docs = new List<AdvisoryXml>();
            XmlSerializer xmlSzr = new XmlSerializer(typeof(AdvisoryXmlRoot));
            refFile.RewindDataStream(true);
            AdvisoryXmlRoot advisoryRoot = (AdvisoryXmlRoot)xmlSzr.Deserialize(refFile.DataStream);
            // A root with no doc elements leaves Docs null, which yields an empty array rather
            // than null.
            if (advisoryRoot?.Docs != null) docs.AddRange(advisoryRoot.Docs);
            return docs.ToArray();
        }
    }
}
