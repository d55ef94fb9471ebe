namespace IXVEVO.ManageabilityData.Interfaces
{
    /// <summary>
    /// Content Request Parameters
    /// 
    /// Original query: Workflow = 13 & Product = 80B2 & Os = Win10 & OsVer = 1607
    /// </summary>
    public interface IRequestParam
    {
        /// <summary>
        /// Workflow
        /// </summary>
        int Workflow { get; set; }

        /// <summary>
        /// Operation
        /// </summary>
        int Operation { set; get; }

        /// <summary>
        /// OsVersion
        /// </summary>
        string OsVersion { get; set; }

        /// <summary>
        /// OsArchitecture
        /// </summary>
        string OsArchitecture { get; set; }

        /// <summary>
        /// ProductName
        /// </summary>
        string ProductName { get; set; }

        /// <summary>
        /// Custom string
        /// </summary>
        string CustomString { get; set; }

        /// <summary>
        /// URL Encoded CustomString
        /// </summary>
        string EncodedCustomString { get; }

        /// <summary>
        /// Return request information as a URL - used on HTTP methods
        /// </summary>
        /// <returns></returns>
        string ToUrl();
    }
}
