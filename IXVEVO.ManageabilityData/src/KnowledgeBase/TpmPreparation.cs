using System.Xml.Serialization;

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    /// <summary>
    /// Represent the TPM Preparation Item
    /// </summary>
    public class TpmPreparation : KbItem
    {
        /// <summary>
        /// OS migration item
        /// </summary>
        [XmlElement("Item")]
        public OsMigration.MigrationItem[] Items;
    }
}
