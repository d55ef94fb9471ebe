/*
 * Plain data holders with public get/set properties and no logic. AutomatedDriverManagementSetting
 * groups the Categories, SoftpaqType, Actions and Compliance settings, and each of those keeps its
 * values as strings. authStringProperties pairs a BIOS setting name and value with an auth string.
 */
using Newtonsoft.Json.Linq;
using System;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    public class AutomatedDriverManagementSetting
    {
        public Categories Categories { get; set; }

        public SoftpaqType SoftpaqType { get; set; }

        public Actions Action { get; set; }

        public Compliance Compliance { get; set; }
    }    
   
    public class Categories
    {
        public string BIOS { get; set; }

        public string Driver { get; set; }

        public string Firmware { get; set; }

        public string Software { get; set; }
    }

    public class SoftpaqType
    {
        public string Routine { get; set; }

        public string Recommend { get; set; }

        public string Critical { get; set; }
    }

    public class Actions
    {
        public string UpdatesOnlyInstalled { get; set; }

        public string UpdateExistingMachine { get; set; }

    }

    public class Compliance
    {
        public string Measure { get; set; }
    }

	public class authStringProperties
	{
		/// <summary>
		/// Empty constructor, so all three properties start null until they are assigned.
		/// </summary>
		public authStringProperties() { }
		public string actualBIOSName { get; set; }
		public string actualBIOSValue { get; set; }
		public string authString { get; set; }
	}
}
