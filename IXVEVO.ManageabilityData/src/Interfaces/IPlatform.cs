namespace IXVEVO.ManageabilityData.Interfaces
{
    /// <summary>
    /// IPlatform
    /// </summary>
    public interface IPlatform
    {
        /// <summary>
        /// Platform Id
        /// </summary>
        string SystemId { get; }

        /// <summary>
        /// Product Name
        /// </summary>
        string SystemFamily { get; }

        /// <summary>
        /// Product names
        /// </summary>
        IProductNameInfo[] ProductNames { get; }

        /// <summary>
        /// Supported OSes associated with the platform
        /// </summary>
        IOsInfo[] Oses { get; }
    }
}
