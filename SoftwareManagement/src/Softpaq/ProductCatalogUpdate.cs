// The catalog's update record (ProductCatalogUpdate.xml, fetched beside ProductCatalog.zip): its version, release
// date and the zip's MD5.
using System;
using System.Xml.Serialization;

namespace SoftwareManagement.Softpaq
{
    public class ProductCatalogUpdate
    {
        [XmlAttribute]
        public string CatalogVersion { get; set; }

        [XmlAttribute(DataType = "date")]
        public DateTime DateReleased { get; set; }

        /// <summary>The MD5 of ProductCatalog.zip, in hexadecimal.</summary>
        [XmlAttribute]
        public string CatalogMd5 { get; set; }
    }
}
