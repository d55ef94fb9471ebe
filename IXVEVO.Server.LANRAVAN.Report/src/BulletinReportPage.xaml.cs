/*
 * Code-behind for the bulletin report page, where the user edits criteria in a grid, runs the
 * report and saves or reopens it. The editor's condition statements are copied into the page's
 * BulletinReport before each validation or run, and that copy discards the old result. Generate
 * runs on the thread pool while the build button is disabled, and the page then shows the result
 * tab or a no-result notice. Running or editing a saved report reloads it from disk by name and
 * copies its criteria back into the editor. Saving asks for a name when the report has none, then
 * raises SaveReport.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using IXVEVO.Server.LANRAVAN.Report.Properties;
using System.Runtime.CompilerServices;
using IXVEVO.ManageabilityData.Interfaces;
using IXVEVO.Server.LANRAVAN.Logger;

namespace IXVEVO.Server.LANRAVAN.Report
{
    /// <summary>
    /// Interaction logic for BulletinReportPage.xaml
    /// </summary>
    public partial class BulletinReportPage : UserControl
    {
        #region Events
        /// <summary>
        /// The event is triggered when user clicks save button.
        /// <param name="reportName"></param>
        /// </summary>
        public event SaveReportEventHandler SaveReport;

        /// <summary>
        /// Raised only by the view-saved-reports button, and only when a handler is attached.
        /// </summary>
        internal event ViewSavedReportsHandler ViewSavedReport;
        #endregion

        /// <summary>
        /// The default return type is IMIKReport.
        /// </summary>
        public IMIKReport Report
        {
            get
            {
                return bulletinReport;
            }
            set
            {
                // Only an object whose exact type is BulletinReport is taken; anything else,
                // including a subclass, is ignored. A null value throws.
                if (value.GetType() == typeof(BulletinReport))
                {
                    bulletinReport = value as BulletinReport;
                    reportEditor.ConditionStatements = bulletinReport.CriteriaList;
                }
            }
        }
        /// <summary>
        /// The single report instance that the editor, the result view and saving all work through.
        /// </summary>
        private BulletinReport bulletinReport = new BulletinReport();

        public BulletinReportPage()
        {
            InitializeComponent();

            // The four templates are given in the same order as the column headers below:
            // collection, platform, operator, text.
            reportEditor.PropertyTemplates =  new PropertyDataTemplates(BulletinDataTemplateHelper.GetCollectionDataTemplate(),
                                                                             BulletinDataTemplateHelper.GetPlatformTemplate(),
                                                                             BulletinDataTemplateHelper.GetConditionTemplate(),
                                                                             BulletinDataTemplateHelper.GetTextValueTemplate());
            reportEditor.PropertyHeaders = new PropertyColumnHeaders("Collection", "Platform", "Operator", "Text");
            // Seeds one blank row with no platform and an empty collection, so IsValid fails until
            // the user fills both in.
            reportEditor.ConditionStatements = new List<IReportConditionStatement>
            {
                new BulletinConditionStatement(ConditionSelectionGroup.None, LogicalOperator.And, "",
                                        null,
                                        BulletinCondition.Contain, "")
            };
        }

        /// <summary>
        /// Runs as async void from the click handler and from RunReport. Errors are shown in a
        /// message box and do not reach the caller. The build button is re-enabled on both the
        /// success and error paths.
        /// </summary>
        private async void GenerateReport()
        {
            LogService.GetInstance().Info("Retrieving bulletins");
            if (reportEditor.ConditionStatements == null || reportEditor.ConditionStatements.Count == 0)
            {
                return;
            }

            try
            {
                // This assignment also clears the report's previous result.
                bulletinReport.CriteriaList = reportEditor.ConditionStatements;
                if (!bulletinReport.IsValid)
                {
                    MessageBox.Show(Properties.Resources.InvalidReportMessage, Properties.Resources.ErrorMessageTitle);
                    return;
                }
                btnBuildNewReport.IsEnabled = false;
                StatusMessageHelper.WriteMessage("Generating report ...");
                LogService.GetInstance().Info("Starting bulletin retrieval");
                // Generate blocks while it waits for its fetches, so it runs on the thread pool to
                // keep the UI thread responsive.
                BulletinReportResult result = await Task.Run<object>(() =>
                        {
                            return bulletinReport.Generate();
                        }) as BulletinReportResult;
                StatusMessageHelper.WriteMessage("");
                resultView.Report = bulletinReport; 
                // The no-result notice is shown only when the combined list is empty.
                if (result.Data.Count == 0)
                {
                    txtNoResult.Visibility = Visibility.Visible;
                }
                else
                {
                    txtNoResult.Visibility = Visibility.Hidden;
                }

            }
            catch (Exception e)
            {
                // The status line is cleared and the button is re-enabled before the message box
                // is shown.
                LogService.GetInstance().Error(e, "GenerateReport");
                StatusMessageHelper.WriteMessage("");
                btnBuildNewReport.IsEnabled = true;
                MessageBox.Show(e.Message, Properties.Resources.ErrorMessageTitle);
                return;
            }
            StatusMessageHelper.WriteMessage("");
            // On success the view moves to the second tab.
            tbcReportTab.SelectedIndex = 1;
            btnBuildNewReport.IsEnabled = true;
        }

        /// <summary>
        /// Only the type and Name of the given report are used. The criteria come from reading its
        /// saved file, and are then pushed into the editor and run.
        /// </summary>
        public void RunReport(IMIKReport report)
        {
            if (report.GetType() == typeof(BulletinReport))
            {
                // Load's return value is not checked; the criteria shown next are whatever the
                // report holds after the call.
                bulletinReport.Load(report.Name);
                // Reset collection name
                bulletinReport.CollectionName = "";
                reportEditor.ConditionStatements = bulletinReport.CriteriaList;
                GenerateReport();
            }
        }
        /// <summary>
        /// Loads the saved report the same way as RunReport, but opens the edit tab and hides the
        /// no-result notice without generating.
        /// </summary>
        public void EditReport(IMIKReport report)
        {
            if (report.GetType() == typeof(BulletinReport))
            {
                bulletinReport.Load(report.Name);
                // Reset collection name
                bulletinReport.CollectionName = "";
                reportEditor.ConditionStatements = bulletinReport.CriteriaList;
                editTab.IsSelected = true;
                txtNoResult.Visibility = Visibility.Hidden;
            }
        }

        #region Click handlers
        private void btnGenerateReport_Click(object sender, RoutedEventArgs args)
        {
            GenerateReport();
        }

        private void btnCreateCollection_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Before saving, the editor's latest statements are copied into the report if needed and
        /// checked again. The user is asked for a name when the report has none.
        /// </summary>
        private void btnSaveReport_Click(object sender, RoutedEventArgs e)
        {
            if (Report == null)
            {
                return;
            }

            // On a first failure, the criteria are copied from the editor and checked again. Only
            // the second check's failure is reported to the user.
            if (!Report.IsValid)
            {
                // The collectionName may not have been synchronized because the user didn't leave the description field.
                bulletinReport.CollectionName = "";
                bulletinReport.CriteriaList = reportEditor.ConditionStatements;
                if (!bulletinReport.IsValid)
                {
                    MessageBox.Show(Properties.Resources.InvalidReportMessage, Properties.Resources.ErrorMessageTitle);
                    return;
                }
            }

            string reportName = Report.Name;
            if (String.IsNullOrEmpty(reportName))
            {
                // Ask user for a name if the report name is not valid
                reportName = Microsoft.VisualBasic.Interaction.InputBox("Enter report name\n\nReport name should not be empty", "Save Report", "");
            }

            if (String.IsNullOrEmpty(reportName))
            {
                return;
            }

            // SaveReport is raised only after a successful save, and it receives the name that was
            // used.
            if (Report.Save(reportName))
            {
                MessageBox.Show(Properties.Resources.ReportSaveSuccessMessage, Properties.Resources.SuccessMessageTitle);
                if (SaveReport != null)
                {
                    SaveReport(reportName);
                }
            }
            else
            {
                MessageBox.Show(Properties.Resources.ReportSaveFailMessage, Properties.Resources.ErrorMessageTitle);
            }
        }

        private void btnViewSavedReports_Click(object sender, RoutedEventArgs e)
        {
            if (ViewSavedReport != null)
            {
                ViewSavedReport();
            }
        }

        /// <summary>
        /// Gives the result view the reset report, whose result was cleared when its criteria were
        /// replaced.
        /// </summary>
        private void btnBuildNewReport_Click(object sender, RoutedEventArgs e)
        {
            ResetReport();
            resultView.Report = bulletinReport;
            txtNoResult.Visibility = Visibility.Hidden;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// The editor is reset first, so the criteria copied into the report are the editor's fresh
        /// defaults. That copy clears the old result, and the name is then cleared as well.
        /// </summary>
        private void ResetReport()
        {
            reportEditor.Reset();
            bulletinReport.CriteriaList = reportEditor.ConditionStatements;
            bulletinReport.ResetName();
            txtNoResult.Visibility = Visibility.Hidden;
        }
        #endregion
    }
}
