// com.hp.dfm.bioswmi.Exceptions: what BiosConfiguration throws; a method error carries the BIOS method's Return code.
using System;
using com.hp.dfm.bioswmi.Models;

namespace com.hp.dfm.bioswmi.Exceptions
{
    public class BiosWmiException : Exception
    {
        public BiosWmiException(string message)
            : base(message)
        {
        }
    }

    public class BiosWmiSettingNotFound : BiosWmiException
    {
        public BiosWmiSettingNotFound(string message)
            : base(message)
        {
        }
    }

    public class BiosWmiMethodError : BiosWmiException
    {
        public BiosWmiMethodError(string message, BiosMethodReturnCodes? methodError)
            : base(message)
        {
            MethodError = methodError;
        }

        public BiosMethodReturnCodes? MethodError { get; }
    }

    public class BiosWmiNotSupported : BiosWmiMethodError
    {
        public BiosWmiNotSupported(string message)
            : base(message, BiosMethodReturnCodes.NotSupported)
        {
        }
    }

    public class BiosWmiUnspecifiedError : BiosWmiMethodError
    {
        public BiosWmiUnspecifiedError(string message)
            : base(message, BiosMethodReturnCodes.UnspecifiedError)
        {
        }
    }

    public class BiosWmiTimeoutError : BiosWmiMethodError
    {
        public BiosWmiTimeoutError(string message)
            : base(message, BiosMethodReturnCodes.TimeoutError)
        {
        }
    }

    public class BiosWmiFailedError : BiosWmiMethodError
    {
        public BiosWmiFailedError(string message)
            : base(message, BiosMethodReturnCodes.FailedError)
        {
        }
    }

    public class BiosWmiInvalidParameterError : BiosWmiMethodError
    {
        public BiosWmiInvalidParameterError(string message)
            : base(message, BiosMethodReturnCodes.InvalidParameterError)
        {
        }
    }

    public class BiosWmiAccessDeniedError : BiosWmiMethodError
    {
        public BiosWmiAccessDeniedError(string message)
            : base(message, BiosMethodReturnCodes.AccessDeniedError)
        {
        }
    }
}
