// The reports' base: a named report over a collection that saves itself to the report folder (BinaryFormatter)
// for Load to read back; the report kinds give the generation, loading, export and query text.
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using IXVEVO.Server.LANRAVAN.Logger;

namespace IXVEVO.Server.LANRAVAN.Report
{
    [Serializable]
    public abstract class LANRAVANReportImp : IMIKReport
    {
        protected string name;
        protected string collectionName;
        private DateTime lastUpdatedTime;

        public string CollectionName
        {
            get { return collectionName; }
            set { collectionName = value; }
        }

        public string Name
        {
            get { return name; }
        }

        public DateTime LastUpdatedTime
        {
            get { return lastUpdatedTime; }
        }

        public abstract object Generate();

        public abstract object ResultObject { get; }

        public abstract bool Load(string sFilePath);

        public abstract bool Export(string sFilePath);

        public abstract string QueryString { get; }

        public abstract bool IsValid { get; }

        /// <summary>Saves the report under the name given, in the report folder, where Load finds it.</summary>
        public bool Save(string sFilePath)
        {
            try
            {
                ReportIOUtils.CheckReportName(sFilePath);
                name = sFilePath;
                lastUpdatedTime = DateTime.Now;
                string reportPath = string.Format(@"{0}\{1}.{2}", ReportIOUtils.GetReportFolderPath(), sFilePath, "hwreport");
                using (Stream writer = new FileStream(reportPath, FileMode.Create, FileAccess.Write))
                {
                    new BinaryFormatter().Serialize(writer, this);
                }
                return true;
            }
            catch (Exception e)
            {
                LogService.GetInstance().Error(e, "Save");
                return false;
            }
        }
    }

    public static class ReportIOUtils
    {
        /// <summary>The folder saved reports live in (made when missing).</summary>
        public static string GetReportFolderPath()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IXVEVO", "Reports");
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>A report's name names a file in the report folder: one with folder parts is refused.</summary>
        public static void CheckReportName(string reportName)
        {
            if (reportName.IndexOfAny(new[] { '\\', '/', ':' }) >= 0)
            {
                throw new ArgumentException("A report name can't name a folder: " + reportName);
            }
        }
    }

    /// <summary>Shows a status line in the console; here it goes to the log.</summary>
    public static class StatusMessageHelper
    {
        public static void WriteMessage(string message)
        {
            LogService.GetInstance().Info(message);
        }
    }
}
