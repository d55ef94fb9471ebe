using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using IXVEVO.ManageabilityData.Interfaces;
using IXVEVO.ManageabilityData.KnowledgeBase;
using IXVEVO.ManageabilityData.RawXml;
using IXVEVO.ManageabilityData.Services;

namespace IXVEVO.ManageabilityData.RawXml
{
    public class PlatformListXml
    {
        #region Inner Classes

        public class ProductNameInfo
        {
            [XmlAttribute("Id")]
            public string Id;
            [XmlAttribute("DPBCompliant")]
            public bool DpbCompliant;
            [XmlText]
            public string Name;
        }

        public class SupportedProductName
        {
            [XmlElement("Id")]
            public string[] Ids;
        }

        [Flags]
        public enum FeatureFlag
        {
            Default = 0,
            AnalyzeImage = 0x0001,
            MigrateOs = 0x0002,
            DownloadSoftpaqs = 0x0004,
            BuildDriverPack = 0x0008
        }

        public class Os
        {
            [XmlAttribute("Id")]
            public string Id;
            [XmlAttribute]
            public string DateAdded;
            [XmlAttribute("DateLastModifiedFromXML")]
            public string DateLastModifiedFromXml;
            [XmlAttribute("FeatureFlags")]
            public string FeatureFlagsRaw
            {
                get { return _featureFlagsRaw; }
                set
                {
                    _featureFlagsRaw = value;
                    int raw;
                    // An empty or non-numeric attribute leaves FeatureFlags at its previous value
                    // (Default for a new object), while the raw string is still stored. A value
                    // such as "5" becomes AnalyzeImage | DownloadSoftpaqs.
                    if (!string.IsNullOrEmpty(_featureFlagsRaw) && int.TryParse(_featureFlagsRaw, out raw))
                    {
                        FeatureFlags = (FeatureFlag) raw;
                    }
                }
            }
            [XmlIgnore]
            public FeatureFlag FeatureFlags;
            [XmlElement("OSVersion")]
            public string OsVersion;
            [XmlElement("OSArchitecture")]
            public string OsArchitecture;
            [XmlElement("OSDescription")]
            public string OsDescription;
            [XmlElement("OSReleaseId")]
            public string OsReleaseId;
            public SupportedProductName SupportedProductNames;

            private string _featureFlagsRaw;
        }

        public class Platform
        {
            [XmlAttribute]
	        public string DateAdded;
            [XmlAttribute]
            public string DateLastModified;
            [XmlElement("SystemID")]
            public string SystemId;
            [XmlElement("SystemFamily")]
            public string SystemFamily;
            [XmlElement("ProductName")]
            public ProductNameInfo[] ProductNames;
            [XmlElement("OS")]
            public Os[] OSes;
            [XmlElement("OSInProgress")]
            public Os[] OSesInProgress;
        }
        #endregion

        [XmlRoot("ImagePal", IsNullable = false)]
        public class PlatformListXmlRoot
        {
            [XmlElement("Platform")]
            public Platform[] Platforms;
        }

        #region Methods

        /// <summary>
        /// Parses a platform-list reference file into its Platform entries. It throws
        /// InvalidOperationException when the XML does not match the ImagePal root.
        /// </summary>
        public static Platform[] Deserialize(ReferenceFile refFile)
        {
            var serializer = new XmlSerializer(typeof(PlatformListXmlRoot));
            // The stream is rewound before reading so a stream already read by an earlier consumer
            // deserializes from the start. The true argument's meaning belongs to
            // RewindDataStream.
            refFile.RewindDataStream(true);
            PlatformListXmlRoot platformListXmlRoot = (PlatformListXmlRoot) serializer.Deserialize(refFile.DataStream);
            // This returns null when the root has no Platform elements, so callers must not assume
            // an array.
            return platformListXmlRoot?.Platforms;
        }

        #endregion

    }
}

namespace IXVEVO.ManageabilityData.Factory
{
    public static class AdvisoryServiceFactory
    {
        public static async Task<IAdvisoryService> CreateAsync(DataSource dataSource = DataSource.Auto, bool useProductionData = true, string localPath = null)
        {
            return await CreateAsync(CancellationToken.None, dataSource, useProductionData, localPath);
        }
        public static async Task<IAdvisoryService> CreateAsync(CancellationToken cancellationToken, DataSource dataSource = DataSource.Auto, bool useProductionData = true, string localPath = null)
        {
            var referenceFileService = await ReferenceFileBaseServiceFactory.CreateServiceAsync(cancellationToken, ReferenceFile.Type.Advisory, dataSource, useProductionData, localPath);
            // The platform list is loaded from the source the advisory service actually settled
            // on, not the requested one. After an Auto fallback both therefore come from the same
            // server.
            var platformListService = await SupportedPlatformListServiceFactory.CreateAsync(cancellationToken, referenceFileService.DataSource, useProductionData, localPath);
            return new AdvisoryService(referenceFileService, platformListService, cancellationToken);
        }
    }
}

namespace IXVEVO.ManageabilityData.Factory
{
    public static class KnowledgeBaseHttpServiceFactory
    {
        public static async Task<IKnowledgeBaseDataService> CreateAsync(CancellationToken cancellationToken, DataSource dataSource = DataSource.Auto, bool useProductionData = true)
        {
            DownloadHttpService.SetSecurityProtocol();

            // The loop runs at most twice. In Auto mode it probes the AWS mirror, and if the probe
            // fails it switches dataSource to IXVEVO and loops round to build the IXVEVO service
            // without testing it. Any explicit source returns on the first pass.
            while (true)
            {
                if (dataSource == DataSource.Auto)
                {
                    // This recursive call always passes DataSource.AWS, so it ends in the else
                    // branch and cannot loop.
                    var awsServer = await CreateAsync(cancellationToken, DataSource.AWS, useProductionData);
                    if (await awsServer.TestConnectionAsync(cancellationToken))
                    {
                        return awsServer;
                    }
                    else
                    {
                        dataSource = DataSource.IXVEVO;
                    }
                }
                else
                {
                    // Any value other than IXVEVO here, AWS included, builds the AWS service.
                    // Local is handled by the caller before it reaches this method.
                    return dataSource == DataSource.IXVEVO
                        ? new KnowledgeBaseHttpService(new DownloadHttpService(), DataSource.IXVEVO, useProductionData)
                        : new KnowledgeBaseHttpService(new DownloadHttpService(), DataSource.AWS, useProductionData);
                }
            }
        }
    }
}

namespace IXVEVO.ManageabilityData.Factory
{
    public static class KnowledgeBaseServiceFactory
    {
        public static async Task<IKnowledgeBaseService> CreateAsync(DataSource dataSource = DataSource.Auto, bool useProductionData = true, string localPath = null)
        {
            return await CreateAsync(CancellationToken.None, dataSource, useProductionData, localPath);
        }

        public static async Task<IKnowledgeBaseService> CreateAsync(CancellationToken cancellationToken, DataSource dataSource = DataSource.Auto, bool useProductionData = true, string localPath = null)
        {
            KnowledgeBaseDataService dataService;
            if (dataSource == DataSource.Local)
            {
                dataService = new KnowledgeBaseLocalService(localPath);
            }
            else
            {
                // The cast requires the HTTP factory to return a KnowledgeBaseDataService
                // subclass. Any other implementation of the interface would throw
                // InvalidCastException.
                dataService = (KnowledgeBaseDataService) (await KnowledgeBaseHttpServiceFactory.CreateAsync(cancellationToken, dataSource, useProductionData));
            }
            return new KnowledgeBaseService(dataService);
        }
    }
}

namespace IXVEVO.ManageabilityData.Factory
{
   internal static class ReferenceFileHttpServiceFactory
   {
       public static async Task<IReferenceFileDataService> CreateAsync(ReferenceFile.Type fileType = ReferenceFile.Type.ReferenceFile, DataSource dataSource = DataSource.Auto, bool useProductionData = true)
       {
           return await CreateAsync(CancellationToken.None, fileType, dataSource, useProductionData);
       }

       public static async Task<IReferenceFileDataService> CreateAsync(CancellationToken cancellationToken, ReferenceFile.Type fileType = ReferenceFile.Type.ReferenceFile, DataSource dataSource = DataSource.Auto, bool useProductionData = true)
        {
            DownloadHttpService.SetSecurityProtocol();

            while (true)
            {
                // Same fallback as the knowledge base factory: probe AWS first, then use IXVEVO
                // without testing it.
                if (dataSource == DataSource.Auto)
                {
                    var awsServer = await CreateAsync(cancellationToken, fileType, DataSource.AWS, useProductionData);
                    if (await awsServer.TestConnectionAsync(cancellationToken))
                    {
                        return awsServer;
                    }
                    else
                    {
                        dataSource = DataSource.IXVEVO;
                    }
                }
                else
                {
                    return dataSource == DataSource.IXVEVO
                        ? new ReferenceFileHttpService(new DownloadHttpService(), DataSource.IXVEVO, useProductionData)
                        : new ReferenceFileHttpService(new DownloadHttpService(), DataSource.AWS, useProductionData);
                }
            }
        }
   }
}

namespace IXVEVO.ManageabilityData.Factory
{
    public static class ReferenceFileBaseServiceFactory
    {
        internal static async Task<IReferenceFileDataService> CreateServiceAsync(CancellationToken cancellationToken, ReferenceFile.Type fileType = ReferenceFile.Type.ReferenceFile, DataSource dataSource = DataSource.Auto, bool useProductionData = true, string localPath = null)
        {
            ReferenceFileDataService service;

            if (dataSource == DataSource.Local)
            {
                service = new ReferenceFileLocalService(localPath);
            }
            else
            {
                // As with the knowledge base factory, the cast requires the HTTP factory's result
                // to derive from ReferenceFileDataService.
                service = (ReferenceFileDataService) (await ReferenceFileHttpServiceFactory.CreateAsync(
                    cancellationToken, fileType, dataSource, useProductionData));
            }

            // FileType is set after construction, so the same service classes serve reference
            // files, advisories and platform lists. It is set on both the local and the HTTP path.
            service.FileType = fileType;
            
            return service;
        }
    }
}

namespace IXVEVO.ManageabilityData.Factory
{
   public static class ReferenceFileServiceFactory
    {
        public static async Task<IReferenceFileService> CreateAsync(DataSource dataSource = DataSource.Auto, bool useProductionData = true, string localPath = null)
        {
            return await CreateAsync(CancellationToken.None, dataSource, useProductionData, localPath);
        }
        public static async Task<IReferenceFileService> CreateAsync(CancellationToken cancellationToken, DataSource dataSource = DataSource.Auto, bool useProductionData = true, string localPath = null)
        {
            return new ReferenceFileService(await ReferenceFileBaseServiceFactory.CreateServiceAsync(cancellationToken, ReferenceFile.Type.ReferenceFile, dataSource, useProductionData, localPath));
        }
   }
}

namespace IXVEVO.ManageabilityData.Factory
{
    public static class SupportedPlatformListServiceFactory
    {
        public static async Task<ISupportedPlatformListService> CreateAsync(DataSource dataSource = DataSource.Auto, bool useProductionData = true, string localPath = null)
        {
            return await CreateAsync(CancellationToken.None, dataSource, useProductionData, localPath);
        }
        public static async Task<ISupportedPlatformListService> CreateAsync(CancellationToken cancellationToken, DataSource dataSource = DataSource.Auto, bool useProductionData = true, string localPath = null)
        {
            return new SupportedPlatformListService(await ReferenceFileBaseServiceFactory.CreateServiceAsync(cancellationToken, ReferenceFile.Type.PlatformList, dataSource, useProductionData, localPath));
        }
    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    public class ComponentDependency
    {
        public ComponentDependency(IComponentDependency iCompDep)
        {
            Dependency = iCompDep;
        }

        public IComponentDependency Dependency { get; }

        /// <summary>
        /// Met when the dependency's condition holds for the recommendations' target and every
        /// dependency it lists under Dependencies is met.
        /// </summary>
        internal bool? Evaluate(IRecommendations recommendations)
        {
            IEnumerable<IComponentDependency> required = (Dependency.DependencyItems ?? new DependencyItems[0]).SelectMany(items =>
                new IEnumerable<IComponentDependency>[] { items.Bios, items.QFEs, items.Softpaqs, items.Software }.Where(list => list != null).SelectMany(list => list));
            Dependency.IsMet = ((ConditionItem)Dependency).IsTrue(recommendations.TargetInformation)
                && required.All(dependency => dependency.Evaluate(recommendations) == true);
            return Dependency.IsMet;
        }
    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    public class DependencyItems : KbNode
    {
        /// <summary>
        /// The XML namespace "Dependency" is required: elements of the same names without it are
        /// not bound here.
        /// </summary>
        [XmlElement("BIOS", Namespace = "Dependency")]
        public Dependency.Bios[] Bios;

        [XmlElement("QFE", Namespace = "Dependency")]
        public Dependency.Qfe[] QFEs;

        [XmlElement("Softpaq", Namespace = "Dependency")]
        public Dependency.Softpaq[] Softpaqs;

        [XmlElement("Software", Namespace = "Dependency")]
        public Dependency.Software[] Software;
    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    /// <summary>
    ///     Represents a BIOS element in a knowledge base file.
    /// </summary>
    public class Bios : KbItem
    {
        public string Version;
    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    /// <summary>
    /// Represents a knowledge base element.
    /// </summary>
    public class KbItems : KbNode
    {
        [XmlElement("BIOS")]
        public Bios[] Bios;

        [XmlElement("DownloadPath")]
        public DownloadPath[] DownloadPaths;

        [XmlElement("Driver")]
        public Driver[] Drivers;

        [XmlElement("Firmware")]
        public Firmware[] Firmware;

        [XmlElement("InstalledFile")]
        public InstalledFile[] InstalledFiles;

        [XmlElement("InstallSequence")]
        public InstallSequence[] InstallSequences;

        [XmlElement("OSMigration")]
        public OsMigration[] OsMigrations;

        [XmlElement("QFE")]
        public Qfe[] QFEs;

        [XmlElement("Softpaq")]
        public Softpaq[] Softpaqs;

        [XmlElement("Software")]
        public Software[] Software;

        [XmlElement("TPMFirmwareRelease")]
        public TpmFirmwareRelease[] TpmFirmwareReleases;

        [XmlElement("TPMPreparation")]
        public TpmPreparation[] TpmPreparation;

        [XmlElement("Url")]
        public Url[] Urls;
    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    public class CondItemBios : ConditionItem
    {
        [XmlAttribute]
        public string Version;
        [XmlAttribute]
        public string Family;

	    /// <summary>
	    /// An absent attribute, or an absent target value, makes that half of the test pass, so a
	    /// BIOS item with neither attribute is always true.
	    /// </summary>
	    public bool IsTrue(string version, string family)
	    {
		    // Both the version and the family must satisfy this item's single Comparison operator.
		    // The version is compared as a version, with missing parts significant, and the family
		    // as a string.
		    return IsTrueAsVersion(version, Version, false) && base.IsTrue(family, Family);
	    }

	    public override bool IsTrue(ITargetInformation targetInfo)
	    {
		    return IsTrue(targetInfo.BiosVersion, targetInfo.BiosFamily);
	    }
    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    /// <summary>
    /// Nested And and Or hold further ConditionItems, so conditions form a tree of any depth.
    /// </summary>
    public class ConditionItems
    {
        [XmlElement("BIOS")]
        public CondItemBios[] Bios;

        [XmlElement("And")]
        public ConditionItems[] ANDs;

        [XmlElement("Or")]
        public ConditionItems[] ORs;

        [XmlElement("ToPartitionType")]
        public CondItemToPartitionType[] ToPartitionTypes;

        [XmlElement("QFE")]
        public CondItemQfe[] QFEs;

        [XmlElement("Softpaq")]
        public CondItemSoftpaq[] Softpaqs;

        [XmlElement("Software")]
        public CondItemSoftware[] Software;

    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    public abstract class ConditionItem : KbNode
    {
        #region XML attribute

        [XmlAttribute]
        public string DepId;
        [XmlAttribute]
        public ComparisonOp Comparison;

        #endregion

	    public abstract bool IsTrue(ITargetInformation targetInfo);

	    /// <summary>
	    /// String comparisons are culture-sensitive except StartWith and EndWith, which are
	    /// ordinal. If either value is null, or the operator is not handled here (for example
	    /// NotExist), the condition counts as satisfied.
	    /// </summary>
	    public static bool IsTrue(ComparisonOp comparison, string lValue, string rValue, bool ignoreCase = true)
	    {
		    if (lValue != null && rValue != null)
		    {
			    switch (comparison)
			    {
				    case ComparisonOp.Undefined:
				    case ComparisonOp.EqualTo:
					    return (String.Compare(lValue, rValue, ignoreCase) == 0);
				    case ComparisonOp.GreaterThan:
					    return (String.Compare(lValue, rValue, ignoreCase) > 0);
				    case ComparisonOp.GreaterThanOrEqualTo:
					    return (String.Compare(lValue, rValue, ignoreCase) >= 0);
				    case ComparisonOp.LessThan:
					    return (String.Compare(lValue, rValue, ignoreCase) < 0);
				    case ComparisonOp.LessThanOrEqualTo:
					    return (String.Compare(lValue, rValue, ignoreCase) <= 0);
				    case ComparisonOp.NotEqualTo:
					    return (String.Compare(lValue, rValue, ignoreCase) != 0);
				    case ComparisonOp.StartWith:
					    return lValue.StartsWith(rValue, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
				    case ComparisonOp.EndWith:
					    return lValue.EndsWith(rValue, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
			    }
		    }

		    // A missing value on either side makes the condition pass rather than fail.
		    return true;
	    }

	    /// <summary>
	    /// If either value is not a valid Int32 (for example "1.0" or an overflow), the result is
	    /// false. A null on either side still yields true.
	    /// </summary>
	    public static bool IsTrueAsInt(ComparisonOp comparison, string lValue, string rValue)
	    {
		    if (lValue != null && rValue != null)
		    {
			    try
			    {
				    return IsTrue(comparison, Int32.Parse(lValue), Int32.Parse(rValue));
			    }
			    catch
			    {
				    return false;
			    }
		    }

		    return true;
	    }
	    /// <summary>
	    /// Unlike the string and integer forms, unmatched operators (Undefined, EqualTo, StartWith,
	    /// EndWith) fall to equality here, and NotExist is treated as not equal.
	    /// </summary>
	    public static bool IsTrueAsVersion(ComparisonOp comparison, string lValue, string rValue, bool ignoreMissingVerParts=false)
        {
            if (lValue != null && rValue != null)
            {
                var compare = Utilities.Version.Compare(lValue, rValue, ignoreMissingVerParts);

				switch (comparison)
                {
                    case ComparisonOp.NotEqualTo:
                    case ComparisonOp.NotExist:
                        return (compare != 0);
                    case ComparisonOp.GreaterThan:
                        return (compare > 0);
                    case ComparisonOp.GreaterThanOrEqualTo:
                        return (compare >= 0);
                    case ComparisonOp.LessThan:
                        return (compare < 0);
                    case ComparisonOp.LessThanOrEqualTo:
                        return (compare <= 0);
                    default:
                        return (compare == 0);
                }
            }

            return true;
        }

	    public static bool IsTrue(ComparisonOp comparison, int lValue, int rValue)
	    {
			switch (comparison)
			{
				case ComparisonOp.Undefined:
				case ComparisonOp.EqualTo:
					return (lValue == rValue);
				case ComparisonOp.GreaterThan:
					return (lValue > rValue);
				case ComparisonOp.GreaterThanOrEqualTo:
					return (lValue >= rValue);
				case ComparisonOp.LessThan:
					return (lValue < rValue);
				case ComparisonOp.LessThanOrEqualTo:
					return (lValue <= rValue);
				case ComparisonOp.NotEqualTo:
					return (lValue != rValue);
			}

			// Operators not listed above (StartWith, EndWith, NotExist) always pass in the integer
			// form.
			return true;
		}


	    public bool IsTrue(string lValue, string rValue, bool ignoreCase = true)
	    {
		    return IsTrue(Comparison, lValue, rValue, ignoreCase);
	    }

	    public bool IsTrueAsInt(string lValue, string rValue)
	    {
		    return IsTrueAsInt(Comparison, lValue, rValue);
	    }

	    public bool IsTrueAsVersion(string lValue, string rValue, bool ignoreMissingVerParts=false)
	    {
		    return IsTrueAsVersion(Comparison, lValue, rValue, ignoreMissingVerParts);
	    }
    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    public class DownloadPath : KbItem
    {
        [XmlElement("DownloadPathInfo")]
        public PathInfo DownloadInfo;

        public class PathInfo
        {
            public string Name;

            [XmlElement("URL")]
            public string Url;
        }
    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    public class Driver : KbItem
    {
        public enum DriverMode
        {
            [XmlEnum(Name = "Default")]
            Default = 0,
            [XmlEnum(Name = "Ignore")]
            Ignore = 1,
            [XmlEnum(Name = "IgnoreExcept")]
            IgnoreExcept = 2,
            [XmlEnum(Name = "InfRequired")]
            InfRequired = 3
        };

		public DriverMode Mode;
		public string ClassGuid;
		public string ClassName;
		public string ClassDesc;
		public string FriendlyName;
		public string DeviceId;
		public string HardwareId;
        public string Manufacturer;
        public string DriverProvider;
        public string DriverDate;
        public string DriverVersion;
		public bool Offline;
		public SoftpaqInfo Softpaq;

        public Driver()
        {
            // These match the field defaults already, so a document that leaves out Mode or
            // Offline reads as Default and false.
            Mode = DriverMode.Default;
            Offline = false;
        }
    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    public class Firmware : KbItem
    {
        public enum FirmwareType
        {
            [XmlEnum(Name = "Unknown")]
            Unknown = 0,
            [XmlEnum(Name = "ThunderboltHost")]
            ThunderboltHost = 1,
            [XmlEnum(Name = "ThunderboltDevice")]
            ThunderboltDevice = 2,
            [XmlEnum(Name = "IntelME")]
            IntelME = 3,
            [XmlEnum(Name = "Disk")]
            Disk = 4,
            [XmlEnum(Name = "GPU")]
            GPU = 5,
            [XmlEnum(Name = "WWAN")]
            WWAN = 6,
            [XmlEnum(Name = "CDROM")]
            CDROM = 7,
            [XmlEnum(Name = "USB")]
            USB = 8,
			[XmlEnum(Name = "UEFI")]
			UEFI = 9,
			[XmlEnum(Name = "Dock")]
			Dock = 10
		};

		public enum FirmwareSubType
        {
            [XmlEnum(Name = "Unknown")]
            Unknown = 0,
            [XmlEnum(Name = "ASMT104X")]
            ASMT104X = 1,
            [XmlEnum(Name = "HP Thunderbolt 3 Dock")]
            HPThunderbolt3Dock = 2,
            [XmlEnum(Name = "Synaptics DisplayPort Adapter")]
            SynapticsDisplayPortAdapter = 3,
            [XmlEnum(Name = "Conexant Audio")]
            ConexantAudio = 4,
            [XmlEnum(Name = "HP Thunderbolt Dock G2")]
            HPThunderboltDockG2 = 5,
            [XmlEnum(Name = "HP USB-C Mini Dock")]
            HPUSBCMiniDock = 6,
            [XmlEnum(Name = "HP USB-C Universal Dock")]
            HPUSBCUniversalDock = 7
        };

        [XmlIgnore]
        public FirmwareType TypeAsEnum;

        [XmlElement("Type")]
        public string TypeAsString
        {
            get
            {
                // On save this writes the enum member name, which for these members equals the
                // XmlEnum name, so a value read in is written back the same unless it was coerced
                // to Unknown.
                return TypeAsEnum.ToString();
            }
            set
            {
                // Names are matched case-sensitively. An unknown, empty or missing Type becomes
                // Unknown instead of failing the whole document, and a null value throws and is
                // caught the same way.
                try
                {
                     TypeAsEnum = (FirmwareType)Enum.Parse(typeof(FirmwareType), value);
                }
                catch
                {
                    TypeAsEnum = FirmwareType.Unknown;
                }
            }
        }

        [XmlIgnore]
        public FirmwareSubType SubTypeAsEnum;

        [XmlElement("SubType")]
        public string SubTypeAsString
        {
            get
            {
                return SubTypeName(SubTypeAsEnum);
            }
            set
            {
                // The XmlEnum names are matched first, then member names, so a spaced value such
                // as "IXVEVO Thunderbolt 3 Dock" keeps its member. The getter writes the XmlEnum
                // name back.
                try
                {
                    SubTypeAsEnum = ParseSubType(value);
                }
                catch
                {
                    SubTypeAsEnum = FirmwareSubType.Unknown;
                }
            }
        }

        private static FirmwareSubType ParseSubType(string value)
        {
            foreach (FirmwareSubType subType in Enum.GetValues(typeof(FirmwareSubType)))
            {
                if (SubTypeName(subType) == value)
                {
                    return subType;
                }
            }
            return (FirmwareSubType)Enum.Parse(typeof(FirmwareSubType), value);
        }

        private static string SubTypeName(FirmwareSubType subType)
        {
            var field = typeof(FirmwareSubType).GetField(subType.ToString());
            var attr = field == null ? null : (XmlEnumAttribute)Attribute.GetCustomAttribute(field, typeof(XmlEnumAttribute));
            return attr != null ? attr.Name : subType.ToString();
        }

        public string ModelId;
		public string ClassGuid;
		public string DeviceId;
		public string DisplayName;
		public string Version;

		[XmlElement("Firmware")]
		public Firmware[] Firmwares;

		public SoftpaqInfo Softpaq;
    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    /// <summary>
    /// Represents an installed file element in a knowledge base file.
    /// </summary>
    public class InstalledFile : KbItem
	{
		public string Name;
        public string Path;
        public string SubPath;
        public SoftpaqInfo Softpaq;
    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    public class InstallSequence : KbItem
	{
		public int Sequence;
        public SoftpaqInfo Softpaq;

        public InstallSequence()
            : base()
        {
            // Each instance takes a Sequence 50 below the last one made, counting down from
            // Int32.MaxValue across the whole process: the first gets 2147483597, the second
            // 2147483547. Items parsed earlier end up with higher default numbers, and an explicit
            // Sequence element in the XML replaces this default after construction. The counter is
            // static and never reset or locked, so concurrent deserialization can hand out the
            // same number twice, and about 43 million instances would overflow it.
            SequenceLoadOrder -= SequenceLoadOrderGap;
            Sequence = SequenceLoadOrder;
        }

        public const int SequenceLoadOrderGap = 50;
        /// <summary>
        /// Shared by every InstallSequence in the process and only ever decremented, so loading the
        /// knowledge base again keeps counting down from wherever the previous load stopped.
        /// </summary>
        public static int SequenceLoadOrder = Int32.MaxValue;
    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    /// <summary>
    /// Represents an knowledge base information element.
    /// </summary>
    public class KbInfo : KbNode
    {
        public KbAction Action;
        public KbType Type;
        public string Comments;

        public LocalizedMsg LocalizedComments;

        /// <summary>
        /// When a localized comment exists it overrides Comments, so call this only after
        /// deserialization has filled both.
        /// </summary>
        public void Init()
        {
            if (LocalizedComments != null)
            {
                LocalizedComments.Localize();
                Comments = LocalizedComments.DisplayMsg;
            }
        }
    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    public class KbItem : KbNode
	{
	    [XmlElement("KBInfo")]
		public KbInfo[] Info;

		[XmlElement("Dependencies")]
        public DependencyItems[] Dependencies;
    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    public class KbNode
    {
        public ConditionItems IsApplicable;
    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    [XmlRoot("ImagePal", IsNullable = false)]
    public class KbRoot
    {
        [XmlElement("KB")]
        public KbItems Kb;
    }

    internal class KnowledgeBase : IKnowledgeBase
    {
        private const string FileExt = ".xml";

        
        public KbRoot[] Items { get; }

       
        #region Init

        internal KnowledgeBase(IKnowledgeBaseFile kbFile)
        {

            // Items is filled only when the load succeeded (HResult 0) and the content is new.
            // Otherwise Items stays null, not empty, so callers must check for null.
            if (kbFile.ContentInfo.HResult == 0 && kbFile.ContentInfo.IsNew)
            {
                List<KbRoot> kbRoots = new List<KbRoot>();
                foreach (var entry in kbFile.Entries)
                {
                    // Only archive entries ending in .xml, in any case, are parsed. Any other
                    // entry in the zip is skipped.
                    if (entry.FullName.EndsWith(FileExt, StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            // An entry that fails to open or deserialize is dropped without a
                            // trace and loading goes on with the rest. A malformed file therefore
                            // shows up only as missing roots in Items.
                            using (var stream = entry.Open())
                            {
                                // The serializer is built fresh for every entry. With the Type
                                // constructor the framework reuses its generated assembly, so this
                                // costs a lookup rather than a new assembly each time.
                                var serializer = new XmlSerializer(typeof(KbRoot));
                                kbRoots.Add((KbRoot) serializer.Deserialize(stream));
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                Items = kbRoots.ToArray();
            }
        }

        #endregion

    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    public class KnowledgeBaseFile : ContentZip, IKnowledgeBaseFile
    {
        #region Init

        internal KnowledgeBaseFile(IContentInfo contentInfo, MemoryStream dataStream) : base(contentInfo, dataStream)
        {
        }

        #endregion

    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    public class OsMigration : KbItem
    {
        public enum MigrationType
        {
            [XmlEnum(Name = "Unknown")]
            Unknown = 0,
            [XmlEnum(Name = "DowngradeToWin7")]
            DowngradeToWin7 = 1,
            [XmlEnum(Name = "UpgradeToWin10")]
            UpgradeToWin10 = 2
        }; 
         
        public class BiosSettingInfo
        {
            public string Name;
            public string Value;
            public string Path;
        }

        public class BiosSetting : KbNode
        {
            public BiosSettingInfo Info;

            [XmlElement("BCUScript")]
            public string BcuScript;
        }


        public class MigrationItem : KbNode
        {
            /// <summary>
            /// Comments starts non-null, so a MigrationItem with no Comments element still has an
            /// empty message.
            /// </summary>
            public LocalizedMsg Comments = new LocalizedMsg();

            [XmlElement("BIOSSetting")]
            public BiosSetting[] BiosSettings;
        }

        public MigrationType Type;

        [XmlElement("Item")]
        public MigrationItem[] Items;
    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    public partial class CondItemToPartitionType : ConditionItem
    {
        [XmlAttribute]
        public string Name;
    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    public class Qfe : KbItem
	{
		public string Id;
		public string Description;
		public string Link;

		[XmlElement("Softpaq")]
		public SoftpaqInfo[] Softpaqs;
	}
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    public partial class CondItemQfe : ConditionItem
    {
        [XmlAttribute]
        public string Id;
    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    public class Softpaq : KbItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public string Vendor { get; set; }
        public string Version { get; set; }
        [XmlElement("VersionOverride")] public VersionOverride[] VersionOverrides { get; set; }
        public string ReleaseTypeOverride { get; set; }
    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    public partial class CondItemSoftpaq : ConditionItem
    {
        [XmlAttribute]
        public string Id;
        [XmlAttribute]
        public string Version;
    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    public class SoftpaqInfo:ISoftpaqInfo
    {
	    public string Id { get; set; }
	    public string Name { get; set; }
		public string Category { get; set; }
		public string Vendor { get; set; }
		public string Version { get; set; }
		[XmlElement("VersionOverride")]
		public VersionOverride[] VersionOverrides { get; set; }

		public SoftpaqInfo()
	    {
			
	    }

	    /// <summary>
	    /// VersionOverrides is not copied, so the copy starts with none.
	    /// </summary>
	    public SoftpaqInfo(ISoftpaqInfo softpaqInfo)
	    {
		    Id = softpaqInfo.Id;
		    Name = softpaqInfo.Name;
		    Category = softpaqInfo.Category;
		    Vendor = softpaqInfo.Vendor;
		    Version = softpaqInfo.Version;
	    }
    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    public class Software : KbItem
    {
        public string Name;
        public string UpgradeCode;
        public string Version;
        public string Vendor;
    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    public partial class CondItemSoftware : ConditionItem
    {
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public string RegKey;
        [XmlAttribute]
        public string UpgradeCode;
        [XmlAttribute]
        public string Version;
    }
}
