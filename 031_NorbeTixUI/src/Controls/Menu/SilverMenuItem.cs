/*
 * Holds the data for one menu entry. Setting Label or Tag raises PropertyChanged every time, even
 * with an unchanged value, so bound views refresh.
 */
using System;
using System.ComponentModel;

namespace NorbeTix.UI.Controls.Menu {
    public class SilverMenuItem : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Format for the overflow indicator's text; {0} takes a count, so 3 gives "More (3)".
        /// </summary>
        public const string MoreItemsFormatter = "More ({0})";
        string label;
        object tag;
        public string Id { get; set; }
        //wires item menu handler
        public Action<SilverMenuItem> ItemAction { get; set; }
      
        public IContextMenuItemsLoader ItemsLoader { get; set; }

        public string Label {
            get { return label; }
            set {
                label = value;
                OnPropertyChanged("Label");
            }
        }
        public object Tag {
            get { return tag; }
            set {
                tag = value;
                OnPropertyChanged("Tag");
            }
        }

        void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
