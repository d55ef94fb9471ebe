// The bulletin report's result view: the generated report's advisories, one row each, and the
// bulletin criteria's cell templates for the criteria editor.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace IXVEVO.Server.LANRAVAN.Report
{
    public class BulletinResultView : UserControl, IReportView
    {
        private readonly DataGrid grid = new DataGrid { IsReadOnly = true };

        public BulletinResultView()
        {
            Content = grid;
        }

        public IMIKReport Report
        {
            set { grid.ItemsSource = (value?.ResultObject as BulletinReportResult)?.Data; }
        }
    }

    public static class BulletinDataTemplateHelper
    {
        public static DataTemplate GetCollectionDataTemplate()
        {
            return Template(typeof(TextBox), TextBox.TextProperty, "DeviceCollection");
        }

        public static DataTemplate GetPlatformTemplate()
        {
            return Template(typeof(TextBlock), TextBlock.TextProperty, "Platform");
        }

        public static DataTemplate GetConditionTemplate()
        {
            DataTemplate template = Template(typeof(ComboBox), ComboBox.SelectedItemProperty, "Condition");
            template.VisualTree.SetValue(ComboBox.ItemsSourceProperty, Enum.GetValues(typeof(BulletinCondition)));
            return template;
        }

        public static DataTemplate GetTextValueTemplate()
        {
            return Template(typeof(TextBox), TextBox.TextProperty, "Text");
        }

        private static DataTemplate Template(Type control, DependencyProperty property, string path)
        {
            FrameworkElementFactory factory = new FrameworkElementFactory(control);
            factory.SetBinding(property, new Binding(path) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            return new DataTemplate { VisualTree = factory };
        }
    }
}
