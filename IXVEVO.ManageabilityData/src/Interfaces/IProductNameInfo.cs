namespace IXVEVO.ManageabilityData.Interfaces
{
    /// <summary>
    /// IProdnameInfo
    /// </summary>
    public interface IProductNameInfo
    {
        /// <summary>
        /// Product Id
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Product Name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Demonstrates Client Management Solutions (DPB) compliance
        /// </summary>
        bool DpbCompliant { get; }

        /// <summary>
        /// SystemId
        /// </summary>
        string[] SystemIds { get; }

        /// <summary>
        /// Supported OSes associated with the product
        /// </summary>
        IOsInfo[] Oses { get; }
    }

}
