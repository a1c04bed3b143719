using TorveNor.Design.Report.Matrix;
using NorbeTix.UI.Utilities;
using Newtonsoft.Json;
using System.ComponentModel;

namespace TorveNor.Design.Report.Chart
{
    /// <summary>
    /// A matrix intersection data wrapper, allows notifications on incremental reports.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    public sealed class AggregatedDataItem : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Wraps one matrix intersection with the label, value and format shown for it on a chart.
        /// </summary>
        public IntersectionData Intersection { get; set; }

        public string Label { get; private set; }

        public object Value { get; private set; }

        public bool Navigable { get; private set; }

        public string Format { get; private set; }

        public DesignerColor Color { get; set; } //used for set chart colors for slices.

        public bool UseCustomColor { get; set; }

        public string[] Path { get; set; } // the path once part of a flattened data (like on a chart that had navigation which is then flattened with the drill feature)

        /// <summary>
        /// Constructor for the DataIntersection that does not accept Intersection data
        /// </summary>
		public AggregatedDataItem(string label, object value, bool navigable)
        {
            // Intersection and Format stay null when an item is built through this constructor.
            Label = label;
            Value = value;
            Navigable = navigable;
        }

        /// <summary>
        /// Label, value and navigability are set by the shorter constructor first, then the
        /// intersection and format.
        /// </summary>
        public AggregatedDataItem(IntersectionData intersection, string label, object value, string format, bool navigable )
            : this( label, value, navigable )
        {
            Intersection = intersection;
            Format = format;
        }

        /// <summary>
        /// PropertyChanged is raised only when the value differs. The test compares references, so
        /// an equal number boxed again still counts as a change and raises the event.
        /// </summary>
        internal void UpdateValue(object newValue)
        {
            if (Value == newValue)
            {
                return;
            }

            Value = newValue;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Value"));
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
