/*
 * Models a named color rule, keyed by a rule id, that holds foreground and background colors for
 * the normal and selected states. Each property setter stores its value and then raises
 * PropertyChanged with that property's name, so bound views can read the new value.
 */
using TorveNor.ServiceLayer.Utilities;
using System.ComponentModel;
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Report
{
    public class ReportColorRule : INotifyPropertyChanged
    {
        private string name;

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                // The event fires on every set, even when the new value equals the old one,
                // because no comparison is made first.
                this.OnPropertyChanged("Name");
            }
        }
        private string ruleId;

        public string RuleId
        {
            get { return ruleId; }
            set
            {
                ruleId = value;
                // The string passed must match the property name exactly; renaming a property
                // without updating it leaves bound views stale.
                this.OnPropertyChanged("RuleId");
            }
        }
        private DesignerColor foreground;

        public DesignerColor Foreground
        {
            get { return foreground; }
            set
            {
                foreground = value;
                this.OnPropertyChanged("Foreground");
            }
        }
        private DesignerColor background;

        public DesignerColor Background
        {
            get { return background; }
            set
            {
                background = value;
                this.OnPropertyChanged("Background");
            }
        }
        private DesignerColor selectedForeground;

        public DesignerColor SelectedForeground
        {
            get { return selectedForeground; }
            set
            {
                selectedForeground = value;
                this.OnPropertyChanged("SelectedForeground");
            }
        }
        private DesignerColor selectedBackground;

        public DesignerColor SelectedBackground
        {
            get { return selectedBackground; }
            set
            {
                selectedBackground = value;
                this.OnPropertyChanged("SelectedBackground");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // PropertyChanged is null while no handler is subscribed, so raising it unchecked
            // would throw NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
