using System;

namespace IXVEVO.ManageabilityData.Interfaces
{
    /// <summary>
    /// APPX Bundle info
    /// </summary>
    public interface IAppxBundleInfo : IAppxInfo
    {
        /// <summary>
        /// APPX items
        /// </summary>
        IAppxInfo[] AppxItems { get; }
    }


    /// <summary>
    /// APPX Info Interface
    /// </summary>
    public interface IAppxInfo
    {
        /// <summary>
        /// Name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Family Name
        /// </summary>
        string FamilyName { get; }

        /// <summary>
        /// Full Name
        /// </summary>
        string FullName { get; }

        /// <summary>
        /// Publisher
        /// </summary>
        string Publisher { get; }

        /// <summary>
        /// Resource Id
        /// </summary>
        string ResourceId { get; }

        /// <summary>
        /// Version
        /// </summary>
        string Version { get; }
        /// <summary>
        /// Processor Architecture
        /// </summary>
        string Architecture { get; }
    }
}
