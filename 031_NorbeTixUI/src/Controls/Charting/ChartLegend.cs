/*
 * Provides a legend control that holds a collection of label and color entries, with its look
 * supplied through the theme style key set in the constructor. Both classes raise PropertyChanged
 * whenever a property is assigned so bindings pick up the new values.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls.Charting
{
    public class ChartLegend : Control, INotifyPropertyChanged
    {
        private ObservableCollection<ChartLegendItem> legendItems;

        public ChartLegend()
        {
            // Starts with an empty collection so bindings have a list before any entries arrive;
            // replacing the collection raises LegendItems, while adding to it relies on the
            // collection's own change events.
            this.LegendItems = new ObservableCollection<ChartLegendItem>();
            ThemeManager.SetStyleKey(this, "Charts.ChartLegend");
        }

        public ObservableCollection<ChartLegendItem> LegendItems
        {
            get
            {
                return this.legendItems;
            }
            set
            {
                this.legendItems = value; 
                this.OnPropertyChanged("LegendItems");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// One legend entry pairing a label with a color; each setter raises its change even when the
    /// value is the same.
    /// </summary>
    public class ChartLegendItem : INotifyPropertyChanged
    {
        private string label;
        private DesignerColor color;

        public string Label
        {
            get
            {
                return this.label;
            }
            set
            {
                this.label = value;
                this.OnPropertyChanged("Label");
            }
        }
        public DesignerColor Color
        {
            get 
            {
                return this.color;
            }
            set
            {
                this.color = value;
                this.OnPropertyChanged("Color");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
