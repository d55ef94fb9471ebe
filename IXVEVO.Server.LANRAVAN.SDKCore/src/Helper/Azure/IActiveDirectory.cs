using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.Server.LANRAVAN.SDKCore.Helper.Azure
{
    /// <summary>
    /// Exports functions for Manageability Integration Kit (LANRAVAN).
    /// </summary>
    internal interface IActiveDirectory
    {
        /// <summary>
        /// Init the token operation.
        /// </summary>
        Task InitTokens();

        #region User
        /// <summary>
        /// Signs out asynchronously.
        /// </summary>
        Task<bool> SignOutAsync();

        /// <summary>
        /// Gets the user profile asynchronously.
        /// </summary>
        Task<Dictionary<string, object>> GetProfileAsync();
        #endregion User

        #region Groups
        /// <summary>
        /// Gets the Organization tenant AD groups asynchronously.
        /// </summary>
        /// <returns>AD groups of AD org asynchronously.</returns>
        Task<List<Dictionary<string, string>>> GetOrgADGroupsAsync();

        /// <summary>
        /// Gets the AD groups of the member with sign-in account belongs asynchronously.
        /// </summary>
        Task<List<Dictionary<string, string>>> GetADGroupsMemberOfAsync();
        #endregion Groups

        #region OneDrive
        /// <summary>
        /// Uploads File to OneDrive asynchronously.
        /// </summary>
        /// <param name="fileName">Full path of file.</param>
        /// <param name="fileStream">FileStream instance.</param>
        /// <param name="groupId">AD group id.</param>
        Task<bool> UploadFileAsync(string fileName, System.IO.FileStream fileStream, string groupId);

        /// <summary>
        /// Lists all files asynchronously.
        /// </summary>
        Task<List<Dictionary<string, string>>> ListFilesAsync(string groupId);
        #endregion OneDrive
    }
}
