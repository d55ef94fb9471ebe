// The product-line catalog (ProductCatalog/modelcatalog.xml in ProductCatalog.zip): the product lines, families and
// models with their system ids, the operating systems and languages, and every package (softpaq) of the catalog.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace SoftwareManagement.Softpaq.ProductLine
{
    public class ProductCatalog
    {
        [XmlElement("ProductLine")]
        public List<ProductLineType> ProductLine { get; set; } = new List<ProductLineType>();

        [XmlElement("OperatingSystem")]
        public List<OperatingSystemType> OperatingSystem { get; set; } = new List<OperatingSystemType>();

        [XmlElement("Language")]
        public List<LanguageType> Language { get; set; } = new List<LanguageType>();

        [XmlElement("Softpaq")]
        public List<SoftpaqType> Softpaq { get; set; } = new List<SoftpaqType>();
    }

    public class ProductLineType
    {
        [XmlElement("ProductFamily")]
        public List<ProductFamilyType> ProductFamily { get; set; } = new List<ProductFamilyType>();
    }

    public class ProductFamilyType
    {
        [XmlElement("ProductModel")]
        public List<ProductModelType> ProductModel { get; set; } = new List<ProductModelType>();
    }

    public class ProductModelType
    {
        [XmlAttribute]
        public string Id { get; set; }

        /// <summary>The system ids (baseboard products) of the model, separated by commas.</summary>
        [XmlAttribute]
        public string SystemID { get; set; }
    }

    public class OperatingSystemType
    {
        [XmlAttribute]
        public string Id { get; set; }

        /// <summary>The name as the operating system's caption holds it, e.g. Windows 10.</summary>
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>32-bit or 64-bit.</summary>
        [XmlAttribute]
        public string Architecture { get; set; }
    }

    public class LanguageType
    {
        [XmlAttribute]
        public string Id { get; set; }

        /// <summary>The Windows language id, e.g. 1033 for English (United States).</summary>
        [XmlAttribute]
        public int Lcid { get; set; }
    }

    public class SoftpaqType : INotifyPropertyChanged
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public string Category { get; set; }

        [XmlAttribute(DataType = "date")]
        public DateTime DateReleased { get; set; }

        [XmlAttribute]
        public long Size { get; set; }

        [XmlAttribute]
        public string Purpose { get; set; }

        [XmlAttribute]
        public string SilentInstall { get; set; }

        [XmlAttribute]
        public bool SSMCompliant { get; set; }

        [XmlAttribute]
        public string Url { get; set; }

        /// <summary>The release notes' URL, or None.</summary>
        [XmlAttribute]
        public string ReleaseNotesUrl { get; set; }

        /// <summary>The CVA file's URL, or None.</summary>
        [XmlAttribute]
        public string CvaFileUrl { get; set; }

        /// <summary>The ids of the catalog's languages the package supports.</summary>
        [XmlElement("SupportedLanguage")]
        public List<string> SupportedLanguages { get; set; } = new List<string>();

        /// <summary>The ids of the catalog's operating systems the package supports.</summary>
        [XmlElement("SupportedOS")]
        public List<string> SupportedOS { get; set; } = new List<string>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
