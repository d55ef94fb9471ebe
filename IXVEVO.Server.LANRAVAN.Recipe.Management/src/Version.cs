/*
 * A plain data class holding two settable string properties, id and latest, with no behaviour.
 */
using System;

namespace IXVEVO.Server.LANRAVAN.Recipe.Management
{
    public class Version
    {
        public string id { get; set; }
        public string latest { get; set; }
    }
}
