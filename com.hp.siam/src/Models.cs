// The SIAM document model: the request directives (get, put, exec), the response documents with one item per
// directive, and the document and item codes.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace com.hp.siam.models
{
    public enum SiamRequestDirectiveType
    {
        Get,
        Put,
        Exec
    }

    /// <summary>The code of a whole request document.</summary>
    public enum DocumentDispositionCode
    {
        Success = 0,
        InvalidDocumentFormat = 1,
        OperationFailed = 2,
        RollbackRequestNotValidForThisRequestMethod = 3,
        CSP_ErrorNotFound = 4,
        CSP_ErrorInvalidOperationsInHistory = 5
    }

    /// <summary>The code of one item (one get, put or exec) of a request.</summary>
    public enum ItemDispositionCode
    {
        Success = 0,
        Failure = 1,
        Unrecognized = 2,
        parameterNameNotFound = 3,
        VirtualTriggerMethodInvocationUnsupported = 4
    }

    public class SiamDirective
    {
        public static readonly Dictionary<ItemDispositionCode, string> ItemDispositionCodeDictionary = new Dictionary<ItemDispositionCode, string>
        {
            { ItemDispositionCode.Success, "Success" },
            { ItemDispositionCode.Failure, "Failure" },
            { ItemDispositionCode.Unrecognized, "Unrecognized item" },
            { ItemDispositionCode.parameterNameNotFound, "Parameter name not found" },
            { ItemDispositionCode.VirtualTriggerMethodInvocationUnsupported, "Virtual trigger method invocation unsupported" }
        };
    }

    public class SiamGet : SiamDirective
    {
        public string Name { get; set; }
    }

    public class SiamPut : SiamDirective
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public List<BeamParam> BeamParams { get; set; } = new List<BeamParam>();
    }

    public class BeamParam
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public string AuthString { get; set; }
    }

    public class SiamExec : SiamDirective
    {
        public string Method { get; set; }

        public List<SiamExecParameter> Parameters { get; set; } = new List<SiamExecParameter>();
    }

    public class SiamExecParameter
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    public class SiamGetItemResponse
    {
        public int Code { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

        public string InterpretAs { get; set; }

        public string Info { get; set; }

        public int Subcode { get; set; }

        public string SubcodeInfo { get; set; }

        internal XElement ToXml()
        {
            return Item("get_value", "name", Name, Code, Info, Subcode, SubcodeInfo, InterpretAs, Value);
        }

        internal static XElement Item(string element, string key, string keyValue, int code, string info, int subcode, string subcodeInfo, string interpretAs, string value)
        {
            return new XElement(SiamXml.Namespace + element,
                new XAttribute(key, keyValue ?? ""), new XAttribute("code", code), new XAttribute("info", info ?? ""),
                subcode != 0 ? new XAttribute("subcode", subcode) : null,
                string.IsNullOrEmpty(subcodeInfo) ? null : new XAttribute("subcodeInfo", subcodeInfo),
                interpretAs == null ? null : new XAttribute("interpretAs", interpretAs),
                value);
        }
    }

    public class SiamPutItemResponse
    {
        public int Code { get; set; }

        public string Name { get; set; }

        public string Info { get; set; }

        public int Subcode { get; set; }

        public string SubcodeInfo { get; set; }

        internal XElement ToXml()
        {
            return SiamGetItemResponse.Item("put_value", "name", Name, Code, Info, Subcode, SubcodeInfo, null, null);
        }
    }

    public class SiamExecResponseMethodItem
    {
        public int Code { get; set; }

        public string Method { get; set; }

        public string Info { get; set; }

        internal XElement ToXml()
        {
            return SiamGetItemResponse.Item("exec", "method", Method, Code, Info, 0, null, null, null);
        }
    }

    public class SiamGetResponse
    {
        public List<SiamGetItemResponse> responses;

        public DocumentDispositionCode toXml(DocumentDispositionCode code, out string xmlResponse)
        {
            return SiamXml.Response(code, responses.Select(r => r.ToXml()), out xmlResponse);
        }
    }

    public class SiamPutResponse
    {
        public List<SiamPutItemResponse> responses;

        public DocumentDispositionCode toXml(DocumentDispositionCode code, out string xmlResponse)
        {
            return SiamXml.Response(code, responses.Select(r => r.ToXml()), out xmlResponse);
        }
    }

    public class SiamExecResponse
    {
        public List<SiamExecResponseMethodItem> responses;

        public DocumentDispositionCode toXml(DocumentDispositionCode code, out string xmlResponse)
        {
            return SiamXml.Response(code, responses.Select(r => r.ToXml()), out xmlResponse);
        }
    }

    /// <summary>The documents' form: the server's request element (020's LANRAVANSiamXml) and a response element
    /// in the same namespace with one element per item, named as the request's.</summary>
    internal static class SiamXml
    {
        internal static readonly XNamespace Namespace = "urn:siam";

        internal static DocumentDispositionCode Response(DocumentDispositionCode code, IEnumerable<XElement> items, out string xmlResponse)
        {
            xmlResponse = new XElement(Namespace + "response", new XAttribute(XNamespace.Xmlns + "si", Namespace), new XAttribute("code", (int)code), items)
                .ToString(SaveOptions.DisableFormatting);
            return code;
        }
    }
}
