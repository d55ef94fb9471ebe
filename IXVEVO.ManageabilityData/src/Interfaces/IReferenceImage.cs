namespace IXVEVO.ManageabilityData.Interfaces
{
    /// <summary>
    /// ReferenceImage for requested IPlatformName/ProductName and IOsInfo
    /// </summary>
    public interface IReferenceImage
    {
        /// <summary>
        /// SystemId
        /// </summary>
        IPlatform Platform { get;  }

        /// <summary>
        /// ProductName or Info
        /// </summary>
        IProductNameInfo ProductName { get; }

        /// <summary>
        /// Operating System info
        /// </summary>
        IOsInfo OsInfo { get; }

        /// <summary>
        /// LatestUpdates
        /// </summary>
        IUpdateInfo[] LatestUpdates { get; }

        /// <summary>
        /// SupersededUpdates
        /// </summary>
        IUpdateInfo[] SupersededUpdates { get; }

        /// <summary>
        /// Bios Updates
        /// </summary>
        IUpdateInfo[] Bios { get; }

        /// <summary>
        /// Driver Updates
        /// </summary>
        IUpdateInfo[] Drivers { get; }

        /// <summary>
        /// Application Updates
        /// </summary>
        IUpdateInfo[] Applications { get; }

        /// <summary>
        /// UWP Application Updates
        /// </summary>
        IUpdateInfo[] UwpApplications { get; }

        /// <summary>
        /// Firmware Updates
        /// </summary>
        IUpdateInfo[] Firmware { get; }

        /// <summary>
        /// Accessories Updates
        /// </summary>
        IUpdateInfo[] Accessories { get; }
    }
}
