using System;

namespace IXVEVO.Server.LANRAVAN.Common
{
    public class MsgEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The account may not change the site setting that the operation needs.
    /// </summary>
    public class LANRAVANInSufficientPrivilegesException : Exception
    {
    }

    /// <summary>
    /// A certificate could not be fetched from the site.
    /// </summary>
    public class LANRAVANCertificateFetchException : Exception
    {
    }
}
