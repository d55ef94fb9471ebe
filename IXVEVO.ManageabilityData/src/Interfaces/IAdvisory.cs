using System;

namespace IXVEVO.ManageabilityData.Interfaces
{
    /// <summary>
    /// IXVEVO Security and/or Support and/or Critical Advisory
    /// </summary>
    public interface IAdvisory
    {
        /// <summary>
        /// DocumentId
        /// </summary>
        string DocumentId { get; }
        /// <summary>
        /// DocType
        /// </summary>
        string DocType { get; }
        /// <summary>
        /// TypeDetails
        /// </summary>
        string[] TypeDetails { get; }
        /// <summary>
        /// FullTitle
        /// </summary>
        string FullTitle { get; }
        /// <summary>
        /// LanguageCode
        /// </summary>
        string LanguageCode { get; }
        /// <summary>
        /// UpdateDate
        /// </summary>
        DateTime UpdateDate { get; }
        /// <summary>
        /// Products
        /// </summary>
        string[] Products { get; }
        /// <summary>
        /// OSes
        /// </summary>
        string[] Oses { get; }

        /// <summary>
        /// SoftPaqs
        /// </summary>
        string[] Softpaqs { get; }

        /// <summary>
        /// Matched Products
        /// </summary>
        string[] MatchingProducts { get; }

        /// <summary>
        /// IXVEVO hosted weblink to the Advisory source
        /// </summary>
        /// <returns>Returns a string matching format to the doctype</returns>
        string WebLink();
    }
}
