using System.Xml;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    /// <summary>
    /// Builds the request document that the client's SIAM providers take through their get, put and
    /// exec methods: one get_value or put_value element per setting, one exec element per method
    /// call with its parameter elements.
    /// </summary>
    public class LANRAVANSiamXml
    {
        private const string sSiamNamespace = "urn:siam";
        private XmlDocument xmlDocument;
        private XmlElement requestElement;
        private XmlElement execElement;

        public LANRAVANSiamXml()
        {
            xmlDocument = new XmlDocument();
            requestElement = xmlDocument.CreateElement("si", "request", sSiamNamespace);
            xmlDocument.AppendChild(requestElement);
        }

        public void CreateSiamGetXml(string propertyName)
        {
            AddElement(requestElement, "get_value", propertyName);
        }

        public void CreateSiamPutXml(string propertyName, object propertyValue, string interpretAs = "string")
        {
            XmlElement putElement = AddElement(requestElement, "put_value", propertyName);
            putElement.SetAttribute("interpretAs", interpretAs);
            putElement.InnerText = string.Format("{0}", propertyValue);
        }

        public void CreateSiamPutXmlWithPassword(string propertyName, object propertyValue, string password)
        {
            CreateSiamPutXml(propertyName, propertyValue);
            ((XmlElement)requestElement.LastChild).SetAttribute("password", password);
        }

        public void CreateSiamExecXml(string methodName)
        {
            execElement = xmlDocument.CreateElement("si", "exec", sSiamNamespace);
            execElement.SetAttribute("method", methodName);
            requestElement.AppendChild(execElement);
        }

        public void CreateSiamExecXmlMethodParameter(string parameterName, string parameterValue)
        {
            AddElement(execElement, "parameter", parameterName).InnerText = parameterValue ?? "";
        }

        public string GetXMLString()
        {
            return xmlDocument.OuterXml;
        }

        private XmlElement AddElement(XmlElement parent, string elementName, string name)
        {
            XmlElement element = xmlDocument.CreateElement("si", elementName, sSiamNamespace);
            element.SetAttribute("name", name);
            parent.AppendChild(element);
            return element;
        }
    }
}
