// The dialogs that reorder an ordered-list setting of BCUAdvancedView (boot order, preboot Wi-Fi priority): the items
// move up and down, and OK hands the new order to OrderedListUpdated.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using com.hp.dfm.biosalias;
using IXVEVO.Server.LANRAVAN.BCU.UI.Entities;

namespace IXVEVO.Server.LANRAVAN.BCU.UI
{
    public class PopupOrderedList : Window
    {
        private readonly ListBox _listBox = new ListBox();

        /// <summary>Raised on OK with the items in their new order.</summary>
        public event Action<List<string>> OrderedListUpdated;

        protected PopupOrderedList(List<string> orderedList, string title, Func<string, string> itemLabel)
        {
            Title = title;
            Width = 400;
            Height = 360;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            foreach (string item in orderedList)
            {
                _listBox.Items.Add(new ListBoxItem { Content = itemLabel(item), Tag = item });
            }

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(4) };
            buttons.Children.Add(CreateButton("Up", (s, e) => MoveSelected(-1)));
            buttons.Children.Add(CreateButton("Down", (s, e) => MoveSelected(1)));
            buttons.Children.Add(CreateButton("OK", (s, e) =>
            {
                OrderedListUpdated?.Invoke(_listBox.Items.Cast<ListBoxItem>().Select(i => (string)i.Tag).ToList());
                DialogResult = true;
            }));
            buttons.Children.Add(CreateButton("Cancel", (s, e) => DialogResult = false));

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(_listBox);
            Content = panel;
        }

        private static Button CreateButton(string content, RoutedEventHandler click)
        {
            Button button = new Button { Content = content, MinWidth = 60, Margin = new Thickness(4, 0, 0, 0) };
            button.Click += click;
            return button;
        }

        private void MoveSelected(int offset)
        {
            int index = _listBox.SelectedIndex;
            if (index < 0 || index + offset < 0 || index + offset >= _listBox.Items.Count)
                return;

            object item = _listBox.Items[index];
            _listBox.Items.RemoveAt(index);
            _listBox.Items.Insert(index + offset, item);
            _listBox.SelectedIndex = index + offset;
        }
    }

    /// <summary>The boot order: the boot devices as they are named.</summary>
    public class PopupBootOrder : PopupOrderedList
    {
        public PopupBootOrder(List<string> orderedList)
            : base(orderedList, "Boot Order", item => item)
        {
        }
    }

    /// <summary>The preboot Wi-Fi auto-connection priority: each profile shown with the value of its alias, where one is set.</summary>
    public class PopupPrebootWifiPriorityList : PopupOrderedList
    {
        public PopupPrebootWifiPriorityList(List<string> orderedList, CollectionOf<BcuSetting> aliasSettings)
            : base(orderedList, "Preboot Wi-Fi Auto-Connection Priority", item => ProfileLabel(item, aliasSettings))
        {
        }

        private static string ProfileLabel(string item, CollectionOf<BcuSetting> aliasSettings)
        {
            string profile = aliasSettings.FirstOrDefault(a => a.Name == item || a.SettingName == item)?.Settings[0].SelectedValue?.ToString();
            return string.IsNullOrEmpty(profile) ? item : item + " (" + profile + ")";
        }
    }
}
