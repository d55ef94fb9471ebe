// Reads a SIAM request document (the form 020's LANRAVANSiamXml writes) into its directives, and sets a
// provider's managed mode from a SetComponentManagedMode call.
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using com.hp.siam.models;

namespace com.hp.siam.core
{
    public class DocumentParser
    {
        private static readonly Dictionary<SiamRequestDirectiveType, string> elementNames = new Dictionary<SiamRequestDirectiveType, string>
        {
            { SiamRequestDirectiveType.Get, "get_value" },
            { SiamRequestDirectiveType.Put, "put_value" },
            { SiamRequestDirectiveType.Exec, "exec" }
        };

        /// <summary>
        /// The directives of the request, each of the given type. A document that is no request, or that holds
        /// another kind of directive or one without its name, is InvalidDocumentFormat. A put's password attribute
        /// (the encoded BIOS admin password) goes to State.wmi.EncodedBap.
        /// </summary>
        public DocumentDispositionCode DecodeRequestDirectives(string xmlDocument, out List<SiamDirective> directives, out bool rollback, SiamRequestDirectiveType type)
        {
            directives = new List<SiamDirective>();
            rollback = false;
            XElement request;
            try
            {
                request = XElement.Parse(xmlDocument);
            }
            catch (XmlException e)
            {
                State.logger.warning("Request is not XML: {0}", e.Message);
                return DocumentDispositionCode.InvalidDocumentFormat;
            }
            if (request.Name != SiamXml.Namespace + "request")
            {
                return DocumentDispositionCode.InvalidDocumentFormat;
            }
            rollback = (string)request.Attribute("rollback") == "true";
            if (type == SiamRequestDirectiveType.Put)
            {
                State.wmi.EncodedBap = "";
            }

            foreach (XElement element in request.Elements())
            {
                string name = (string)element.Attribute(type == SiamRequestDirectiveType.Exec ? "method" : "name");
                if (element.Name != SiamXml.Namespace + elementNames[type] || string.IsNullOrEmpty(name))
                {
                    State.logger.warning("Directive {0} is not a {1}", element.Name.LocalName, elementNames[type]);
                    return DocumentDispositionCode.InvalidDocumentFormat;
                }
                switch (type)
                {
                    case SiamRequestDirectiveType.Get:
                        directives.Add(new SiamGet { Name = name });
                        break;
                    case SiamRequestDirectiveType.Put:
                        directives.Add(new SiamPut { Name = name, Value = element.Value });
                        if (element.Attribute("password") != null)
                        {
                            State.wmi.EncodedBap = (string)element.Attribute("password");
                        }
                        break;
                    default:
                        directives.Add(new SiamExec
                        {
                            Method = name,
                            Parameters = element.Elements(SiamXml.Namespace + "parameter")
                                .Select(p => new SiamExecParameter { Name = (string)p.Attribute("name"), Value = p.Value }).ToList()
                        });
                        break;
                }
            }
            return DocumentDispositionCode.Success;
        }
    }

    public class ManagedMode
    {
        /// <summary>Sets State.IsManaged from the call's "managed" parameter (true or false); false when it has none.</summary>
        public bool SetComponentManagedMode(SiamExec exec, string correlationId)
        {
            SiamExecParameter parameter = exec.Parameters.FirstOrDefault(p => p.Name == "managed");
            bool managed;
            if (parameter == null || !bool.TryParse(parameter.Value, out managed))
            {
                State.logger.warning("SetComponentManagedMode for {0}: no 'managed' parameter of true or false", correlationId);
                return false;
            }
            State.IsManaged = managed;
            State.logger.information("Provider {0} managed mode = {1}", correlationId, managed);
            return true;
        }
    }
}
