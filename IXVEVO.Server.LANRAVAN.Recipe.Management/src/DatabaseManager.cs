/*
 * Stores recipes, task sequence package links, an installation identifier and a saved SMS
 * directory path in one password-protected LiteDB file under the machine-wide application data
 * folder. The constructor opens that file, then fills the static UUID and prunes package links
 * whose package no longer exists in ConfigMgr, so both are done once a new instance exists. Every
 * later method works on the same database handle. Recipe methods use the collection named at
 * construction, while package, UUID and SMS directory data live in fixed collections. Most methods
 * log failures and return false or null instead of throwing, and some also show a message box.
 */
using System;
using System.Collections.Generic;
using LiteDB;
using System.Linq;
using System.Text;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Windows;
using System.IO;
using IXVEVO.Server.LANRAVAN.Logger;
using System.Runtime.InteropServices;

namespace IXVEVO.Server.LANRAVAN.Recipe.Management
{
    public class DatabaseManager
    {
        /// <summary>
        /// Static and public, so the identifier is shared by all instances; each constructor run
        /// reloads it from the database.
        /// </summary>
        public static string UUID;
        private LiteDatabase database;
        private string collection;
        private static ILogger log;
        /// <summary>
        /// Both defaults can be overridden, so one class can serve another file or recipe
        /// collection.
        /// </summary>
        public DatabaseManager(string db = "recipe.db", string collection = "recipes")
        {
            try
            {
                log = LogService.GetInstance();

                string password = "SECRET";



                var programData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                // CreateDirectory has no effect when the folder already exists, so this runs on
                // every start.
                Directory.CreateDirectory(Path.Combine(programData, "IXVEVO", "Recipe", "LiteDb"));

                // Shared connection mode lets more than one process or instance use the same
                // database file.
                var connectionString = new ConnectionString(Path.Combine(programData, "IXVEVO", "Recipe", "LiteDb", db)) { Password = password, Connection = ConnectionType.Shared };
                database = new LiteDatabase(connectionString);
                this.collection = collection;
                // UUID first, then package pruning; both catch their own errors, so a failure in
                // either does not stop construction.
                CreateUUID();
                ValidateTS();

            }
            catch (UnauthorizedAccessException e1)
            {
                log.Error(e1.ToString());
                // The original exception is logged and then replaced by one carrying only a short
                // message.
                throw new UnauthorizedAccessException("Permission Denied.");
            }
            catch (Exception e)
            {
                log.Error("Local DB:" + e.ToString());
                // Rethrown only when the database itself failed to open; otherwise the instance is
                // kept and used.
                if (database == null)
                {
                    throw;
                }
            }


        }

        public void ValidateTS()
        {
            try
            {
                var LANRAVANTs = new LANRAVANTs();
                var pkgCollection = database.GetCollection<Package>("TSPackage");
                // Example: stored pkgIds {A, B, B} and site IDs {B, C} give diff {A}, so only A's
                // records are removed; Except also drops duplicates.
                var pkgListDB = GetTSPID();
                // Needs a live ConfigMgr connection through LANRAVANTs; if the query fails, the
                // catch runs and nothing is deleted.
                var pkgpidSCCM = LANRAVANTs.GetTSList();

                string[] diff = pkgListDB.Except(pkgpidSCCM).ToArray();

                foreach (String s in diff)
                {
                    pkgCollection.DeleteMany(Query.EQ("pkgId", s));
                }
            }

            catch (UnauthorizedAccessException e)
            {
                log.Error(e.ToString());
                // Unlike the general catch, a permission error is also shown to the user in a
                // dialog.
                MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
            }
            catch (Exception e)
            {
                log.Error(e.ToString());

            }
        }

        /// <summary>
        /// The finalizer releases the database handle if one was opened.
        /// </summary>
        ~DatabaseManager()
        {
            if (database != null)
                database.Dispose();
        }

        public void SetSMSDir(String path)
        {
            try
            {
                var collection = database.GetCollection<SMSDIR>("SMSDIR");
                var smsdir = new SMSDIR();
                smsdir.value = path;
                // The fixed id makes Upsert replace the single stored path instead of adding
                // another; errors are ignored, so the caller gets no signal.
                collection.Upsert(smsdir);

            }
            catch (Exception e)
            {

            }

        }

        public String GetSMSDir()
        {
            String directory = null;
            try
            {
                // Returns null both when no path has been saved and when the read fails.
                var smsDir = database.GetCollection<SMSDIR>("SMSDIR").FindById("SMSDIR");
                if (smsDir != null)
                {
                    directory = smsDir.value;
                }
            }
            catch (UnauthorizedAccessException e1)
            {
                log.Error(e1.ToString());
                MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
            }
            catch (Exception e)
            {

            }

            return directory;
        }
        private void CreateUUID()
        {
            try
            {
                var uuid = database.GetCollection<InstallationID>("UUID");
                var uuidres = uuid.FindById("UUID");
                // A stored value wins, so the identifier stays the same across restarts even if
                // the network adapters change.
                if (uuidres != null)
                {
                    UUID = uuidres.value;
                }
                else
                {

                    String ether = null;                 
                   // Looks for the first Ethernet adapter that is up and takes its hardware
                   // address as hex text. Each adapter checked before a match sets ether to the
                   // text of a default Guid, and that text remains if none matches.
                   foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        if (nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet && nic.OperationalStatus == OperationalStatus.Up)
                            {
                                ether = nic.GetPhysicalAddress().ToString();
                                break;
                            }
                        else
                            {
                                Guid zeros = new Guid();
                                ether = zeros.ToString();
                            }
                        }
                                          
                    // Hashing turns the address text into a 64-character value before it is
                    // stored.
                    ether = GetSha256FromString(ether);


                    var id = new InstallationID();
                    id.value = ether;

                    uuid.Upsert(id);
                    UUID = ether;

                }

            }
            catch (UnauthorizedAccessException e1)
            {
                log.Error(e1.ToString());
                MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
            }

        }
        /// <summary>
        /// Hashes the ASCII bytes of the text with SHA-256 and writes each of the 32 bytes as two
        /// lowercase hex digits, e.g. 0x0A as "0a", giving 64 characters. Non-ASCII characters
        /// become '?' before hashing, and a null input throws from GetBytes.
        /// </summary>
        private string GetSha256FromString(String strData)
        {
            var message = Encoding.ASCII.GetBytes(strData);
            var sha256 = new SHA256Managed();
            string hex = "";

            var hashValue = sha256.ComputeHash(message);
            foreach (byte x in hashValue)
            {
                hex += String.Format("{0:x2}", x);
            }

            return hex;


        }
        public bool CreateDocument(Recipe recipe)
        {
            bool status = false;
            try
            {
                var col = database.GetCollection<Recipe>(collection);
                // Upsert inserts a new recipe or replaces one with the same key, so saving twice
                // does not duplicate it; EnsureIndex does nothing once the index exists.
                col.Upsert(recipe);
                col.EnsureIndex(x => x.id);

                status = true;


            }

            catch (UnauthorizedAccessException e1)
            {
                log.Error(e1.ToString());
                MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
            }
            catch (Exception e)
            {
                log.Error("Could not create document : " + e.ToString());

            }
            return status;
        }

        public bool UpdateDocument(Recipe recipe)
        {
            bool status = false;
            try
            {
                var col = database.GetCollection<Recipe>(collection);
                var document = col.FindById(recipe.id);
                document = recipe;
                // Update matches the stored record by the recipe's key; its result is not checked,
                // so true means only that no exception occurred.
                col.Update(document);
                status = true;

            }
            catch (Exception e)
            {
                log.Error("Could Not Update Document: " + e.ToString());
            }

            return status;
        }

        public Recipe GetDocument(string id)
        {
            Recipe result = null;
            try
            {
                // Queries the id field; null when nothing matches or the lookup fails.
                result = database.GetCollection<Recipe>(collection).FindOne(Query.EQ("id", id));
            }
            catch (UnauthorizedAccessException e1)
            {
                log.Error(e1.ToString());
                MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
            }
            catch (Exception)
            {
                log.Error("Could not find document with id :" + id);
            }
            return result;
        }

        public IEnumerable<Recipe> GetAllDocumnets()
        {
            IEnumerable<Recipe> result = null;
            try
            {
                // OrderByDescending puts the newest timeStamp first but runs lazily. Sorting and
                // reading therefore happen when the caller enumerates, outside this try block;
                // null means the query could not be started.
                result = database.GetCollection<Recipe>(collection).FindAll().OrderByDescending(x => x.timeStamp);
            }
            catch (UnauthorizedAccessException e1)
            {
                log.Error(e1.ToString());
                MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
            }
            catch (Exception e)
            {
                log.Error("All Document query Error: " + e.ToString());
            }
            return result;
        }

        public bool DeleteDocument(String id)
        {
            bool status = false;
            try
            {
                // True means Delete ran without an exception, whether or not a record with that id
                // existed.
                var col = database.GetCollection<Recipe>(collection).Delete(id);
                status = true;
            }
            catch (UnauthorizedAccessException e1)
            {
                log.Error(e1.ToString());
                MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
            }
            catch (Exception e)
            {
                log.Error("Could not delete document with id=" + id + " : " + e.ToString());
            }

            return status;


        }

        public bool SaveTSPackage(string id, string name, string pkgId)
        {
            bool status = false;
            try
            {
                Dictionary<string, string> pkgList = new Dictionary<string, string>
                {
                    { "id",id},
                    { "name",name},
                    { "pkgId",pkgId}


                };
                // Untyped access to the same TSPackage collection that the Package-typed methods
                // read.
                var pkgCollection = database.GetCollection("TSPackage");

                var key = Guid.NewGuid().ToString();
                // Each call inserts under a new Guid key, so saving the same id and pkgId twice
                // stores two records.
                pkgCollection.Insert(key, LiteDB.BsonMapper.Global.ToDocument(pkgList));
                status = true;

            }

            catch (UnauthorizedAccessException e1)
            {
                log.Error(e1.ToString());
                MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
            }
            catch (Exception e)
            {
                log.Error("Could Not save TS Package :" + e.ToString());
            }

            return status;

        }

        public IEnumerable<Package> GetTSPackage(string id)
        {
            IEnumerable<Package> result = null;
            try
            {
   
                var col = database.GetCollection<Package>("TSPackage");
                // One recipe id can match several package records; null on failure.
                result = col.Find(Query.EQ("id", id));

            }
            catch (Exception e)
            {
                log.Error("Could not find TS Package with id=" + id + " : " + e.ToString());
            }

            return result;
        }

        /// <summary>
        /// No try block here, so errors reach the caller; for ValidateTS, that caller's general
        /// catch handles them.
        /// </summary>
        public List<string> GetTSPID()
        {
            List<string> result = new List<string>();
            var col = database.GetCollection<Package>("TSPackage");
            foreach (var package in col.FindAll())
            {
                result.Add(package.pkgId);
            }

            return result;
        }

        //Update document updated flag
        public bool UpdateVersion(string id)
        {
            bool status = false;
            try
            {
                var col = database.GetCollection<Recipe>(collection);
                var document = col.FindById(id);
                // A missing id leaves document null, so setting the flag throws and the method
                // returns false.
                document.update = true;
                col.Update(document);
                status = true;

            }
            catch (Exception e)
            {
                log.Error("Could Not Update Document: " + e.ToString());
            }

            return status;
        }


    }
}
