using System.Xml.Serialization;

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    /// <summary>
    /// VersionOverride
    /// </summary>
    public class VersionOverride
    {
        /// <summary>
        /// From
        /// </summary>
        [XmlAttribute]
        public string From { set; get; }

        /// <summary>
        /// To
        /// </summary>
        [XmlAttribute]
        public string To { set; get; }
};
}
