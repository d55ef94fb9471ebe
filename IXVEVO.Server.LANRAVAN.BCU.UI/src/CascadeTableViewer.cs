// The dialog of BCUAdvancedView's cascade image: for each value of a setting, the settings it sets and to what.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SettingDefinition = com.hp.dfm.biosalias.AliasSetting.SettingDefinition;

namespace IXVEVO.Server.LANRAVAN.BCU.UI
{
    public class CascadeTableViewer : Window
    {
        private readonly DataGrid _table = new DataGrid { IsReadOnly = true };

        public CascadeTableViewer()
        {
            Width = 600;
            Height = 300;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Content = _table;
        }

        /// <summary>The setting whose cascades the table lists.</summary>
        public SettingDefinition CascadeSetting
        {
            set
            {
                _table.ItemsSource = value.Values.Where(v => v.Cascade != null)
                    .SelectMany(v => v.Cascade.Select(tie => new
                    {
                        Value = v.Label,
                        Setting = CascadeHelper.GetSettingLabelString(tie.Item1),
                        NewValue = tie.Item2,
                        Extraction = tie.Item3
                    }))
                    .ToList();
            }
        }
    }
}
