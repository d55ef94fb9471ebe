/*
 * Builds the Intel Authenticate policy document that IntelAuthenticate.GetIAPolicyString fills in:
 * a PolicySpecification holding the Definitions (actions, factors and their parameters) and the
 * Declarations (declared factors with their parameter values, and one policy instance an action,
 * each a list of factor sets). Each Create method adds one element under the given parent and
 * returns it; GetXMLString gives the whole document.
 */
using System.Collections.Generic;
using System.Xml;

namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity
{
    public enum IAUISettingType
    {
        Yes
    }

    public enum IAFactorSecurityType
    {
        OPEN,
        INTERNAL,
        SECURE
    }

    public enum IAParameterType
    {
        NUMERIC,
        TEXT
    }

    class IAPolicyXML
    {
        private XmlDocument document;

        public void CreateXmlDocument()
        {
            document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", null));
        }

        private XmlElement Add(XmlNode parent, string name, params string[] attributes)
        {
            XmlElement element = document.CreateElement(name);
            for (int i = 0; i + 1 < attributes.Length; i += 2)
            {
                element.SetAttribute(attributes[i], attributes[i + 1]);
            }
            parent.AppendChild(element);
            return element;
        }

        private static string Text(bool value)
        {
            return value ? "true" : "false";
        }

        public XmlElement CreatePolicySpecification(string policyId, string version, string name, string majorVersion, string minorVersion)
        {
            return Add(document, "PolicySpecification", "id", policyId, "version", version, "name", name, "majorVersion", majorVersion, "minorVersion", minorVersion);
        }

        public XmlElement CreateDefinitions(XmlElement policySpecification)
        {
            return Add(policySpecification, "Definitions");
        }

        public XmlElement CreateActionDefinitions(XmlElement definitions)
        {
            return Add(definitions, "ActionDefinitions");
        }

        public XmlElement CreateActionDefinition(XmlElement actionDefinitions, string name, string id)
        {
            return Add(actionDefinitions, "ActionDefinition", "name", name, "id", id);
        }

        public XmlElement CreateFactorDefinitions(XmlElement definitions)
        {
            return Add(definitions, "FactorDefinitions");
        }

        public XmlElement CreateFactorDefinition(XmlElement factorDefinitions, string name, string ui, bool isContinuous, bool isHardened, string factorType)
        {
            return Add(factorDefinitions, "FactorDefinition", "name", name, "ui", ui, "isContinuous", Text(isContinuous), "isHardened", Text(isHardened), "type", factorType);
        }

        public XmlElement CreateParameterDefinitions(XmlElement factorDefinition)
        {
            return Add(factorDefinition, "ParameterDefinitions");
        }

        public XmlElement CreateParameterDefinition(XmlElement parameterDefinitions, string name, bool isEnrollment, string type, string defaultValue, string min, string max)
        {
            return Add(parameterDefinitions, "ParameterDefinition", "name", name, "isEnrollment", Text(isEnrollment), "type", type, "default", defaultValue, "min", min, "max", max);
        }

        public XmlElement CreateDeclarations(XmlElement policySpecification)
        {
            return Add(policySpecification, "Declarations");
        }

        public XmlElement CreateFactorDeclarations(XmlElement declarations)
        {
            return Add(declarations, "FactorDeclarations");
        }

        public XmlElement CreateFactorDeclaration(XmlElement factorDeclarations, string name, string definition)
        {
            return Add(factorDeclarations, "FactorDeclaration", "name", name, "definition", definition);
        }

        public XmlElement CreateParameterInstances(XmlElement parent)
        {
            return Add(parent, "ParameterInstances");
        }

        public XmlElement CreateParameterInstance(XmlElement parameterInstances, string name, string value)
        {
            return Add(parameterInstances, "ParameterInstance", "name", name, "value", value);
        }

        public XmlElement CreatePolicyInstances(XmlElement declarations)
        {
            return Add(declarations, "PolicyInstances");
        }

        public XmlElement CreatePolicyInstance(XmlElement policyInstances, string action)
        {
            return Add(policyInstances, "PolicyInstance", "action", action);
        }

        public XmlElement CreateFactorSets(XmlElement policyInstance)
        {
            return Add(policyInstance, "FactorSets");
        }

        /// <summary>A factor set whose factors are all required; they are added under its FactorInstances.</summary>
        public XmlElement CreateFactorSet(XmlElement factorSets)
        {
            return Add(factorSets, "FactorSet");
        }

        /// <summary>A factor set of the one declared factor.</summary>
        public XmlElement CreateFactorSet(XmlElement factorSets, string factorDeclaration, bool isRequired, Dictionary<string, string> parameters)
        {
            XmlElement factorSet = CreateFactorSet(factorSets);
            CreateFactorInstance(CreateFactorInstances(factorSet), factorDeclaration, isRequired, parameters);
            return factorSet;
        }

        public XmlElement CreateFactorInstances(XmlElement factorSet)
        {
            return Add(factorSet, "FactorInstances");
        }

        public XmlElement CreateFactorInstance(XmlElement factorInstances, string factorDeclaration, bool isRequired, Dictionary<string, string> parameters)
        {
            XmlElement factorInstance = Add(factorInstances, "FactorInstance", "declaration", factorDeclaration, "isRequired", Text(isRequired));
            if (parameters != null)
            {
                XmlElement parameterInstances = CreateParameterInstances(factorInstance);
                foreach (KeyValuePair<string, string> parameter in parameters)
                {
                    CreateParameterInstance(parameterInstances, parameter.Key, parameter.Value);
                }
            }
            return factorInstance;
        }

        public XmlElement CreateContinuous(XmlElement factorSet, bool enabled, int interval, int timeout)
        {
            return Add(factorSet, "Continuous", "enabled", Text(enabled), "interval", interval.ToString(), "timeout", timeout.ToString());
        }

        public string GetXMLString()
        {
            return document.OuterXml;
        }
    }
}
