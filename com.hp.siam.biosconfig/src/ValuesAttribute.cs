/*
 * Declares an empty marker attribute allowed once on fields, methods or properties.
 */
using System;

namespace com.hp.siam.biosconfig
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
    class ValuesAttribute: Attribute
    {
    }
}
