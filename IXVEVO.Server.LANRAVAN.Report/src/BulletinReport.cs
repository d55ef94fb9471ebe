/*
 * Defines a bulletin report: a list of criteria, each naming a collection, a platform, a title
 * condition and text, joined by logical operators. Generate fetches bulletins for each criterion
 * through BulletinHelper and combines the per-criterion lists with the operators and grouping
 * markers into one result. Load restores the criteria and name from a binary file in the report
 * folder, with a binder that limits which types may be recreated. Export writes the last result as
 * CSV. Assigning CriteriaList discards any earlier result, so ResultObject and Export only ever
 * see output from the current criteria.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using IXVEVO.Server.LANRAVAN.Logger;
using IXVEVO.ManageabilityData.Interfaces;
using IXVEVO.Server.LANRAVAN.Report;
using IXVEVO.ManageabilityData.Factory;
using IXVEVO.Server.LANRAVAN.UI;

namespace IXVEVO.Server.LANRAVAN.Report
{
    /// <summary>
    /// Wraps the bulletin list so ResultObject and Export share one object that is replaced on each
    /// Generate.
    /// </summary>
    [Serializable()]
    public class BulletinReportResult
    {
        public List<BulletinInformation> Data { get; set; }
    }

    [Serializable]
    public class BulletinReport : LANRAVANReportImp
    {
        /// <summary>
        /// Kept as the concrete statement type. Generate, QueryString and IsValid all walk it in
        /// order.
        /// </summary>
        private List<BulletinConditionStatement> criteriaList = new List<BulletinConditionStatement>();

        /// <summary>
        /// Null until Generate runs, and set back to null whenever the criteria are replaced.
        /// </summary>
        BulletinReportResult result = null;

        public BulletinReport()
            : base()
        {
        }

        public BulletinReport(List<BulletinConditionStatement> criteriaList)
            : base()
        {
            // Copies the caller's list, so later changes to that list do not change this report.
            this.criteriaList = new List<BulletinConditionStatement>(criteriaList);
        }

        /// <summary>
        /// Blocks until every criterion's bulletins are fetched, one criterion at a time. Returns
        /// null for no criteria, otherwise the new BulletinReportResult.
        /// </summary>
        public override object Generate()
        {
            result = new BulletinReportResult();
            List<BulletinInformation> rs = new List<BulletinInformation>();

            // By this point result has already been replaced with an empty wrapper whose Data is
            // null.
            if (criteriaList == null || criteriaList.Count == 0)
            {
                return null;
            }

            ListExpression<BulletinInformation> overlapList = new ListExpression<BulletinInformation>();

            // Builds a flat sequence of result lists, with group markers and operators between
            // them. For example, criteria A, B (Or) and C (And) give A, Or, B, And, C; the first
            // criterion's own operator is never used.
            for (int i = 0; i < criteriaList.Count - 1; i++)
            {
                BulletinConditionStatement selection = criteriaList[i];
                List<BulletinInformation> tmp = Task.Run<List<BulletinInformation>>(async () =>
                {
                    return await GetBulletinData(selection);
                }).Result.ToList();

                // The operator joining this list to the next is read from the next statement.
                LogicalOperator logicalOperator = (criteriaList[i + 1]).LogicalOperator;
                if (criteriaList[i].SelectionGroup == ConditionSelectionGroup.Start)
                {
                    overlapList.Add(ConditionSelectionGroup.Start);
                }

                overlapList.Add(tmp);

                if (criteriaList[i].SelectionGroup == ConditionSelectionGroup.End)
                {
                    overlapList.Add(ConditionSelectionGroup.End);
                }
                overlapList.Add(logicalOperator);
            }
            // The last criterion is fetched outside the loop, so the sequence ends with a result
            // list and not an operator.
            var task = Task.Run<List<BulletinInformation>>(async () =>
            {
                return await GetBulletinData(criteriaList[criteriaList.Count - 1]);
            });
            task.Wait();
            overlapList.Add(task.Result.ToList());
            // ListExpression combines the lists using the operators and markers; its output
            // becomes the report's Data.
            rs = overlapList.Evaluate2();

            result.Data = rs.ToList();

            return result;
        }

        /// <summary>
        /// Reads the file named by sReportName from the report folder and copies only the name and
        /// criteria from it. Any exception, from the name check, the file open or deserialization,
        /// is logged and returns false, leaving this report's fields unchanged.
        /// </summary>
        public override bool Load(string sReportName)
        {
            string reportFolder = ReportIOUtils.GetReportFolderPath();
            // The file name is the report name with the hwreport extension, for example
            // MyReport.hwreport in the report folder.
            string reportPath = string.Format(@"{0}\{1}.{2}", reportFolder, sReportName, "hwreport");

            try
            {
                ReportIOUtils.CheckReportName(sReportName);
                BulletinReport loadedReport;
                using (Stream reader = new FileStream(reportPath, FileMode.Open, FileAccess.ReadWrite))
                {
                    // Each type named in the stream passes through ReportBinder before it is
                    // created.
                    BinaryFormatter formatter = new BinaryFormatter { Binder = new ReportBinder() };

                    loadedReport = (BulletinReport)formatter.Deserialize(reader);
                    reader.Dispose();
                }

                // The loaded criteria list is used directly, not copied.
                name = loadedReport.name;
                // Only the name of the collection is serialized. Reset this.
                collectionName = "";
                criteriaList = loadedReport.criteriaList;
                return true;
            }
            catch (Exception e)
            {
                LogService.GetInstance().Error(e, "Load");
                return false;
            }
        }

        /// <summary>Lets a saved report bring back only the report assembly's own types, plain values and lists of them.</summary>
        private sealed class ReportBinder : SerializationBinder
        {
            /// <summary>
            /// Type.GetType is called with throwOnError set, so an unknown type throws. A type that
            /// resolves but is not allowed throws SerializationException. Either way
            /// deserialization stops and Load returns false.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, true);
                if (!IsReportType(type))
                {
                    throw new SerializationException("A saved report can't hold " + type.FullName);
                }
                return type;
            }

            private static bool IsReportType(Type type)
            {
                // Enums from any assembly are accepted. List<T> is checked recursively, so
                // List<List<string>> passes, while arrays and other generic collections are
                // rejected.
                return type.Assembly == typeof(BulletinReport).Assembly || type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) ||
                    (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && type.GetGenericArguments().All(IsReportType));
            }
        }

        /// <summary>
        /// Null until Generate succeeds, and again after any CriteriaList assignment.
        /// </summary>
        public override object ResultObject
        {
            get
            {
                return result;
            }
        }

        /// <summary>
        /// Returns false with no file written when there is no current result. Any write error is
        /// logged and also returns false.
        /// </summary>
        public override bool Export(string sFilePath)
        {
            StreamWriter writer = null;
            try
            {
                if (result == null)
                {
                    return false;
                }

                writer = new StreamWriter(sFilePath);

                // One header row, then one row per bulletin in result order.
                writer.WriteLine("Type, Number of Products, Last Update, Title, Softpaqs");
                foreach (BulletinInformation data in result.Data)
                {
                    // The date and title are wrapped in double quotes because the long date format
                    // contains a comma. The other fields are written unquoted.
                    writer.WriteLine(string.Format("{0},{1},{2},{3},{4}",
                        data.Types,
                        data.ProductCount,
                        string.Format("\"{0}\"", data.LastUpdateTime.ToString("dddd, dd MMMM yyyy")),
                        string.Format("\"{0}\"", data.Title),
                        data.Softpaqs));
                }

                writer.Flush();
                writer.Dispose();
                return true;
            }
            catch (Exception e)
            {
                LogService.GetInstance().Error(e, "Export");
                return false;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Dispose();
                }
            }
        }

        #region  Properties
        /// <summary>
        /// The getter returns a fresh list on each read, so editing that list does not change the
        /// report.
        /// </summary>
        public List<IReportConditionStatement> CriteriaList
        {
            get
            {
                List<IReportConditionStatement> rs = new List<IReportConditionStatement>();
                foreach (BulletinConditionStatement bulletins in criteriaList)
                {
                    rs.Add(bulletins);
                }
                return rs;
            }
            set
            {
                if (criteriaList != null)
                {
                    criteriaList.Clear();
                }

                foreach (IReportConditionStatement category in value)
                {
                    // The as cast stores null for any entry that is not a
                    // BulletinConditionStatement, and IsValid later rejects such entries.
                    criteriaList.Add(category as BulletinConditionStatement);
                }
                // Discards the old result so ResultObject and Export cannot show output from the
                // previous criteria.
                ClearResult();
            }
        }

        /// <summary>
        /// The first statement has no operator prefix, and each later one starts its own line with
        /// its operator. Two statements give lines such as: Bulletins on P1 contains "x", then Or
        /// Bulletins on P2 contains "y". The exact condition wording comes from the enum's
        /// description.
        /// </summary>
        public override string QueryString
        {
            get
            {
                StringBuilder rs = new StringBuilder();
                if (criteriaList.Count == 0)
                {
                    return "";
                }
                BulletinConditionStatement statement = criteriaList[0];
                rs.Append(string.Format("Bulletins on {0} {1} \"{2}\"",
                    statement.Platform, EnumUtils.GetDescriptionString(statement.Condition), statement.Text));

                for (int i = 1; i < criteriaList.Count; i++)
                {
                    statement = criteriaList[i];
                    rs.AppendLine();
                    rs.Append(string.Format("{0} Bulletins on {1} {2} \"{3}\"",
                        statement.LogicalOperator,
                        statement.Platform,
                        EnumUtils.GetDescriptionString(statement.Condition),
                        statement.Text));
                }

                return rs.ToString();
            }
        }

        /// <summary>
        /// Each statement needs a non-empty DeviceCollection and a non-null Platform. An empty list
        /// counts as valid.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                try
                {
                    // A null entry throws here; the exception is caught below, logged as a
                    // warning, and reported as invalid.
                    foreach (BulletinConditionStatement bulletin in criteriaList)
                    {
                        if (String.IsNullOrEmpty(bulletin.DeviceCollection))
                        {
                            return false;
                        }
                        if (bulletin.Platform == null)
                        {
                            return false;
                        }
                    }

                }
                catch (Exception e)
                {
                    LogService.GetInstance().Warn(e, "IsValid");
                    return false;
                }
                return true;
            }
        }

        public void ResolveSelectionGroup()
        {
            int tmpLen = criteriaList.Count;
            for (int i = 0; i < (tmpLen - 1); i++)
            {
            }
        }

        /// <summary>
        /// Clears only the name; the criteria and result are left as they are.
        /// </summary>
        public void ResetName()
        {
            name = null;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Statement.Platform must be non-null, because its model name and baseboard product id are
        /// read for both the log line and the lookup. IsValid checks this.
        /// </summary>
        private async Task<List<BulletinInformation>> GetBulletinData(BulletinConditionStatement statement)
        {
            LogService.GetInstance().Info(String.Format("Getting bulletin data for condition {0} {1} {2} ({3}) {4} {5} ", statement.LogicalOperator,
                statement.DeviceCollection, statement.Platform.ModelName, statement.Platform.BaseboardProductId, statement.LogicalOperator, statement.Text));
            // The statement's condition and text become the title filter applied by
            // BulletinHelper.
            List <BulletinInformation> bulletins = await BulletinHelper.GetBulletinsAsync(statement.Platform.BaseboardProductId, statement.Platform.ModelName, statement.Condition, statement.Text);
            if (bulletins != null)
            {
                LogService.GetInstance().Info(String.Format("Retrieved {0} records", bulletins.Count()));
            }
            return bulletins;
        }

        /// <summary>
        /// Applies the same title rules as BulletinHelper.FilterBulletinData: an ordinal,
        /// case-insensitive search for Contain and NotContain, and a culture-aware,
        /// case-insensitive whole-title comparison for Equal and NotEqual.
        /// </summary>
        private bool FilterBulletinData(IAdvisory bulletin, BulletinCondition condition, string filterText)
        { 
            if (string.IsNullOrEmpty(filterText))
            {
                return true;
            }
            switch (condition)
            {
                case BulletinCondition.Contain:
                    {
                        return bulletin.FullTitle.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0;
                    }
                case BulletinCondition.NotContain:
                    {
                        return !(bulletin.FullTitle.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0);
                    }
                case BulletinCondition.Equal:
                    {
                        int rs = string.Compare(bulletin.FullTitle, filterText, true);
                        return rs == 0 ? true : false;
                    }
                case BulletinCondition.NotEqual:
                    {
                        int r = string.Compare(bulletin.FullTitle, filterText, true);
                        return r == 0 ? false : true;
                    }
                default:
                    {
                        return true;
                    }
            }
        }

        /// <summary>
        /// After this, ResultObject returns null and Export returns false until Generate runs
        /// again.
        /// </summary>
        private void ClearResult()
        {
            if (result != null)
            {
                result = null;
            }
        }

        /// <summary>
        /// Joins the items with a trailing space after each one, so ["a", "b"] gives "a b ". A null
        /// or empty list gives a quoted single space.
        /// </summary>
        private string StringFromList(List<string> stringList)
        {
            if (stringList == null || stringList.Count == 0)
            {
                return "\" \"";
            }
            StringBuilder stringBuilder = new StringBuilder();
            foreach (string driverClass in stringList)
            {
                stringBuilder.Append(driverClass);
                stringBuilder.Append(" ");

            }

            return stringBuilder.ToString();
        }
        #endregion
    }
}
