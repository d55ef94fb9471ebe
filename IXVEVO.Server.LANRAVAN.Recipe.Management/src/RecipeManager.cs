/*
 * Connects a browser-hosted recipe UI to a Configuration Manager site. Most public methods take
 * the name of a script function, run the work on a thread-pool task and return 1 at once; the JSON
 * result arrives later when that function is called through the WebBrowser's dispatcher. The
 * constructor finds the site install directory, caches it in the local recipe database and builds
 * RecipePath from it; each downloaded recipe lives there in a folder named by its id, and paths
 * built from ids and manifest values are checked by RecipeFolderPath. SaveNewTaskSequence turns a
 * recipe manifest into a task sequence by recursing through CreateStep, CreateStepAction and
 * CreateCondition. The static token source and logger tie DisposeAll's cancellation to the most
 * recently constructed instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using IXVEVO.Server.LANRAVAN.Logger;
using IXVEVO.Server.LANRAVAN.SDK;
using IXVEVO.Server.LANRAVAN.SDKCore;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IXVEVO.Server.LANRAVAN.Recipe.Management
{
    /// <summary>
    /// COM-visible, so COM clients can reach the public members; results go back only through
    /// webBrowser.InvokeScript, so callers must pass the name of a script function that exists on
    /// the page.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class RecipeManager
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this shared core instance is
        /// fetched outside the constructor's try; an exception here is not caught by it. The core
        /// supplies the connection and site code, and the listing methods use it for collections,
        /// distribution points and baselines.
        /// </summary>
        private readonly LANRAVANCore lanravanCore = LANRAVANCore.GetInstance(null);

        /// <summary>
        /// Replaces packageManager with a new instance bound to the current RecipePath and then
        /// asks it to cancel the download for id; later downloads, reads and deletes use this new
        /// instance.
        /// </summary>
        public void CancelDownload(string id, string cancel)
        {
            try
            {
                packageManager = new PackageManager(RecipePath);
                packageManager.CancelDownloadAsync(id, "true");
            }
            catch (UnauthorizedAccessException ex)
            {
                // Access errors raise a modal box as well as a log entry, while other errors are
                // only logged; in neither case does the script side get a reply. The same split
                // recurs through the class.
                log.Error(ex.ToString());
                MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
            }
            catch (Exception e2)
            {
                log.Error(e2.ToString());
            }
        }

        /// <summary>
        /// Browser control whose Dispatcher carries every result back to the UI thread. WPF
        /// controls may only be touched on their own thread, so background tasks always go through
        /// Dispatcher.BeginInvoke and never call InvokeScript directly.
        /// </summary>
        private readonly WebBrowser webBrowser;

        /// <summary>
        /// Recipe store opened on recipe.db and the recipes collection. It also caches the site
        /// install directory and the saved task-sequence packages; CheckUpdate opens its own
        /// instance instead of sharing this one.
        /// </summary>
        private DatabaseManager databaseManager;

        /// <summary>
        /// Handles the downloaded recipe files under RecipePath. The constructor creates it and
        /// CancelDownload recreates it.
        /// </summary>
        private PackageManager packageManager;

        /// <summary>
        /// Site connection taken from the core and shared by the task-sequence helper, the WQL
        /// query and every step and condition object built here.
        /// </summary>
        private readonly ConnectionManagerBase connection;

        private readonly LANRAVANTaskSequence lanravanTaskSequence;

        private readonly CertManager certManager;

        /// <summary>
        /// Static so that the static DisposeAll can log. Each constructor assigns it from
        /// LogService, so it stays null until the first RecipeManager has been built.
        /// </summary>
        private static ILogger log;

        private string RecipePath;

        /// <summary>
        /// Static and replaced by every constructor, so DisposeAll cancels only the source of the
        /// most recently built instance. Tasks that receive its token and have not yet started are
        /// cancelled; delegates that are already running never check the token and run to the end.
        /// </summary>
        private static CancellationTokenSource tokenSource;

        private CancellationToken token;

        /// <summary>
        /// Collects the tasks started with token. Several methods start tasks that are not added
        /// here.
        /// </summary>
        private ConcurrentBag<Task> tasks;

        /// <summary>
        /// Last non-null password passed to SaveNewTaskSequence; a later call with null reuses it.
        /// </summary>
        private string password = "";

        /// <summary>
        /// Per-thread password for the build in progress. SaveNewTaskSequence sets it on its pool
        /// thread and then builds the steps on that same thread, so the Run BCU case in
        /// CreateStepAction reads the value meant for that build even when several builds overlap.
        /// Threads that never set it see an empty string.
        /// </summary>
        private readonly ThreadLocal<string> stepPassword = new ThreadLocal<string>(() => "");

        /// <summary>
        /// The order of steps matters: the token source, logger and connection come first because
        /// later steps and CheckUpdate use them, and RecipePath must exist before PackageManager is
        /// built from it. Any failure is logged and swallowed, which leaves every field assigned
        /// after the failing step null; later calls that use those fields then fail inside their
        /// tasks.
        /// </summary>
        public RecipeManager(WebBrowser webBrowser)
        {
            try
            {
                tokenSource = new CancellationTokenSource();
                token = tokenSource.Token;
                tasks = new ConcurrentBag<Task>();
                log = LogService.GetInstance();
                // The task-sequence helper built here shares this connection for the lifetime of
                // the object.
                connection = lanravanCore.lanravanSCCM.GetConnectionObject();
                lanravanTaskSequence = new LANRAVANTaskSequence(connection);
                databaseManager = new DatabaseManager("recipe.db", "recipes");
                // The install directory is cached in the database. Only on a cache miss is the
                // site queried by its site code, and the answer is then stored with SetSMSDir.
                var sMSDir = databaseManager.GetSMSDir();
                if (sMSDir == null)
                {
                    lanravanCore.lanravanSCCM.GetSiteServerName();
                    var siteServerCode = lanravanCore.lanravanSCCM.GetSiteServerCode();
                    // When the query finds no row or access is denied, sMSDir stays null, and null
                    // is what gets cached.
                    sMSDir = GetSMSDirectory(siteServerCode);
                    databaseManager.SetSMSDir(sMSDir);
                }
                // Example: an install directory of D:\SMS gives D:\SMS\IXVEVO\Recipe\Downloads. A
                // null sMSDir concatenates as an empty string, which gives
                // \IXVEVO\Recipe\Downloads, a path rooted at the current drive.
                RecipePath = sMSDir + "\\IXVEVO\\Recipe\\Downloads";
                certManager = new CertManager();
                this.webBrowser = webBrowser;
                packageManager = new PackageManager(RecipePath);
                // Started last, so the background version check runs only after the fields it
                // touches are set.
                CheckUpdate();
            }
            catch (UnauthorizedAccessException ex)
            {
                log.Error(ex.ToString());
                MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
            }
            catch (Exception e2)
            {
                log.Error(e2.ToString());
            }
        }

        /// <summary>
        /// Runs a WQL query against SMS_Site for the row with this site code and returns its
        /// InstallDir. With several rows the last one wins; with none, or when access is denied,
        /// the result is null. Other errors are logged and rethrown, so the constructor's catch
        /// handles them.
        /// </summary>
        private string GetSMSDirectory(string siteCode)
        {
            string str = null;
            try
            {
                // The code is placed inside a single-quoted WQL string literal. Backslashes are
                // doubled first and quotes escaped second; the reverse order would double the
                // backslash just added before each quote. A null code becomes an empty literal.
                var escapedSiteCode = (siteCode ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
                string query = "SELECT InstallDir from SMS_Site WHERE SiteCode='" + escapedSiteCode + "'";
                IResultObject installDirResults = connection.QueryProcessor.ExecuteQuery(query);
                // The loop keeps overwriting str, so with more than one row the last InstallDir
                // read is the one returned.
                foreach (IResultObject item in installDirResults)
                {
                    str = item["InstallDir"].StringValue;
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                log.Error(ex.ToString());
                MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
            }
            catch (Exception e2)
            {
                log.Error(e2.ToString());
                throw;
            }
            return str;
        }

        /// <summary>
        /// Guards paths built from script or manifest values. Both sides are fully resolved, and
        /// the base gets exactly one trailing separator so a sibling folder such as Downloads2
        /// cannot match by prefix. Example: with RecipePath D:\SMS\IXVEVO\Recipe\Downloads, the
        /// path Downloads\7\..\..\x resolves to D:\SMS\IXVEVO\Recipe\x, fails the check and throws
        /// ArgumentException. The comparison ignores case, as Windows paths do. The caller's path
        /// is returned as given, not the resolved fullPath.
        /// </summary>
        private string RecipeFolderPath(string path)
        {
            var basePath = Path.GetFullPath(RecipePath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Path is outside the recipe folder: " + path);
            }
            return path;
        }

        /// <summary>
        /// Returns 1 at once; the static DatabaseManager.UUID reaches the callback later. The pool
        /// task is not tied to token and is not stored in tasks.
        /// </summary>
        public int GetUUID(string callback)
        {
            Task.Run(delegate
            {
                try
                {
                    // BeginInvoke only queues the call, so errors inside the script call are
                    // caught and logged here, on the UI thread, and not by the outer handlers.
                    webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        try
                        {
                            webBrowser.InvokeScript(callback, DatabaseManager.UUID);
                        }
                        catch (Exception ex3)
                        {
                            log.Error(ex3.ToString());
                        }
                    }));
                }
                catch (UnauthorizedAccessException ex)
                {
                    log.Error(ex.ToString());
                    MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
                }
                catch (Exception ex2)
                {
                    log.Error(ex2.ToString());
                }
            });
            return 1;
        }

        /// <summary>
        /// Background pass that asks the recipe service for the latest version of each stored
        /// recipe and marks outdated ones in the database. It does nothing when no network
        /// interface is up. A failed request is logged and the loop moves on to the next recipe, so
        /// one unreachable id does not stop the rest.
        /// </summary>
        private void CheckUpdate()
        {
            var task = Task.Run(delegate
            {
                try
                {
                    if (NetworkInterface.GetIsNetworkAvailable())
                    {
                        var eNVURL = GetEnvURI();
                        // Uses a separate DatabaseManager instance rather than the shared field,
                        // so this pass has its own database handle.
                        var recipeDatabase = new DatabaseManager("recipe.db", "recipes");
                        foreach (var recipe in recipeDatabase.GetAllDocumnets())
                        {
                            var id = recipe.id;
                            var version = recipe.latest;
                            // The request URL is the base from GetEnvURI followed by api/latest/
                            // and the recipe id, so the base must end with a slash; otherwise api
                            // is glued to its last path segment.
                            var wr = (HttpWebRequest)WebRequest.Create(eNVURL + "api/latest/" + id);
                            try
                            {
                                // The system default proxy is applied only when one is configured;
                                // otherwise the request keeps its own proxy setting.
                                var proxy = WebRequest.DefaultWebProxy;
                                log.Info("default proxy:" + proxy, "CheckUpdate",
                                    @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                                    186);

                                if (proxy != null)
                                {
                                    wr.Proxy = proxy;
                                }

                                // The using block disposes the response stream after the reply has
                                // been read in full as UTF-8 text.
                                using (var resp = wr.GetResponse().GetResponseStream())
                                {
                                    var reader = new StreamReader(resp, System.Text.Encoding.UTF8);
                                    // The reply is deserialized into Version and compared with the
                                    // stored latest. Example: stored 3 and a reply of 4 trigger
                                    // UpdateVersion for that id; equal values leave the record as
                                    // it is.
                                    var parsedVersion = JsonConvert.DeserializeObject<Version>(reader.ReadToEnd());
                                    if (parsedVersion.latest != version)
                                    {
                                        recipeDatabase.UpdateVersion(id);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                log.Error("Error sending web request for recipe version status" + ex.ToString(), "CheckUpdate",
                                    @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                                    204);
                            }
                        }
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    log.Error(ex.ToString());
                    // Access errors escape as a new exception, which faults the stored task rather
                    // than reaching any caller. Every other error, including offline failures, is
                    // logged at info level.
                    throw new UnauthorizedAccessException("Permission Denied.");
                }
                catch (Exception ex)
                {
                    log.Info("Error updating recipe version status (this may occur due to network unavailability) :" +
                             ex.ToString(), "CheckUpdate",
                        @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                        217);
                }
            }, token);
            tasks.Add(task);
        }

        /// <summary>
        /// Unlike most methods here, the checksum is computed synchronously on the caller's thread;
        /// only the callback is deferred to the dispatcher.
        /// </summary>
        public int GetChecksum(string callback)
        {
            try
            {
                var checksum = certManager.GetChecksum();
                webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        webBrowser.InvokeScript(callback, checksum);
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.ToString());
                    }
                }));
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            return 1;
        }

        /// <summary>
        /// Picks the service base address from the RECIPE_ENV environment variable. When it is
        /// unset the built-in default stays; 0, 1 and 2 select three fixed alternatives; any other
        /// value is used as given. Example: RECIPE_ENV set to 2 returns the third fixed address;
        /// set to a full address, that exact string is returned, so it needs the trailing slash
        /// that CheckUpdate relies on.
        /// </summary>
        public string GetEnvURI()
        {
            var default_url = "https://service.example/";
            try
            {
                var env_url = System.Environment.GetEnvironmentVariable("RECIPE_ENV");
                if (env_url != null)
                {
                    if (env_url == "0")
                    {
                        default_url = "https://dev.service.example/";
                    }
                    else if (env_url == "1")
                    {
                        default_url = "https://test.service.example/";
                    }
                    else if (env_url == "2")
                    {
                        default_url = "http://localhost:1337/";
                    }
                    else
                    {
                        default_url = env_url;
                    }
                }
            }
            catch (Exception e)
            {
                log.Error(e.ToString(), "GetEnvURI", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                    275);
            }
            return default_url;
        }

        /// <summary>
        /// Makes one request to URI, closes the response and reads the certificate the server
        /// presented. It returns true whenever all of that succeeds; request and certificate errors
        /// are not caught and reach the caller.
        /// </summary>
        private static bool ValidateURL(string URI)
        {
            var webrequest = (HttpWebRequest)WebRequest.Create(URI);
            ((HttpWebResponse)webrequest.GetResponse()).Close();
            var cert2 = new System.Security.Cryptography.X509Certificates.X509Certificate2(webrequest.ServicePoint.Certificate);

            var issuer = cert2.Issuer;
            var expiry = cert2.GetExpirationDateString();
            var publickey = cert2.GetPublicKeyString();
            return true;
        }

        /// <summary>
        /// Gives the callback the base address from GetEnvURI, so script code uses the same
        /// endpoint as CheckUpdate.
        /// </summary>
        public int GetURI(string callback)
        {
            var task = Task.Run(delegate
            {
                try
                {
                    var URI = GetEnvURI();
                    webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        try
                        {
                            webBrowser.InvokeScript(callback, URI);
                        }
                        catch (Exception ex)
                        {
                            log.Error(ex.ToString());
                        }
                    }));
                }
                catch (UnauthorizedAccessException ex)
                {
                    log.Error(ex.ToString());
                    MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
                }
                catch (Exception ex)
                {
                    log.Error("Error in providing base URL :" + ex.ToString());
                }
            }, token);
            tasks.Add(task);
            return 1;
        }

        /// <summary>
        /// Sends {id, name, data}, where data is the parsed deployment\deployment.manifest of that
        /// recipe. Which keys arrive depends on where the work stops: id and name are set before
        /// the read, so a missing file or a path outside the recipe folder leaves data out, while
        /// an access error sets data to an empty string.
        /// </summary>
        public int GetManifestAsync(string id, string name, string callback)
        {
            Task.Run(delegate
            {
                // Starts as an empty string so the access-denied branch has a value to send.
                dynamic parsedJson = "";
                var dict = new Dictionary<string, dynamic>();
                try
                {
                    dict["id"] = id;
                    dict["name"] = name;
                    // The id is joined with the manifest's relative path and checked by
                    // RecipeFolderPath before the read, so an id whose .. segments leave the
                    // folder throws first.
                    parsedJson = JsonConvert.DeserializeObject(File.ReadAllText(RecipeFolderPath(Path.Combine(RecipePath, id, @"deployment\deployment.manifest"))));
                    dict["data"] = parsedJson;
                }
                catch (UnauthorizedAccessException ex)
                {
                    dict["data"] = parsedJson;
                    log.Error(ex.ToString(), "GetManifestAsync", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                        353);
                    MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
                }
                catch (Exception ex)
                {
                    log.Error(ex.ToString(), "GetManifestAsync", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                        358);
                }

                webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        webBrowser.InvokeScript(callback, JsonConvert.SerializeObject(dict));
                    }
                    catch (Exception e2)
                    {
                        log.Error(e2.ToString(), "GetManifestAsync", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                            369);
                    }
                }));
            });
            return 1;
        }

        /// <summary>
        /// Downloads a recipe package and records it. The certificate step runs first when certURL
        /// is given; the literal text null, which is what script sends for a null value, counts as
        /// absent. status is true only when FileDownload reports success and the recipe JSON both
        /// parses and is stored. If the certificate download or FileDownload throws, the error is
        /// logged and no callback is sent.
        /// </summary>
        public int DownloadAsync(string uri, string id, string recipe, string certURL, string callback)
        {
            var task = Task.Run(delegate
            {
                try
                {
                    if (certURL != null && certURL != "null")
                    {
                        certManager.DownloadCert(certURL);
                    }
                    var downloadStatus = false;
                    // NotifyProgress is passed in as the progress reporter, so script receives
                    // OnDownloadProgress updates while this task waits for the download.
                    if (packageManager.FileDownload(uri, id, certURL, NotifyProgress, null))
                    {
                        var newObject = new Recipe();
                        try
                        {
                            // recipe is the metadata JSON supplied by script. A parse or store
                            // failure leaves status false even though the package files are
                            // already on disk.
                            newObject = JsonConvert.DeserializeObject<Recipe>(recipe);
                            databaseManager.CreateDocument(newObject);
                            downloadStatus = true;
                            log.Info("Downloaded:" + newObject.title, "DownloadAsync",
                                @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                                397);
                        }
                        catch (Exception ex)
                        {
                            log.Info("Failed to download:" + newObject.title, "DownloadAsync",
                                @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                                401);
                            log.Error("Could not deserialize json string : " + ex.ToString(), "DownloadAsync",
                                @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                                402);
                        }
                    }
                    // Reached only when nothing above threw, so the reply always carries the id
                    // together with the true or false status.
                    var res = new Dictionary<string, dynamic>();
                    res["id"] = id;
                    res["status"] = downloadStatus;
                    webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        try
                        {
                            webBrowser.InvokeScript(callback, JsonConvert.SerializeObject(res));
                        }
                        catch (Exception ex3)
                        {
                            log.Error(ex3.ToString(), "DownloadAsync", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                                418);
                        }
                    }));
                }
                catch (UnauthorizedAccessException ex)
                {
                    log.Error(ex.ToString(), "DownloadAsync", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                        424);
                    MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
                }
                catch (Exception ex)
                {
                    log.Error("Error downloading package: " + ex.ToString(), "DownloadAsync", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                        429);
                }

            }, token);
            tasks.Add(task);
            return 1;
        }

        /// <summary>
        /// Progress reporter for PackageManager, which may call it from any thread. It always
        /// targets the fixed script function OnDownloadProgress with {id, progress}, so that
        /// function must exist on the page.
        /// </summary>
        public void NotifyProgress(string id, string progress)
        {
            webBrowser.Dispatcher.BeginInvoke(new Action(delegate
            {
                try
                {
                    webBrowser.InvokeScript("OnDownloadProgress", JsonConvert.SerializeObject(new Dictionary<string, string>
                    {
                        {
                            "id",
                            id
                        },
                        {
                            "progress",
                            progress
                        }
                    }));
                }
                catch (Exception ex)
                {
                    log.Error(ex.ToString(), "NotifyProgress", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                        447);
                }
            }));
        }

        /// <summary>
        /// Sends all stored recipe documents as JSON. A database error here is not caught, so the
        /// task faults and the callback never runs.
        /// </summary>
        public int GetDocsAsync(string callback)
        {
            var task = Task.Run(delegate
            {
                var allDocumnets = databaseManager.GetAllDocumnets();
                webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        webBrowser.InvokeScript(callback, JsonConvert.SerializeObject(allDocumnets));
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.ToString(), "GetDocsAsync", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                            461);
                    }
                }));
            }, token);
            tasks.Add(task);
            return 1;
        }

        public int DeleteDocAsync(string id, string name, string callback)
        {
            Task.Run(delegate
            {
                var objData = new Dictionary<string, dynamic>();
                var status = false;
                // The database record goes first, and because && short-circuits, the package files
                // are deleted only if that worked. Example: DeleteDocument returns false, so the
                // files stay and status is false; if DeleteDocument succeeds but Delete fails, the
                // record is already gone and status is still false.
                if (databaseManager.DeleteDocument(id) && packageManager.Delete(id))
                {
                    status = true;
                    log.Info("Recipe Deleted : " + name, "DeleteDocAsync", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                        478);
                }
                objData["name"] = name;
                objData["status"] = status;
                webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        webBrowser.InvokeScript(callback, JsonConvert.SerializeObject(objData));
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.ToString(), "DeleteDocAsync", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                            490);
                    }
                }));
            });
            return 1;
        }

        /// <summary>
        /// Reads config.json from the recipe folder and sends {id, data}. The JSON is parsed inside
        /// the dispatcher's try, so malformed content is logged there. An exception from the path
        /// check or from ReadFile happens outside any try, which faults the task with no callback.
        /// </summary>
        public int GetRecipeConfigAsync(string id, string callback)
        {
            var task = Task.Run(delegate
            {
                var path = RecipeFolderPath(Path.Combine(RecipePath, id, "config.json"));
                var configData = packageManager.ReadFile(path);
                webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        webBrowser.InvokeScript(
                            callback,
                            JsonConvert.SerializeObject(new Dictionary<string, dynamic>
                            {
                                {
                                    "id",
                                    id
                                },
                                {
                                    "data",
                                    JsonConvert.DeserializeObject(configData)
                                }
                            })
                        );
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.ToString(), "GetRecipeConfigAsync", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                            509);
                    }
                }));
            }, token);
            tasks.Add(task);
            return 1;
        }

        /// <summary>
        /// Advertises the task-sequence package pkgId to collection under name, then sends {id,
        /// status} with whatever CreateSWDAdvertisement returned. An exception from the
        /// advertisement faults the task with no callback, and errors in the script call are
        /// dropped without a log entry.
        /// </summary>
        public int DeployTaskSequenceAsync(string id, string pkgId, string collection, string name, string callback)
        {
            var task = Task.Run(delegate
            {
                var status = lanravanTaskSequence.CreateSWDAdvertisement(collection, pkgId, name, "Task Sequence", 0, "*");
                var objData = new Dictionary<string, dynamic>
                {
                    {
                        "id",
                        id
                    },
                    {
                        "status",
                        status
                    }
                };
                webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        webBrowser.InvokeScript(callback, JsonConvert.SerializeObject(objData));
                    }
                    catch (Exception)
                    { }
                }));
            }, token);
            tasks.Add(task);
            return 1;
        }

        /// <summary>
        /// Builds a task sequence in the site from a recipe manifest, packages it, starts
        /// distribution and records the package against the recipe. The whole build runs on one
        /// pool thread, so the stepPassword value set here is the one CreateStepAction reads. The
        /// callback always fires, but dict holds id, name and pkgId only when the build reaches the
        /// end without throwing. pkgId stays null when the recipe is not a task sequence or package
        /// creation returns null.
        /// </summary>
        public int SaveNewTaskSequence(string id, string callback, string name = null, string password = "",
            string manifest = null)
        {
            var task = Task.Run(delegate
            {
                try
                {
                    // Finds a display name that this recipe's saved packages do not already use by
                    // adding a counter to the original name. Example: with Win and Win (1) already
                    // saved, Win becomes Win (2). A lookup failure is only logged at debug level,
                    // and the name reached so far is kept.
                    var i = 0;
                    var baseName = name;
                    var list = new List<Package>();
                    list = databaseManager.GetTSPackage(id).ToList();
                    while (list.Exists((Package x) => x.name == name))
                    {
                        i++;
                        name = baseName + " (" + i + ")";
                    }
                }
                catch (Exception ex4)
                {
                    log.Debug(ex4.ToString(), "SaveNewTaskSequence",
                        @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 553);
                }

                var dict = new Dictionary<string, dynamic>();
                try
                {
                    // A non-null password also becomes the stored default, and null falls back to
                    // that default. Example: a call with secret followed by a call with null
                    // builds BCU steps with secret both times.
                    if (password != null)
                    {
                        this.password = password;
                    }
                    stepPassword.Value = password ?? this.password;

                    var pkgId = (string)null;
                    var data = (JToken)null;
                    // Without an explicit manifest, the recipe object is the recipe property of
                    // the downloaded deployment.manifest. A manifest string passed in must already
                    // be that inner object, not the whole file.
                    if (manifest == null)
                    {
                        data = JObject.Parse(File.ReadAllText(RecipeFolderPath(Path.Combine(RecipePath, id, @"deployment\deployment.manifest"))))["recipe"];
                    }
                    else
                    {
                        data = JObject.Parse(manifest);
                    }
                    // A given name wins over the manifest's name; the fallback name does not go
                    // through the counter search above.
                    var recipeName = (name != null) ? name : data["name"].ToString();
                    // Only recipes whose type is exactly the text task sequence produce anything;
                    // other types give a callback with pkgId null.
                    if (data["type"].ToString() == "task sequence")
                    {
                        // A separate helper creates the empty sequence object, and the shared
                        // lanravanTaskSequence then wraps it into a package.
                        var tmp = new LANRAVANTaskSequence(connection);
                        var ts = tmp.CreateTaskSequence();
                        if (ts != null)
                        {
                            // Steps are added in manifest order. A step that cannot be built makes
                            // CreateStep throw, which abandons the whole sequence before any
                            // package is created.
                            foreach (var step in data["steps"])
                            {
                                CreateStep(id, step, ts);
                            }
                            var tempDesc = data["description"].ToString();
                            // The name is cut to 99 characters and the description to 250, the
                            // same limits every step uses. Example: a 120-character name keeps its
                            // first 99 characters. The database still records the full recipeName.
                            pkgId = lanravanTaskSequence.CreateTaskSequencePackage(
                                (recipeName.Length > 99) ? recipeName.Substring(0, 99) : recipeName,
                                (tempDesc.Length > 250) ? tempDesc.Substring(0, 250) : tempDesc, "TS", ts);
                            if (pkgId != null)
                            {
                                var lanravanAppManagement = new LANRAVANAppManagement(connection);
                                try
                                {
                                    // Distribution errors are swallowed, so the package is still
                                    // saved and reported even when distribution did not start.
                                    lanravanAppManagement.DistributePackage(lanravanCore.lanravanSCCM.GetSiteServerCode(), pkgId);
                                }
                                catch (Exception)
                                {
                                }
                                // Recording the package here is what lets the counter search and
                                // GetSavedPackage find it later.
                                databaseManager.SaveTSPackage(id, recipeName, pkgId);
                            }
                        }
                    }
                    dict["id"] = id;
                    dict["name"] = recipeName;
                    dict["pkgId"] = pkgId;
                }
                catch (UnauthorizedAccessException ex)
                {
                    log.Error(ex.ToString(), "SaveNewTaskSequence",
                        @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 611);
                    MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
                }
                catch (Exception ex)
                {
                    log.Error(ex.ToString(), "SaveNewTaskSequence",
                        @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 616);
                }

                // Runs on both the success and the failure path, so script always gets a reply,
                // possibly {}.
                webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        webBrowser.InvokeScript(callback, JsonConvert.SerializeObject(dict));
                    }
                    catch (Exception ex2)
                    {
                        log.Error(ex2.ToString(), "SaveNewTaskSequence",
                            @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 626);
                    }
                }));

            }, token);
            tasks.Add(task);
            return 1;
        }


        /// <summary>
        /// dp is a JSON array of distribution point names. They are processed in order, and the
        /// first failure stops the rest. Example: [A, B, C] where B fails leaves A distributed, C
        /// not attempted and status false. A malformed array also gives status false.
        /// </summary>
        public int DistributeContentAsync(string id, string pkgId, string dp, string callback)
        {
            Task.Run(delegate
            {
                var dict = new Dictionary<string, dynamic>();
                dict["id"] = id;
                dict["status"] = false;
                try
                {
                    var jarr = JArray.Parse(dp);
                    foreach (var item in jarr)
                    {
                        lanravanTaskSequence.DistributeTaskSequencePackage(item.ToString(), pkgId);
                    }
                    dict["status"] = true;
                }
                catch (Exception)
                {
                }

                webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        webBrowser.InvokeScript(callback, JsonConvert.SerializeObject(dict));
                    }
                    catch (Exception ex)
                    {
                        _ = ex.ToString();
                    }
                }));
            });
            return 1;
        }

        /// <summary>
        /// Sends {data: [names]} covering all distribution points. An error while listing them is
        /// not caught, so no callback is sent.
        /// </summary>
        public int GetAllDP(string callback)
        {
            Task.Run(delegate
            {
                var list = new List<string>();
                foreach (IResultObject item in lanravanCore.GetAllDistributionPoints())
                {
                    list.Add(item["Name"].StringValue);
                }
                var res = new Dictionary<string, List<string>>();
                res["data"] = list;
                webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        webBrowser.InvokeScript(callback, JsonConvert.SerializeObject(res));
                    }
                    catch (Exception ex)
                    {
                        _ = ex.ToString();
                    }
                }));
            });
            return 1;
        }

        public int GetSavedPackage(string id, string callback)
        {
            var task = Task.Run(delegate
            {
                // ValidateTS runs before the lookup, so the packages sent reflect any changes it
                // makes to the database.
                databaseManager.ValidateTS();
                var data = databaseManager.GetTSPackage(id);
                var res = new Dictionary<string, dynamic>();
                res["id"] = id;
                res["data"] = data;
                webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        webBrowser.InvokeScript(callback, JsonConvert.SerializeObject(res));
                    }
                    catch (Exception ex)
                    {
                        _ = ex.ToString();
                    }
                }));
            }, token);
            tasks.Add(task);
            return 1;
        }

        /// <summary>
        /// Here id is passed as the package id of the advertisement. The callback is called with no
        /// arguments and gets no status.
        /// </summary>
        public int CreateTaskSequenceAsync(string id, string collection, string name, string callback)
        {
            var task = Task.Run(delegate
            {
                lanravanTaskSequence.CreateSWDAdvertisement(collection, id, name, "Task Sequence", 0, "*");
                webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        webBrowser.InvokeScript(callback);
                    }
                    catch (Exception)
                    { }
                }));
            }, token);
            tasks.Add(task);
            return 1;
        }

        /// <summary>
        /// Recursively appends one manifest step to the Steps array of parent. A group becomes a
        /// task-sequence group; its children are added in order, with nested groups recursing and
        /// the new group as their parent, and the group is appended to parent only after all of
        /// them are in. Other steps come from CreateStepAction. A null action raises
        /// InvalidOperationException, which is logged and rethrown so the caller abandons the
        /// build. An access error shows a message and is swallowed, so that step is simply left
        /// out.
        /// </summary>
        private void CreateStep(string id, JToken step, IResultObject parent)
        {
            try
            {
                if (step["type"].ToString() == "group")
                {
                    IResultObject resultObject = null;
                    // Conditions are optional; without them the group is created with a null
                    // condition object.
                    if (step["option"] != null && step["option"]["conditions"] != null)
                    {
                        var tmp = new TaskSequenceCondition(connection);
                        foreach (var condition in step["option"]["conditions"])
                        {
                            tmp.AddExpression(CreateCondition(condition));
                        }
                        tmp.GetConditions();
                        resultObject = tmp.SetConditions();
                    }

                    var name = step["properties"]["name"].ToString();
                    var description = step["properties"]["description"].ToString();

                    // Unlike the action steps, enabled is read here with no guard, so a group that
                    // lacks it throws and the build is abandoned.
                    var group = lanravanTaskSequence.CreateTaskSequenceGroup(
                        (name.Length > 99) ? name.Substring(0, 99) : name,
                        (description.Length > 250) ? description.Substring(0, 250) : description, resultObject, Convert.ToBoolean(step["enabled"].ToString()));

                    foreach (var item in step["steps"])
                    {
                        if (item["type"].ToString() == "group")
                        {
                            CreateStep(id, item, group);
                        }
                        else
                        {
                            var tmp = CreateStepAction(id, item);
                            if (tmp == null)
                            {
                                throw new InvalidOperationException("Step could not be created: " + item["task"]);
                            }
                            // The array is read, extended and written back for each child, so the
                            // order of Steps follows the manifest.
                            var list = group.GetArrayItems("Steps");
                            list.Add(tmp);
                            group.SetArrayItems("Steps", list);
                        }
                    }
                    // The finished group is attached last, so a failure among its children never
                    // leaves a half-filled group in parent.
                    var list3 = parent.GetArrayItems("Steps");
                    list3.Add(group);
                    parent.SetArrayItems("Steps", list3);
                }
                else
                {
                    var tmp = CreateStepAction(id, step);
                    if (tmp == null)
                    {
                        throw new InvalidOperationException("Step could not be created: " + step["task"]);
                    }

                    var list0 = parent.GetArrayItems("Steps");
                    list0.Add(tmp);
                    parent.SetArrayItems("Steps", list0);
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                log.Error(ex.ToString(), "CreateStep", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                    782);
                MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
            }
            catch (Exception ex)
            {
                log.Error("Error Creating Steps: " + ex.ToString(), "CreateStep", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                    787);
                throw;
            }
        }

        /// <summary>
        /// Maps one non-group manifest step, chosen by its task text, to a site step object. Each
        /// case catches and logs its own errors and leaves the result null. Unknown task names are
        /// logged and also return null, which CreateStep turns into an exception. Where a case
        /// reads enabled, a bad value is ignored and the object keeps whatever Enabled it already
        /// had.
        /// </summary>
        private IResultObject CreateStepAction(string id, JToken step)
        {
            string serverName = lanravanCore.lanravanSCCM.GetConnectionInfoFromConnectionObject("ServerName");
            IResultObject resultObject = null;
            switch (step["task"].ToString())
            {
                case "Run Command Line":

                    try
                    {
                        var name = step["properties"]["name"].ToString();
                        var description = step["properties"]["description"].ToString();

                        // Name and description are trimmed to 99 and 250 characters here too, and
                        // the command line is taken as given.
                        var runCommandLineAction =
                        new RunCommandLineAction(connection,
                            (name.Length > 99) ? name.Substring(0, 99) : name,
                            (description.Length > 250) ? description.Substring(0, 250) : description,
                            step["properties"]["commandLine"].ToString());
                        try
                        {
                            runCommandLineAction.Enabled = Convert.ToBoolean(step["enabled"].ToString());
                        }
                        catch (Exception ex)
                        {

                        }
                        // When a package folder is named, a package is created from
                        // RecipePath\id\folder, checked by RecipeFolderPath, and the step points
                        // at it. Get reloads the object before PackageID is read from it.
                        if (step["properties"]["package"] != null)
                        {
                            var pkg = new LANRAVANAppManagement(connection).CreatePackage(
                                (name.Length > 99) ? name.Substring(0, 99) : name,
                                (description.Length > 250) ? description.Substring(0, 250) : description,
                                RecipeFolderPath(RecipePath + "\\" + id + "\\" + step["properties"]["package"].ToString()));
                            pkg.Get();
                            var pkgID = pkg["PackageID"].StringValue;
                            runCommandLineAction.PackageID = pkgID;
                        }
                        // returnCode is copied as text into SuccessCodes.
                        if (step["properties"]["returnCode"] != null)
                        {
                            runCommandLineAction.SuccessCodes = step["properties"]["returnCode"].ToString();
                        }
                        if (step["option"] != null && step["option"]["conditions"] != null)
                        {
                            var tmp = new TaskSequenceCondition(connection);
                            foreach (var condition in step["option"]["conditions"])
                            {
                                tmp.AddExpression(CreateCondition(condition));
                            }
                            tmp.GetConditions();
                            runCommandLineAction.Conditions = tmp.SetConditions();
                        }
                        resultObject = lanravanTaskSequence.CreateRunCommandLineStep(runCommandLineAction);
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        log.Error(ex.ToString(), "CreateStepAction",
                            @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 852);
                        MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error creating Run Command Line step: " + ex.ToString(), "CreateStepAction",
                            @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 857);

                    }
                    break;

                // Uses a fixed notification message; only name, description, enabled and
                // conditions come from the manifest.
                case "Restart Computer":
                    try
                    {
                        var name = step["properties"]["name"].ToString();
                        var description = step["properties"]["description"].ToString();
                        var restartComputerAction = new RestartComputerAction(connection,
                            (name.Length > 99) ? name.Substring(0, 99) : name,
                            (description.Length > 250) ? description.Substring(0, 250) : description,
                            "Restarting system");
                        try
                        {
                            restartComputerAction.Enabled = Convert.ToBoolean(step["enabled"].ToString());
                        }
                        catch (Exception ex)
                        {

                        }
                        if (step["option"] != null && step["option"]["conditions"] != null)
                        {
                            var tmp = new TaskSequenceCondition(connection);
                            foreach (var condition in step["option"]["conditions"])
                            {
                                tmp.AddExpression(CreateCondition(condition));
                            }
                            tmp.GetConditions();
                            restartComputerAction.Conditions = tmp.SetConditions();
                        }

                        resultObject = lanravanTaskSequence.CreateRestartComputerStep(restartComputerAction);
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        log.Error(ex.ToString(), "CreateStepAction",
                            @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 892);
                        MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error creating Restart Step: " + ex.ToString(), "CreateStepAction",
                            @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 897);
                    }

                    break;

                // Conditions are built first because SoftwareAction takes them in its constructor.
                // bin names the binary's path inside the recipe folder.
                case "Install Application":
                    try
                    {
                        IResultObject resultObject2 = null;
                        if (step["option"] != null && step["option"]["conditions"] != null)
                        {
                            var tmp2 = new TaskSequenceCondition(connection);
                            foreach (var condition in step["option"]["conditions"])
                            {
                                tmp2.AddExpression(CreateCondition(condition));
                            }
                            tmp2.GetConditions();
                            resultObject2 = tmp2.SetConditions();
                        }

                        var name = step["properties"]["name"].ToString();
                        var description = step["properties"]["description"].ToString();
                        var fi = RecipeFolderPath(RecipePath + "\\" + id + "\\" + step["properties"]["bin"].ToString());
                        var SoftwareAction = new SoftwareAction(
                            connection,
                            (name.Length > 99) ? name.Substring(0, 99) : name,
                            (description.Length > 250) ? description.Substring(0, 250) : description,
                            fi,
                            step["properties"]["commandLine"].ToString(), resultObject2);
                        try
                        {
                            SoftwareAction.Enabled = Convert.ToBoolean(step["enabled"].ToString());
                        }
                        catch (Exception)
                        {
                        }
                        resultObject = SoftwareAction.InstallSoftwareAction();
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        log.Error(ex.ToString(), "CreateStepAction",
                            @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 934);
                        MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error creating Install Application: " + ex.ToString(), "CreateStepAction",
                            @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 938);
                    }

                    break;

                // variables is an array of {name, value} pairs flattened into a dictionary; a
                // repeated name keeps its last value. The password is the stepPassword value that
                // SaveNewTaskSequence set on this thread.
                case "Run BCU":
                    try
                    {
                        IResultObject resultObject2 = null;
                        if (step["option"] != null && step["option"]["conditions"] != null)
                        {
                            var tmp2 = new TaskSequenceCondition(connection);
                            foreach (var condition in step["option"]["conditions"])
                            {
                                tmp2.AddExpression(CreateCondition(condition));
                            }
                            tmp2.GetConditions();
                            resultObject2 = tmp2.SetConditions();
                        }

                        var name = step["properties"]["name"].ToString();
                        var description = step["properties"]["description"].ToString();
                        var dict = new Dictionary<string, string>();
                        foreach (var obj in step["properties"]["variables"])
                        {
                            dict[obj["name"].ToString()] = obj["value"].ToString();
                        }
                        resultObject = new BIOSConfigUtilityAction((name.Length > 99) ? name.Substring(0, 99) : name,
                            (description.Length > 250) ? description.Substring(0, 250) : description, stepPassword.Value, dict,
                            resultObject2, true).CreateBIOSConfigUtilityStep();
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        log.Error(ex.ToString(), "CreateStepAction",
                            @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 973);
                        MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error creating Run BCU step: " + ex.ToString(), "CreateStepAction",
                            @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 978);
                    }

                    break;

                // Sets one variable, whose name and value come from properties.variable.
                case "Set Task Sequence Variable":
                    try
                    {
                        var name = step["properties"]["name"].ToString();
                        var description = step["properties"]["description"].ToString();

                        var setTaskSequenceVariable =
                        new SetTaskSequenceVariable(connection,
                            (name.Length > 99) ? name.Substring(0, 99) : name,
                            (description.Length > 250) ? description.Substring(0, 250) : description,
                            step["properties"]["variable"]["name"].ToString(),
                            step["properties"]["variable"]["value"].ToString());
                        try
                        {
                            setTaskSequenceVariable.Enabled = Convert.ToBoolean(step["enabled"].ToString());
                        }
                        catch (Exception ex)
                        {

                        }
                        if (step["option"] != null && step["option"]["conditions"] != null)
                        {
                            var tmp = new TaskSequenceCondition(connection);
                            foreach (var condition in step["option"]["conditions"])
                            {
                                tmp.AddExpression(CreateCondition(condition));
                            }
                            tmp.GetConditions();
                            setTaskSequenceVariable.Conditions = tmp.SetConditions();
                        }
                        resultObject = lanravanTaskSequence.SetTaskSequenceVariableStep(setTaskSequenceVariable);
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        log.Error(ex.ToString(), "CreateStepAction",
                            @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 1010);
                        MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error creating Set Task Sequence Variable: " + ex.ToString(), "CreateStepAction",
                            @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 1015);
                    }

                    break;

                // Built directly as an embedded SMS_TaskSequence_SetDynamicVariablesAction rather
                // than through a helper. Each dynamicVariables entry becomes one Rule: its
                // Condition holds a single variable comparison built from ruleProperties
                // (condition, variable, value), and its Variables list holds one assignment built
                // from variableProperties. Example: ruleProperties with variable X, condition c
                // and value 1, plus variableProperties with variable Y and value 2, give a rule
                // that sets Y to 2 when X compared by c to 1 holds.
                case "Set Dynamic Variable":
                    try
                    {
                        IResultObject resultObject2 = null;
                        if (step["option"] != null && step["option"]["conditions"] != null)
                        {
                            var tmp2 = new TaskSequenceCondition(connection);
                            foreach (var condition in step["option"]["conditions"])
                            {
                                tmp2.AddExpression(CreateCondition(condition));
                            }
                            tmp2.GetConditions();
                            resultObject2 = tmp2.SetConditions();
                        }
                        var setDynamicVariablesAction =
                        connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_SetDynamicVariablesAction");

                        var name = step["properties"]["name"].ToString();
                        var description = step["properties"]["description"].ToString();
                        setDynamicVariablesAction["Name"].StringValue = (name.Length > 99) ? name.Substring(0, 99) : name;
                        setDynamicVariablesAction["Description"].StringValue = (description.Length > 250) ? description.Substring(0, 250) : description;
                        if (resultObject2 != null)
                        {
                            setDynamicVariablesAction.SetSingleItem("Condition", resultObject2);
                        }
                        try
                        {
                            setDynamicVariablesAction["Enabled"].BooleanValue = Convert.ToBoolean(step["enabled"].ToString());
                        }
                        catch (Exception ex)
                        {

                        }


                        // Rules collect in the list read once from the action and are written back
                        // once after the loop.
                        var list = setDynamicVariablesAction.GetArrayItems("Rules");
                        foreach (var item in step["properties"]["dynamicVariables"])
                        {
                            var tmp = connection.CreateEmbeddedObjectInstance(
                                "SMS_TaskSequence_VariableConditionExpression");
                            // The string casts give null for a missing leaf property instead of
                            // throwing; a missing ruleProperties or variableProperties object
                            // still throws.
                            tmp["Operator"].StringValue = (string)item["ruleProperties"]["condition"];
                            tmp["Variable"].StringValue = (string)item["ruleProperties"]["variable"];
                            tmp["Value"].StringValue = (string)item["ruleProperties"]["value"];

                            var tmp2 = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_Condition");
                            var list2 = tmp2.GetArrayItems("Operands");
                            list2.Add(tmp);
                            tmp2.SetArrayItems("Operands", list2);

                            var tmp3 = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_Variable");
                            tmp3["Name"].StringValue = (string)item["variableProperties"]["variable"];
                            tmp3["Value"].StringValue = (string)item["variableProperties"]["value"];

                            // Each rule gets its own condition and variable objects, so entries
                            // never share embedded instances.
                            var tmp4 = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_Rule");
                            tmp4.SetSingleItem("Condition", tmp2);
                            var list4 = tmp4.GetArrayItems("Variables");
                            list4.Add(tmp3);
                            tmp4.SetArrayItems("Variables", list4);

                            list.Add(tmp4);
                        }

                        setDynamicVariablesAction.SetArrayItems("Rules", list);
                        resultObject = setDynamicVariablesAction;
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        log.Error(ex.ToString(), "CreateStepAction",
                            @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 1080);
                        MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error creating Set Dyanmic variable: " + ex.ToString(), "CreateStepAction",
                            @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 1085);
                    }

                    break;

                // package is required here: that folder is packaged, and the step runs scriptName
                // from it with execution policy Bypass in both WinPE and the full OS. The
                // description goes only to the package, not to the step.
                case "Run PowerShell Script":
                    try
                    {
                        var fi = RecipeFolderPath(RecipePath + "\\" + id + "\\" + step["properties"]["package"].ToString());
                        // These use casts instead of ToString, so a missing name or description
                        // becomes null and the Length check below throws; the case's catch then
                        // logs it.
                        string name = (string)step["properties"]["name"];
                        string description = (string)step["properties"]["description"];

                        var LanravanApp =
                        new LANRAVANAppManagement(connection).CreatePackage(
                            (name.Length > 99) ? name.Substring(0, 99) : name,
                            (description.Length > 250) ? description.Substring(0, 250) : description, fi);
                        LanravanApp.Get();
                        var PackageId = LanravanApp["PackageID"].StringValue;
                        var step1 =
                        connection.CreateEmbeddedObjectInstance(
                            "SMS_TaskSequence_RunPowerShellScriptAction");
                        step1["Name"].StringValue = (name.Length > 99) ? name.Substring(0, 99) : name;
                        step1["PackageID"].StringValue = PackageId;
                        step1["ExecutionPolicy"].StringValue = "Bypass";
                        step1["ScriptName"].StringValue = step["properties"]["scriptName"].ToString();
                        step1["SupportedEnvironment"].StringValue = "WinPEandFullOS";
                        try
                        {
                            step1["Enabled"].BooleanValue = Convert.ToBoolean(step["enabled"].ToString());
                        }
                        catch (Exception ex)
                        {

                        }
                        // With no parameters in the manifest, the text 1 is stored.
                        if (step["properties"]["parameters"] == null)
                        {
                            step1["Parameters"].StringValue = "1";
                        }
                        else
                        {
                            step1["Parameters"].StringValue = step["properties"]["parameters"].ToString();
                        }

                        if (step["option"] != null && step["option"]["conditions"] != null)
                        {
                            var tmp = new TaskSequenceCondition(connection);
                            foreach (var condition in step["option"]["conditions"])
                            {
                                tmp.AddExpression(CreateCondition(condition));
                            }
                            tmp.GetConditions();
                            step1.SetSingleItem("Condition", tmp.SetConditions());
                        }
                        resultObject = step1;
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        log.Error(ex.ToString(), "CreateStepAction",
                            @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 1153);
                        MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error creating RUn Powershell Script Step : " + ex.ToString(), "CreateStepAction",
                            @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 1158);
                    }
                    break;
                // Unknown task names are logged and leave resultObject null, so CreateStep throws
                // for them.
                default:
                    log.Error("Not implemented yet : " + step["task"].ToString(), "CreateStepAction",
                        @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 1162);
                    break;
            }
            return resultObject;
        }

        /// <summary>
        /// Recursively converts one manifest condition into a site expression object. An if
        /// statement node carries its operator kind in properties.type and nests further
        /// conditions, each converted by a recursive call; the other four types are leaves. Every
        /// case builds a helper, calls its Get method and returns what its Set method produces. An
        /// unrecognised type returns null, which is passed to AddExpression or AddOperands as is.
        /// </summary>
        private IResultObject CreateCondition(JToken conditions)
        {
            var str = conditions["type"].ToString();
            switch (str)
            {
                case "if statement":
                    {
                        var ifConditionExpression = new IfConditionExpression(connection, conditions["properties"]["type"].ToString());
                        foreach (var condition in conditions["properties"]["conditions"])
                        {
                            // Operands are added in manifest order, so nesting depth follows the
                            // manifest with no fixed limit.
                            ifConditionExpression.AddOperands(CreateCondition(condition));
                        }

                        ifConditionExpression.GetConditionExpression();
                        return ifConditionExpression.SetConditionExpression();
                    }
                case "WMI query":
                    {
                        var taskSequenceWMIQueryExpression = new TaskSequenceWMIQueryExpression(connection, conditions["properties"]["WMI Query"].ToString(), conditions["properties"]["WMI Namespace"].ToString());
                        taskSequenceWMIQueryExpression.GetTaskSequenceWMIQueryExpression();
                        return taskSequenceWMIQueryExpression.SetTaskSequenceWMIQueryExpression();
                    }
                case "Task Sequence Variable":
                    {
                        var taskSequenceVariable = new TaskSequenceVariable(connection, conditions["properties"]["variable"].ToString(), conditions["properties"]["value"].ToString(), conditions["properties"]["condition"].ToString());
                        taskSequenceVariable.GetTaskSequenceVariable();
                        return taskSequenceVariable.SetTaskSequenceVariable();
                    }
                case "Registry Setting":
                    {
                        // The key path joins rootKey and key with a backslash. Example: rootKey
                        // HKLM and key Software\X give HKLM\Software\X.
                        var taskSequenceRegistryExpression = new TaskSequenceRegistryExpression(connection, conditions["properties"]["value"].ToString(), conditions["properties"]["rootKey"].ToString() + "\\" + conditions["properties"]["key"].ToString(), conditions["properties"]["condition"].ToString(), conditions["properties"]["valueType"].ToString(), conditions["properties"]["valueName"].ToString());
                        taskSequenceRegistryExpression.GetRegistryExpression();
                        return taskSequenceRegistryExpression.SetRegistryExpression();
                    }
                case "File Properties":
                    {
                        // Only path comes from the manifest; the other filters are passed as null
                        // or DateTime.MinValue.
                        var taskSequenceFileProperties = new TaskSequenceFileProperties(connection, conditions["properties"]["path"].ToString(), null, null, DateTime.MinValue, null);
                        taskSequenceFileProperties.GetFileProperties();
                        return taskSequenceFileProperties.SetFileProperties();
                    }
            }
            return null;
        }

        /// <summary>
        /// Keeps only collections whose CollectionType is 2 and disposes each result object after
        /// reading it. The enumeration has no guard here, so a query error faults the task with no
        /// callback.
        /// </summary>
        public int GetDeviceCollectionList(string callback, string id = "")
        {
            var task = Task.Run(delegate
            {
                var allCollections = lanravanCore.GetAllCollections();
                var list = new List<string>();
                foreach (IResultObject item in allCollections)
                {
                    if (item["CollectionType"].IntegerValue == 2)
                    {
                        list.Add(item["Name"].StringValue);
                    }
                    item.Dispose();
                }
                var objData = new Dictionary<string, dynamic>();
                objData["id"] = id;
                objData["data"] = list;
                webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        webBrowser.InvokeScript(callback, JsonConvert.SerializeObject(objData));
                    }
                    catch (Exception)
                    {
                    }
                }));
            }, token);
            tasks.Add(task);
            return 1;
        }

        /// <summary>
        /// Same listing restricted to CollectionType 1, but wrapped in a try. An error while
        /// enumerating still sends a reply, {} if it came before objData was filled; an error from
        /// GetAllCollections itself is outside the try and faults the task.
        /// </summary>
        public int GetUserCollectionList(string callback, string id = "")
        {

            var task = Task.Run(delegate
            {
                var allCollections = lanravanCore.GetAllCollections();
                var list = new List<string>();
                var objData = new Dictionary<string, dynamic>();
                try
                {
                    foreach (IResultObject item in allCollections)
                    {
                        if (item["CollectionType"].IntegerValue == 1)
                        {
                            list.Add(item["Name"].StringValue);
                        }
                        item.Dispose();
                    }
                    objData["id"] = id;
                    objData["data"] = list;
                }
                catch (Exception)
                {
                }
                webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        webBrowser.InvokeScript(callback, JsonConvert.SerializeObject(objData));
                    }
                    catch (Exception)
                    {
                    }
                }));
            }, token);
            tasks.Add(task);
            return 1;
        }

        /// <summary>
        /// Lists every collection name regardless of type; errors are handled as in the
        /// user-collection variant.
        /// </summary>
        public int GetAllCollectionList(string callback, string id = "")
        {
            var task = Task.Run(delegate
            {

                var allCollections = lanravanCore.GetAllCollections();
                var objData = new Dictionary<string, dynamic>();
                try
                {
                    var list = new List<string>();
                    foreach (IResultObject item in allCollections)
                    {
                        list.Add(item["Name"].StringValue);
                        item.Dispose();
                    }
                    objData["id"] = id;
                    objData["data"] = list;
                }
                catch (Exception)
                {
                }
                webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        webBrowser.InvokeScript(callback, JsonConvert.SerializeObject(objData));
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.ToString(), "GetAllCollectionList", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                            1302);
                    }
                }));
            }, token);
            tasks.Add(task);

            return 1;
        }

        /// <summary>
        /// A failed fetch leaves the list empty, so the callback receives data: [] rather than an
        /// error. Each baseline is reduced to Name and UniqueID.
        /// </summary>
        public int GetAllConfigurationBaselinesAsync(string id, string callback)
        {
            var task = Task.Run(delegate
            {
                var list = new List<BaselineConfigurationItem>();
                try
                {
                    list = lanravanCore.GetAllConfigurationBaselines();
                }
                catch (Exception ex)
                {
                    log.Error("Could not fetch baselines : " + ex.ToString(), "GetAllConfigurationBaselinesAsync",
                        @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 1320);

                }
                var res = new Dictionary<string, dynamic>();
                res["id"] = id;
                var list2 = new List<Dictionary<string, string>>();
                foreach (var item in list)
                {
                    list2.Add(new Dictionary<string, string>
                    {
                        {
                            "Name",
                            item.Name
                        },
                        {
                            "UniqueID",
                            item.UniqueID
                        }
                    });
                }
                res["data"] = list2;
                webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        webBrowser.InvokeScript(callback, JsonConvert.SerializeObject(res));
                    }
                    catch (Exception ex2)
                    {
                        log.Error(ex2.ToString(), "GetAllConfigurationBaselinesAsync", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                            1341);
                    }
                }));
            }, token);
            tasks.Add(task);
            return 1;
        }

        /// <summary>
        /// status starts as FAILED and is overwritten by the core's result. UniqueID is added only
        /// on SUCCESS; if the call throws, baselineGroup stays null. Json.NET writes the enum as
        /// its number by default.
        /// </summary>
        public int CreateEmptyBaselineAsync(string id, string baselineName, string callback)
        {
            var task = Task.Run(delegate
            {
                BaselineConfigurationItem baselineGroup = null;
                var res = LANRAVANResult.FAILED;
                try
                {
                    res = lanravanCore.CreateEmptyBaseline(baselineName, out baselineGroup);
                }
                catch (Exception ex)
                {
                    log.Error("Could Not Create Empty Baseline : " + ex.ToString(), "CreateEmptyBaselineAsync",
                        @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 1361);

                }
                var dict = new Dictionary<string, dynamic>();
                dict["id"] = id;
                dict["Name"] = baselineName;
                dict["status"] = res;
                if (res == LANRAVANResult.SUCCESS)
                {
                    dict["UniqueID"] = baselineGroup.UniqueID;
                }
                webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        webBrowser.InvokeScript(callback, JsonConvert.SerializeObject(dict));
                    }
                    catch (Exception ex2)
                    {
                        log.Error(ex2.ToString(), "CreateEmptyBaselineAsync", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                            1381);
                    }
                }));
            }, token);
            tasks.Add(task);
            return 1;
        }

        /// <summary>
        /// Creates a configuration item for the recipe inside the named baseline. The downloaded
        /// manifest supplies the discovery and remediation script paths, relative to the recipe
        /// folder and checked by RecipeFolderPath, plus providerDetails. properties is
        /// script-supplied JSON of setting values. status is sent as the text True or False from
        /// bool.ToString.
        /// </summary>
        public int CreateCIAsync(string id, string baselineName, string recipeName, string properties, string callback)
        {
            var task = Task.Run(delegate
            {
                var lanravanRes = false;
                try
                {
                    var manifest = JObject.Parse(
                     packageManager.ReadFile(RecipeFolderPath(Path.Combine(RecipePath, id, "deployment", "deployment.manifest"))));
                    var jObject = JsonConvert.DeserializeObject<Dictionary<string, dynamic>>(properties);
                    var discoveryPath = RecipeFolderPath(Path.Combine(RecipePath, id, manifest["recipe"]["scripts"]["discovery"].ToString()));
                    var remediationPath = RecipeFolderPath(Path.Combine(RecipePath, id, manifest["recipe"]["scripts"]["remediation"].ToString()));
                    var providerDetails = manifest["recipe"]["scripts"]["providerDetails"].ToObject<Dictionary<string, string>>();
                    // The baseline is found by name alone here, while EditCIAsync also matches on
                    // UniqueID.
                    var configurationBaseline = lanravanCore.GetSpecificConfigurationBaseline(baselineName);

                    var res = lanravanCore.CreateRecipePolicy(configurationBaseline, recipeName, discoveryPath, remediationPath, providerDetails, jObject);
                    if (res == IXVEVO.Server.LANRAVAN.SDK.LANRAVANResult.SUCCESS)
                    {
                        lanravanRes = true;
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    log.Error(ex.ToString(), "CreateCIAsync", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 1411);
                    MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
                }
                catch (Exception ex)
                {
                    log.Error("Could not create CI : " + ex.ToString(), "CreateCIAsync",
                        @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 1416);
                }
                var dict = new Dictionary<string, string>();
                dict["id"] = id;
                dict["status"] = lanravanRes.ToString();
                webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        webBrowser.InvokeScript(callback, JsonConvert.SerializeObject(dict));
                    }
                    catch (Exception ex2)
                    {
                        log.Error(ex2.ToString(), "CreateCIAsync", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                            1430);
                    }
                }));
            }, token);
            tasks.Add(task);
            return 1;
        }

        /// <summary>
        /// Takes the same inputs as CreateCIAsync, but finds the baseline by name and UniqueID
        /// together and modifies the existing item. Not tied to token and not tracked in tasks.
        /// </summary>
        public int EditCIAsync(string id, string baselineName, string baselineId, string recipeName, string properties, string callback)
        {
            Task.Run(delegate
            {
                var lanravanRes = false;
                try
                {
                    var manifest = JObject.Parse(
            packageManager.ReadFile(RecipeFolderPath(Path.Combine(RecipePath, id, "deployment", "deployment.manifest"))));
                    var jObject = JsonConvert.DeserializeObject<Dictionary<string, dynamic>>(properties);
                    var discoveryPath = RecipeFolderPath(Path.Combine(RecipePath, id, manifest["recipe"]["scripts"]["discovery"].ToString()));
                    var remediationPath = RecipeFolderPath(Path.Combine(RecipePath, id, manifest["recipe"]["scripts"]["remediation"].ToString()));
                    var providerDetails = manifest["recipe"]["scripts"]["providerDetails"].ToObject<Dictionary<string, string>>();
                    var cbp = default(ConfigurationBaselineProperties);
                    cbp.Name = baselineName;
                    cbp.UniqueID = baselineId;
                    var configurationBaseline = lanravanCore.GetConfigurationBaseline(cbp);

                    var res = lanravanCore.ModifyRecipePolicy(configurationBaseline, recipeName, discoveryPath, remediationPath, providerDetails, jObject);
                    if (res == IXVEVO.Server.LANRAVAN.SDK.LANRAVANResult.SUCCESS)
                    {
                        lanravanRes = true;
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    log.Error(ex.ToString(), "EditCIAsync", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 1465);
                    MessageBox.Show("The current security roles are not sufficient to perform the requested operation");
                }
                catch (Exception ex)
                {
                    log.Error("Could not create CI : " + ex.ToString(), "EditCIAsync", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                        1470);
                }
                var dict = new Dictionary<string, string>();
                dict["id"] = id;
                dict["status"] = lanravanRes.ToString();
                webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        webBrowser.InvokeScript(callback, JsonConvert.SerializeObject(dict));
                    }
                    catch (Exception ex2)
                    {
                        log.Error(ex2.ToString(), "EditCIAsync", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                            1484);
                    }
                }));
            });
            return 1;
        }

        /// <summary>
        /// Looks up the item named baselineName-ciName (Base and Bios give Base-Bios) and returns
        /// each rule's allowed value keyed by rule name. A missing item gives status False with
        /// empty properties. Two rules with the same name make Add throw, and because dict is
        /// filled after the loop, the callback then receives {}.
        /// </summary>
        public int GetCIAsync(string id, string baselineName, string ciName, string callback)
        {
            Task.Run(delegate
            {
                var dict = new Dictionary<string, dynamic>();
                try
                {
                    var lanravanRes = false;
                    var baselineItem = lanravanCore.GetConfigurationItem(baselineName + "-" + ciName);
                    var properties = new Dictionary<string, dynamic>();
                    if (baselineItem != null)
                    {
                        lanravanRes = true;
                        foreach (var rule in baselineItem.Rules)
                        {
                            var ruleName = rule.Name;
                            dynamic secondOperand = rule.SecondOperand;
                            dynamic validValues = null;
                            // The second operand is recognised by its runtime type's simple name
                            // and then cast; any other kind of operand maps to null.
                            if (secondOperand.GetType().Name.Equals("ConstantValue"))
                            {
                                validValues = ((Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.ConstantValue)(secondOperand)).Value;
                            }
                            properties.Add(ruleName, validValues);
                        }
                    }
                    dict["id"] = id;
                    dict["status"] = lanravanRes.ToString();
                    dict["properties"] = properties;
                }
                catch (Exception ex)
                {
                    log.Error(ex.ToString(), "GetCIAsync", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 1530);
                }
                webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        webBrowser.InvokeScript(callback, JsonConvert.SerializeObject(dict));
                    }
                    catch (Exception ex2)
                    {
                        log.Error(ex2.ToString(), "GetCIAsync", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                            1541);
                    }
                }));
            });
            return 1;
        }

        /// <summary>
        /// Sends {id, Name, data} listing the items of the named baseline. id and Name are set
        /// after both core calls, so a failure in either gives {}.
        /// </summary>
        public int GetAllCI(string id, string baseline, string callback)
        {
            var task = Task.Run(delegate
            {
                var dict = new Dictionary<string, dynamic>();
                try
                {
                    var configurationBaseline = lanravanCore.GetSpecificConfigurationBaseline(baseline);
                    var allConfigurationItemsFromBaseline = lanravanCore.GetAllConfigurationItemsFromBaseline(configurationBaseline);
                    dict["id"] = id;
                    dict["Name"] = baseline;
                    var list = new List<dynamic>();
                    foreach (var item in allConfigurationItemsFromBaseline.configurationItemInfoList)
                    {
                        list.Add(new Dictionary<string, dynamic>
                        {
                            {
                                "Name",
                                item.configurationItemName
                            },
                            {
                                "UniqueID",
                                item.configurationItem.UniqueID
                            }
                        });
                    }
                    dict["data"] = list;
                }
                catch (Exception ex)
                {
                    log.Error(ex.ToString(), "GetAllCI", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs", 1572);
                }
                webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        webBrowser.InvokeScript(callback, JsonConvert.SerializeObject(dict));
                    }
                    catch (Exception ex2)
                    {
                        log.Error(ex2.ToString(), "GetAllCI", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                            1583);
                    }
                }));
            }, token);
            tasks.Add(task);
            return 1;
        }

        /// <summary>
        /// The lookup and deployment have no try around them, so a failure faults the task with no
        /// callback; otherwise the core's result is sent as status.
        /// </summary>
        public int DeployPolicy(string id, string baselineName, string collectionName, string callback)
        {
            var task = Task.Run(delegate
            {
                var configurationBaseline = lanravanCore.GetSpecificConfigurationBaseline(baselineName);
                var res = lanravanCore.DeployPolicy(configurationBaseline, collectionName);
                var dict = new Dictionary<string, dynamic>();
                dict["id"] = id;
                dict["status"] = res;
                webBrowser.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        webBrowser.InvokeScript(callback, JsonConvert.SerializeObject(dict));
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.ToString(), "DeployPolicy", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                            1607);
                    }
                }));
            }, token);
            tasks.Add(task);
            return 1;
        }

        /// <summary>
        /// Static shutdown call: cancels the shared token and all package downloads on a pool
        /// thread and returns 1 without waiting. It depends on a constructor having run, since
        /// tokenSource and log are assigned there.
        /// </summary>
        public static int DisposeAll()
        {
            Task.Run(delegate
            {
                try
                {
                    // The token is cancelled first so queued tasks that have not started are
                    // skipped; after that the package manager's static client and any remaining
                    // downloads are cancelled.
                    tokenSource.Cancel();
                    PackageManager.client.CancelAsync();
                    PackageManager.CancelAllDownload();
                }
                catch (Exception ex)
                {
                    log.Error(ex.ToString(), "DisposeAll", @"C:\PROG\Recipe\IXVEVO.Server.LANRAVAN.Recipe.Management\RecipeManager.cs",
                        1627);
                }
            });
            return 1;
        }
    }
}
