// The report pages' criteria editor: a grid of condition statements, one row each, whose four columns
// show the headers and cell templates the page hands in. Also the template and header holders.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.Server.LANRAVAN.Report
{
    public class PropertyDataTemplates
    {
        public PropertyDataTemplates(DataTemplate first, DataTemplate second, DataTemplate third, DataTemplate fourth)
        {
            Templates = new[] { first, second, third, fourth };
        }

        public DataTemplate[] Templates { get; }
    }

    public class PropertyColumnHeaders
    {
        public PropertyColumnHeaders(string first, string second, string third, string fourth)
        {
            Headers = new[] { first, second, third, fourth };
        }

        public string[] Headers { get; }
    }

    public class ReportConditionStatementEditor : UserControl
    {
        private readonly DataGrid grid = new DataGrid { AutoGenerateColumns = false, CanUserAddRows = false };
        private List<IReportConditionStatement> conditionStatements = new List<IReportConditionStatement>();
        private PropertyDataTemplates propertyTemplates;
        private PropertyColumnHeaders propertyHeaders;

        public ReportConditionStatementEditor()
        {
            Content = grid;
        }

        public List<IReportConditionStatement> ConditionStatements
        {
            get { return conditionStatements; }
            set
            {
                conditionStatements = value;
                grid.ItemsSource = value;
            }
        }

        public PropertyDataTemplates PropertyTemplates
        {
            get { return propertyTemplates; }
            set
            {
                propertyTemplates = value;
                ShowColumns();
            }
        }

        public PropertyColumnHeaders PropertyHeaders
        {
            get { return propertyHeaders; }
            set
            {
                propertyHeaders = value;
                ShowColumns();
            }
        }

        public void Reset()
        {
            ConditionStatements = new List<IReportConditionStatement>();
        }

        private void ShowColumns()
        {
            grid.Columns.Clear();
            for (int i = 0; propertyTemplates != null && i < propertyTemplates.Templates.Length; i++)
            {
                grid.Columns.Add(new DataGridTemplateColumn { Header = propertyHeaders?.Headers[i], CellTemplate = propertyTemplates.Templates[i] });
            }
        }
    }
}
