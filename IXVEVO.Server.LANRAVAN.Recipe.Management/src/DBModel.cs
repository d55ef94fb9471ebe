/*
 * Record shapes stored in LiteDB collections. InstallationID and SMSDIR default their id to a
 * fixed key, so each collection holds one record.
 */
using System.Windows;


namespace IXVEVO.Server.LANRAVAN.Recipe.Management
{
    public class Package
    {
        public string id { get; set; }
        public string name { get; set; }
        public string pkgId { get; set; }
    }
    public class InstallationID
    {
        public string id { get; set; } = "UUID";
        public string value { get; set; }
    }

    public class SMSDIR
    {
        public string id { get; set; } = "SMSDIR";
        public string value { get; set; }
    }
}
