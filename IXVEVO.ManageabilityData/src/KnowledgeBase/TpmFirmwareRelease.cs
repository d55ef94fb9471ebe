using System;
using System.Xml.Serialization;

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    /// <summary>
    /// Represent the TPM Release Item
    /// </summary>
    public class TpmFirmwareRelease : KbItem
    {
        /// <summary>
        /// Release Version
        /// </summary>
        public string ReleaseVersion;

        /// <summary>
        /// URL used for TPM firmware release metadata
        /// </summary>
        [XmlElement("URL")]
        public string Url;

        /// <summary>
        /// TPM Firmware Item
        /// </summary>
        [XmlElement("TPMFirmware")]
        public VersionBinFiles[] TpmFirmwares;

        /// <summary>
        /// Provides a list of BIN files
        /// </summary>
        public class VersionBinFiles : KbNode
        {
            /// <summary>
            /// VersionBinFiles
            /// </summary>
            public string FromVersion;

            /// <summary>
            /// New BinFile Version
            /// </summary>
            public string ToVersion;

            /// <summary>
            /// BinFiles
            /// </summary>
            [XmlElement("BinFile")]
            public string[] BinFiles;
        }
    }
}
