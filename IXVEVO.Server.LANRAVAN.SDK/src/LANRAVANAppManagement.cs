using System;
using System.Collections.Generic;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using IXVEVO.Server.LANRAVAN.Common;
using IXVEVO.Server.LANRAVAN.Logger;

namespace IXVEVO.Server.LANRAVAN.SDK


{
    /// <summary>
    /// LANRAVAN AppManagement Class contains methods to Create Packages,Programs, Distribute Packages to the selected
    /// Distribution point/ All Distribution Points. It also contains methods to check if package to be uploaded already
    /// exists.
    /// Create/Manage IXVEVO Bios Management Packages 
    /// </summary>
    /// <remarks>This packages is used to create application packages that can be 
    /// applied using collections</remarks>

    public class LANRAVANAppManagement
    {
        private static ILogger log;
        /// <summary>
        /// Connection Object
        /// </summary>
        private ConnectionManagerBase connection;

        private string existingPackageID;

        /// <summary>
        /// Package ID associated with the package name that we want to upload. 
        /// </summary>
        public string PackageID { get; set; }

        /// <summary>
        /// Package Name that we want to create
        /// </summary>
        public string PackageName { get; set; }

        /// <summary>
        /// Package Description
        /// </summary>
        public string PackageDescription { get; set; }

        /// <summary>
        /// Program ID associated with the program name in the package
        /// </summary>
        public string ProgramID { get; set; }

        /// <summary>
        /// Program name to which advertisement is to be created.
        /// </summary>
        public string ProgramName { get; set; }
       
        /// <summary>
        /// Constructor to create an instance of LANRAVANAppManagement class.
        /// </summary>
        /// <param name="connection">ConnectionManager object</param>
        public LANRAVANAppManagement(ConnectionManagerBase connection)
        {
            log = LogService.GetInstance();
            if (connection != null)
            {
                this.connection = connection;
            }
            else
            {
                log.Error("Connection refrence is null in<AddPath>");
            }
        }

        /// <summary>
        /// Escapes a value so that it can be placed inside a quoted WQL string literal.
        /// </summary>
        /// <param name="value">Value to escape</param>
        /// <returns>Escaped value</returns>
        private static string EscapeWql(string value)
        {
            if (value == null)
            {
                return value;
            }

            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// This method Gets the Assigned Schedule
        /// </summary>
        /// <param name="connection">ConnectionManager Object</param>
        /// <param name="now">Date and Time</param>
        /// <returns>IResultObject</returns>
        [Obsolete("GetAssignedSchedule is depricated.")]
        private IResultObject GetAssignedSchedule(ConnectionManagerBase connection, DateTime now)
        {
            IResultObject Schedule = connection.CreateEmbeddedObjectInstance("SMS_ScheduleToken");

            Schedule["StartTime"].DateTimeValue = now;

            return Schedule;

         }

        /// <summary>
        /// CreatePackageInternalCall - This method uses connectionManager.CreateInstance to create store package in to SCCM
        /// using SMS_Package system management object. The Methods takes packaeg source, name and description as arguments and 
        /// returns IResultObject of created package to caller
        /// </summary>
        /// <param name="connection">ConnectionManager Object</param>
        /// <param name="packageName">Package Name to be stored in SCCM</param>
        /// <param name="packageDescription">Description about the package.</param>
        /// <param name="packageSourcePath">Source location for the package binaries</param>
        /// <returns>IResultObject of created object</returns>
        /// 

        [Obsolete("CreatePackageInternalCall is depricated.")]
        public IResultObject CreatePackageInternalCall(ConnectionManagerBase connection, String packageName, String packageDescription, String packageSourcePath)
        {
            try
            {
                IResultObject newPackage = connection.CreateInstance("SMS_Package");
                newPackage["Name"].StringValue = packageName;
                newPackage["Description"].StringValue = packageDescription;
                newPackage["PkgSourceFlag"].IntegerValue = 2;
                newPackage["PkgFlags"].IntegerValue = 16777216;  // 16777216 - disables 64 character limit and allows _ in path
                newPackage["PkgSourcePath"].StringValue = packageSourcePath;
                newPackage.Put();
                newPackage.Get();

                return newPackage;
            }
            catch (SmsException se)
            {
                log.Error(se.Message);
                return null;
            }
        }




        /// <summary>
        /// DistributePackage - This method uses connectionManager.CreateInstance to create config mgr object for assigning the
        /// package to all the distribution points
        /// </summary>
        /// <returns>Int</returns>
        public int DistributePackage(string siteCode, string existingPackageID)
        {
            try
            {
                //NOTE: Whilr creating package to single distribution point, additional resources are required to save the package in to its NALPath

                IResultObject packageAssign = connection.CreateInstance("SMS_DistributionPoint");
                packageAssign["PackageID"].StringValue = existingPackageID;

                // get the list of all distribution points and iterate through it to 
                // get the Server Name, NAL Path and Sitecode and then distribute the package to DP

                var allDistributionPoints = LANRAVANCore.GetInstance().GetAllDistributionPoints();
                foreach (IResultObject resObj in allDistributionPoints)
                {
                    string connName = resObj["Name"].StringValue;

                    string resourceQuery = "SELECT * FROM SMS_SystemResourceList WHERE RoleName='SMS Distribution Point' AND ServerName='" + EscapeWql(connName) + "'";
                    IResultObject resources = connection.QueryProcessor.ExecuteQuery(resourceQuery);

                    foreach (IResultObject res in resources)
                    {
                        IResultObject pointAssign = connection.CreateInstance("SMS_DistributionPoint");
                        pointAssign["PackageID"].StringValue = existingPackageID;
                        pointAssign["ServerNALPath"].StringValue = res["NALPath"].StringValue;
                        pointAssign["SiteCode"].StringValue = res["SiteCode"].StringValue;
                        pointAssign.Put();
                        


                    }

                    // each resource row of this point is saved in the loop above

                }



                log.Info("Assigned package: " + packageAssign["PackageID"].StringValue);
                return 0;
            }


            catch (SmsException se)
            {
                log.Error("Failed to create package. Error: " + se.Message);
                return 1;
            }
        }

        /// <summary>
        /// AssignAvertisement - This method uses connectionManager.CreateInstance to create config mgr object for associating the advertisement with the package. It uses method to create schedule
        /// </summary>
        /// <returns>0 on success, 1 on failure</returns>
        [Obsolete("DeployPackage() is deprocated.")]
        public int DeployPackage(string collection, String existingProgramName, string distributionPointName)
        {
            try
            {
                IResultObject packageDeploy = connection.CreateInstance("SMS_Advertisement");

                // look up the package which holds the program
                IResultObject querryPackageID = connection.CreateInstance("SMS_Query");
                querryPackageID["Expression"].StringValue = String.Format("SELECT SMS_Program.PackageID FROM SMS_Program WHERE ProgramName= '{0}'", EscapeWql(existingProgramName));
                querryPackageID.Put();
                querryPackageID.Get();

                IResultObject querryProcess = connection.QueryProcessor.ExecuteQuery(querryPackageID["Expression"].StringValue);

                string existingPackageID = null;
                foreach (IResultObject program in querryProcess)
                {
                    existingPackageID = program["PackageID"].StringValue;
                }

                // look up the target collection
                IResultObject querryCollectionID = connection.CreateInstance("SMS_Query");
                querryCollectionID["Expression"].StringValue = String.Format("SELECT SMS_Collection.CollectionID FROM SMS_Collection WHERE Name= '{0}'", EscapeWql(collection));
                querryCollectionID.Put();
                querryCollectionID.Get();

                IResultObject querryCProccess = connection.QueryProcessor.ExecuteQuery(querryCollectionID["Expression"].StringValue);

                string collectionID = null;
                foreach (IResultObject coll in querryCProccess)
                {
                    collectionID = coll["CollectionID"].StringValue;
                }

                string advertisementName = existingProgramName + "_" + existingPackageID + "_" + collection;

                packageDeploy["CollectionID"].StringValue = collectionID;
                packageDeploy["PackageID"].StringValue = existingPackageID;
                packageDeploy["ProgramName"].StringValue = existingProgramName;
                packageDeploy["AdvertisementName"].StringValue = advertisementName;
                packageDeploy["Comment"].StringValue = null;

                packageDeploy["AdvertFlags"].IntegerValue = 67108896;

                packageDeploy["PresentTime"].DateTimeValue = DateTime.Now;
                packageDeploy["PresentTimeEnabled"].BooleanValue = true;

                // schedule the advertisement
                IResultObject schedule = GetAssignedSchedule(connection, DateTime.Now);
                List<IResultObject> assignedSchedules = new List<IResultObject>();
                assignedSchedules.Add(schedule);

                packageDeploy["AssignedScheduleEnabled"].BooleanValue = true;
                packageDeploy.SetArrayItems("AssignedSchedule", assignedSchedules);

                packageDeploy.Put();

                connection.CreateInstance("SMS_Query");
                querryPackageID["Expression"].StringValue = String.Format("SELECT SMS_DeploymentInfo.DeploymentID FROM SMS_DeploymentInfo WHERE DeploymentName= '{0}'", EscapeWql(advertisementName));
                querryPackageID.Put();
                querryPackageID.Get();

                IResultObject deploymentQPID = connection.QueryProcessor.ExecuteQuery(querryPackageID["Expression"].StringValue);
                foreach (IResultObject dep in deploymentQPID)
                {
                    string deploymentID = dep["DeploymentID"].StringValue;
                }

                return 0;

            }

            catch (SmsException se)
            {
                Console.WriteLine("Failed to assign advertisement. Error: " + se.Message);

                return 1;
            }
        }



        /// <summary>
        /// GetAllPackages - This method fetches all the packages not made by Microsoft
        /// </summary>
        /// <returns></returns>

        public IResultObject GetAllPackages()
        {
            LANRAVANCore lanravanCore = LANRAVANCore.GetInstance();
            IResultObject allPackages = null;

            try
            {
                string qry = "SELECT * FROM SMS_Package WHERE Manufacturer != 'Microsoft Corporation'";
                allPackages = lanravanCore.lanravanSCCM.RunQuery(qry);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return allPackages;
        }

        /// <summary>
        /// Creates Full content Package on SCCM.
        /// </summary>
        /// <param name="packageName"> </param>
        /// <param name="packageDescription"></param>
        /// <param name="packageSourcePath"></param>
        /// <returns></returns>
        public IResultObject CreatePackage(String packageName, String packageDescription, String packageSourcePath)
        {
            IResultObject newPackage = null;

            try
            {
                string packageHash = Utils.GetMD5Hash(packageSourcePath);

                newPackage = CheckPackageExists(packageName, packageHash);

                if (newPackage == null)
                {
                    newPackage = connection.CreateInstance("SMS_Package");
                    newPackage["Name"].StringValue = packageName;
                    newPackage["Description"].StringValue = packageDescription;
                    newPackage["PkgSourceFlag"].IntegerValue = 3;
                    newPackage["PkgSourcePath"].StringValue = packageSourcePath;
                    newPackage["ISVString"].StringValue = packageHash;
                    newPackage.Put();
                    newPackage.Get();
                }              

                return newPackage;
            }
            catch (Exception e)
            {
                log.Error(e.Message);

                log.Error(e.InnerException);

                return null;
            }

        }


        /// <summary>
        /// Creates the program.
        /// </summary>
        /// <param name="packageID"> </param>
        /// <param name="programName"></param>
        /// <param name="comment"></param>
        /// <param name="commandLine"></param>
        /// <returns></returns>
        public IResultObject CreateProgram(string packageID, string programName, string comment, string commandLine)
        {
            try
            {
                IResultObject newProgram = connection.CreateInstance("SMS_Program");
                newProgram["PackageID"].StringValue = packageID;
                newProgram["ProgramName"].StringValue = programName;
                newProgram["Comment"].StringValue = comment;
                newProgram["CommandLine"].StringValue = commandLine;
                newProgram["Duration"].IntegerValue = 120;
                newProgram["ProgramFlags"].IntegerValue = 134217728 + 1048576 + 32768 + 8192;
                newProgram.Put();
                newProgram.Get();

                return newProgram;
            }
            catch (Exception e)
            {
                log.Error(string.Format("{0} Could Not Create Program {1}", e.Message, programName));
                return null;
            }
        }

        /// <summary>
        /// Assigns the package to selected distribution point.
        /// </summary>
        /// <param name="dpName"></param>
        /// <param name="existingPackageID"> </param>
        /// <returns></returns>
        public bool DistributePackageToSelectedPoint(string dpName, string existingPackageID)
        {
            try
            {
                IResultObject packageAssign = connection.CreateInstance("SMS_DistributionPoint");
                packageAssign["PackageID"].StringValue = existingPackageID;
                LANRAVANCore lanravanCore = LANRAVANCore.GetInstance();
                var resourceQuery = "SELECT * FROM SMS_SystemResourceList WHERE RoleName='SMS Distribution Point' AND ServerName='" + EscapeWql(dpName) + "'";

                IResultObject resources = connection.QueryProcessor.ExecuteQuery(resourceQuery);

                foreach (IResultObject res in resources)
                {
                    packageAssign["ServerNALPath"].StringValue = res["NALPath"].StringValue;
                    packageAssign["SiteCode"].StringValue = res["SiteCode"].StringValue;
                }

                packageAssign.Put();

                log.Info("Assigned package: " + packageAssign["PackageID"].StringValue);

                return true;
            }
            catch (SmsException se)
            {
                log.Error("Failed to create package. Error: " + se.Message);

                return false;
            }

        }

        public string GetPackageHash(IResultObject packageObject)
        {
            if (packageObject != null)
            {
                packageObject.Get();

                return Utils.GetMD5Hash(packageObject["PkgSourcePath"].StringValue);
            }

            return null;
        }


        /// <summary>
        /// Checks if the package to be uploaded already exists
        /// </summary>
        /// <param name="packageName"></param>
        /// <param name="packageHash"></param>
        /// <returns></returns>
        public IResultObject CheckPackageExists(String packageName, string packageHash)
        {
            LANRAVANCore lanravanCore = LANRAVANCore.GetInstance();


            try
            {

                string qry = "SELECT * FROM SMS_Package WHERE ISVString='" + EscapeWql(packageHash) + "'";
                foreach (IResultObject r in lanravanCore.lanravanSCCM.RunQuery(qry))
                {
                    if (r != null)
                    {
                        log.Info(string.Format("Package: {0} fetched Successfully", r["PackageID"].StringValue));
                        return r;
                    }
                    else
                    {
                        log.Error("Failed to Fetch Package.");
                    }
                }
            }
            catch (Exception e)
            {
                log.Error(e.Message);
            }

            return null;

        }
    }
}
