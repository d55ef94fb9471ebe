namespace IXVEVO.Server.LANRAVAN.Common
{
    /// <summary>
    /// Result of an internal SDK step. The versions of the code spell the general failure in
    /// several ways; those spellings share one value, so a check against any of them holds.
    /// </summary>
    public enum ReturnType
    {
        SUCCESS = 0,
        FAILURE = 1,
        FAILED = FAILURE,
        FAIL = FAILURE,
        ERROR = FAILURE,
        GENERALERROR = FAILURE,
        ERROR_OCCURED = FAILURE,
        UNEXPECTED_VALUE = FAILURE,
        FAILURE_DEFAULT = FAILURE,
        UNEXPECTED_ERROR = FAILURE,
        CONNECTION_FAILURE = 2
    }
}
