/*
 * One feature switch on the WorkWise page: its dictionary key (TagValue), its display name, its group
 * (Category), whether it is on (Enabled) and whether its group is on (HeaderEnabled). Changes are
 * announced so the page's bindings follow them.
 */
using System.ComponentModel;

namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.WorkWise
{
    public class PropertyItemsWorkWise : INotifyPropertyChanged
    {
        private bool enabled;
        private bool headerEnabled;

        public event PropertyChangedEventHandler PropertyChanged;

        public PropertyItemsWorkWise(string tagValue, string name, string category, bool enabled, bool headerEnabled)
        {
            TagValue = tagValue;
            Name = name;
            Category = category;
            this.enabled = enabled;
            this.headerEnabled = headerEnabled;
        }

        public string TagValue { get; }

        public string Name { get; }

        public string Category { get; }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Enabled")); }
        }

        public bool HeaderEnabled
        {
            get { return headerEnabled; }
            set { headerEnabled = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HeaderEnabled")); }
        }
    }
}
