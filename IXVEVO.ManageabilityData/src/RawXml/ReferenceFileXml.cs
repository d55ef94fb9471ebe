/*
 * Describes one system's reference file as XmlSerializer types. The ImagePal root holds system
 * details, installed software and UWP apps, devices, and two lists of update records: latest and
 * superseded. Components point to updates only through IdRef strings. Deserialize reads the whole
 * tree from a ReferenceFile's data stream.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace IXVEVO.ManageabilityData.RawXml
{
    public class ReferenceFileXml
    {
        [XmlRoot("ImagePal", IsNullable = false)]
        public class ReferenceFileXmlRoot
        {
            /// <summary>
            /// Fields without an XmlElement attribute map to a child element of the same name.
            /// </summary>
            public SystemInfo SystemInfo;
            public Devices Devices;
            /// <summary>
            /// Both update lists use the same UpdateInfo shape and differ only by element name.
            /// </summary>
            [XmlElement("Solutions")]
            public UpdateInfo LatestUpdates;
            [XmlElement("Solutions-Superseded")]
            public UpdateInfo SupersededUpdates;
        }
        /// <summary>
        /// Holds just the IdRef attribute string, not the update itself; the full records are the
        /// UpdateInfoXml items under the root's update lists.
        /// </summary>
        public class UpdateInfoRef
        {
            [XmlAttribute("IdRef")]
            public string Id;
        }
        public class ComponentUpdates
        {
            [XmlElement("UpdateInfo")]
            public UpdateInfoRef[] Items;
        }
        /// <summary>
        /// Base for System, Software, UwpApp and Device, giving each a Solutions element whose
        /// UpdateInfo children list the IdRefs that apply to it.
        /// </summary>
        public class ComponentSolutions
        {
            public ComponentUpdates Solutions;
        }
        public class SystemInfo
        {
            /// <summary>
            /// Inside ReferenceFileXml the name System means the nested class below, so code in
            /// this class must write global::System to reach the namespace.
            /// </summary>
            public System System;
            [XmlElement("SoftwareInstalled")]
            public SoftwareInstalled Applications;
            [XmlElement("UWPApps")]
            public UwpApps UwpApplications;
        }
        /// <summary>
        /// All values, dates and versions included, stay as raw strings; nothing here parses them.
        /// </summary>
        public class Software : ComponentSolutions
        {
            public string Name;
            public string Version;
            public string InstalledDate;
            public string UpgradeCode;
        }
        public class System : ComponentSolutions
        {
            public string ProductName;
            [XmlElement("SystemID")]
            public string SystemId;
            public string SystemFamily;
            [XmlElement("OSDescription")]
            public string OsDescription;
            [XmlElement("OSVersion")]
            public string OsVersion;
            [XmlElement("OSBuildNumber")]
            public string OsBuildNumber;
            [XmlElement("OSArchitecture")]
            public string OsArchitecture;
            public string ServicePack;
            public string ReleaseId;
        }
        public class SoftwareInstalled
        {
            [XmlElement("Software")]
            public Software[] Items;
        }
        public class UwpApp : ComponentSolutions
        {
            public string Name;
            public string FullName;
            public string Version;
            public string PublisherId;
            public string DisplayName;
            public string PublisherDisplayName;
        }
        public class UwpApps
        {
            [XmlElement("UWPApp")]
            public UwpApp[] Items;
        }
        public class UpdateInfo
        {
            [XmlElement("UpdateInfo")]
            public UpdateInfoXml[] Items;
        }
        public class Device : ComponentSolutions
        {
            public string FriendlyName;
            public string DriverProvider;
            public string DriverDate;
            public string DriverVersion;
        }
        public class Devices
        {
            [XmlElement("Device")]
            public Device[] Items;
        }


        /// <summary>
        /// Throws from the serializer on malformed XML or a different root element rather than
        /// returning null.
        /// </summary>
        public static ReferenceFileXmlRoot Deserialize(ReferenceFile refFile)
        {
            // Create an instance of the XmlSerializer class;
            // specify the type of object to be deserialized.
            XmlSerializer xmlSzr = new XmlSerializer(typeof(ReferenceFileXmlRoot));

            refFile.RewindDataStream(true);
            // Use the Deserialize method to restore the object's state with
            // data from the XML document.
            return (ReferenceFileXmlRoot)xmlSzr.Deserialize(refFile.DataStream);
        }
    }
}
