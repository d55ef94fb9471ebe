using System.DirectoryServices.AccountManagement;

namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// Active directory group offered for selection.
    /// </summary>
    public class ActiveDirectoryGroup
    {
        /// <summary>
        /// Store the SID of the group
        /// </summary>
        public string SIDName { get; set; }

        /// <summary>
        /// Store selection status
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Store group name
        /// </summary>
        public string GroupName { get; set; }
    }
}
