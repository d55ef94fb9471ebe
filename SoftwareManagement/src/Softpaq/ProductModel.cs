// The catalog of one product model (ProductCatalog/<model id>.xml in ProductCatalog.zip): the ids of the model's
// packages, whose records stand in the product-line catalog.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SoftwareManagement.Softpaq.ProductModel
{
    public class ProductCatalog
    {
        [XmlElement("Softpaq")]
        public List<SoftpaqType> Softpaq { get; set; } = new List<SoftpaqType>();
    }

    public class SoftpaqType
    {
        [XmlAttribute]
        public string Id { get; set; }
    }
}
