using System.Linq;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    /// <summary>
    /// Result after each operation performed.
    /// </summary>
    public enum LANRAVANResult
    {
        /// <summary>
        /// Represents Success
        /// </summary>
        SUCCESS = 0,
        /// <summary>
        /// Represents Failure
        /// </summary>
        FAILED,
        /// <summary>
        /// Represents Invalid Feature type
        /// </summary> 
        INVALID_FEATURE_TYPE,
        /// <summary>
        ///  Represents Invalid Baseline name
        /// </summary>  
        INVALID_BASELINE_NAME,
        /// <summary>
        ///  Represents Invalid Policy name
        /// </summary>
        INVALID_POLICY_NAME,
        /// <summary>
        ///  Represents Failed to retrieve paths from registry
        /// </summary>
        FAILED_TO_RETRIEVE_PATHS_FROM_REGISTRY,
        /// <summary>
        ///  Represents Failed to connect with sccm server
        /// </summary>
        FAILED_TO_CONNECT_WITH_SCCM_SERVER,
        /// <summary>
        ///  Represents Failed to create Baseline
        /// </summary>
        FAILED_TO_CREATE_BASELINE,
        /// <summary>
        ///  Represents Failed to create policy
        /// </summary>
        FAILED_TO_CREATE_POLICY,
        /// <summary>
        ///  Represents Failed to modify policy
        /// </summary>
        FAILED_TO_MODIFY_POLICY,
        /// <summary>
        ///  Represents Failed to modify policy as no policy exists
        /// </summary>
        FAILED_TO_MODIFY_POLICY_AS_NO_POLICY_EXISTS,
        /// <summary>
        ///  Represents Failed to clone policy
        /// </summary>
        FAILED_TO_CLONE_POLICY,
        /// <summary>
        ///  Represents Failed to deploy policy
        /// </summary>
        FAILED_TO_DEPLOY_POLICY,
        /// <summary>
        ///  Represents Failed to retrieve policy
        /// </summary>
        FAILED_TO_RETRIEVE_POLICY,
        /// <summary>
        ///  Represents Failed to enable compliance client settings
        /// </summary>
        FAILED_TO_ENABLE_COMPLIANCE_CLIENT_SETTINGS,
        /// <summary>
        ///  Represents Failed to deploy compliance client settings
        /// </summary>
        FAILED_TO_DEPLOY_COMPLIANCE_CLIENT_SETTINGS,
        /// <summary>
        ///  Represents Invalid collection pool
        /// </summary>
        INVALID_COLLECTION_POOL,
        /// <summary>
        /// Represents same baseline already exists
        /// </summary>
        SAME_BASELINE_ALREADY_EXISTS,
        /// <summary>
        /// Represents same feature type policy already exists
        /// </summary>
        SAME_FEATURE_TYPE_POLICY_ALREADY_EXISTS,
        /// <summary>
        /// Represents invalid inventory feature type
        /// </summary>
        INVALID_INVENTORY_FEATURE_TYPE,
        /// <summary>
        /// Represents invalid site code
        /// </summary>
        INVALID_SITE_CODE,
        /// <summary>
        /// Represents failed to get mof file
        /// </summary>
        FAILED_TO_GET_MOF_FILE,
        /// <summary>
        /// Represents failed to add data class to mof file
        /// </summary>
        FAILED_TO_ADD_DATA_CLASS_MOF_FILE,
        /// <summary>
        /// Represents failed to import mof file
        /// </summary>
        FAILED_TO_IMPORT_MOF_FILE,
        /// <summary>
        ///  Represents Failed to create custom client settings
        /// </summary>
        FAILED_TO_CREATE_CUSTOM_CLIENT_SETTINGS,
        /// <summary>
        /// Represents Failed to deploy custom client settings
        /// </summary>
        FAILED_TO_DEPLOY_CUSTOM_CLIENT_SETTINGS,
        /// <summary>
        ///  Represents BIOS password not yet set
        /// </summary>
        BIOS_PASSWORD_NOT_YET_SET,
        /// <summary>
        ///  Represents BCU is not installed
        /// </summary>
        BCU_NOT_INSTALLED,
        /// <summary>
        /// Represents unable to retrieve password utility
        /// </summary>
        UNABLE_TO_RETRIEVE_PASSWORD_UTILITY,
        /// <summary>
        ///  Represents Unable to invoke password utility
        /// </summary>
        UNABLE_TO_INVOKE_PASSWORD_UTILITY,
        /// <summary>
        ///  Represents Timeout occurred while creating BIOS password
        /// </summary>
        TIMEOUT_OCCURRED_WHILE_CREATING_PASSWORD,
        /// <summary>
        /// Represents failed to create BIOS password
        /// </summary>
        FAILED_TO_CREATE_BIOS_PASSWORD,
        /// <summary>
        /// Represents failed to store BIOS Password
        /// </summary>
        FAILED_TO_STORE_BIOS_PASSWORD,
        /// <summary>
        /// Represents failed to retrieve BIOS Password
        /// </summary>
        FAILED_TO_RETRIEVE_BIOS_PASSWORD,
        /// <summary>
        /// Represents failed to store certificate
        /// </summary>
        FAILED_TO_STORE_CERTIFICATE,
        /// <summary>
        /// Represents failed to retrieve certificate
        /// </summary>
        FAILED_TO_RETRIEVE_CERTIFICATE,
        /// <summary>
        /// Represents failed to store key
        /// </summary>
        FAILED_TO_STORE_KEY,
        /// <summary>
        /// Represents invalid certificate
        /// </summary>
        INVALID_CERTIFICATE,
        /// <summary>
        ///  Represents failed to store property
        /// </summary>
        FAILED_TO_STORE_PROPERTY,
        /// <summary>
        ///  Represents failed to retrieve property
        /// </summary>
        FAILED_TO_RETRIEVE_PROPERTY
    }
}
