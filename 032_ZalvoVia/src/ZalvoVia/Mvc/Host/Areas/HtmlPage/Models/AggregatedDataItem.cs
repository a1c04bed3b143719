/*
 * Represents one aggregated value for display, with a label, a navigable flag and optionally an
 * intersection and a format string. Label, Value, Navigable and Format can be set only through the
 * constructors. After construction Value changes only through UpdateValue, which raises
 * PropertyChanged for "Value" so bound views can refresh.
 */
using System.ComponentModel;
using TorveNor.Design.Report.Matrix;
using NorbeTix.UI.Utilities;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    /// <summary>
    /// Data item provided for all-new Browser implementation.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class AggregatedDataItem : INotifyPropertyChanged
    {
        public IntersectionData Intersection { get; set; }
        public string Label { get; private set; }
        public object Value { get; private set; }
        public bool Navigable { get; private set; }
        public string Format { get; private set; }
        public DesignerColor Color { get; set; }
        public bool UseCustomColor { get; set; }

        public string[] Path { get; set; }

        public AggregatedDataItem(string label, object value, bool navigable)
        {
            Label = label;
            Value = value;
            Navigable = navigable;
        }

        public AggregatedDataItem(IntersectionData intersection, string label, object value, string format, bool navigable)
            : this(label, value, navigable)
        {
            Intersection = intersection;
            Format = format;
        }

        internal void UpdateValue(object newValue)
        {
            // The == here compares object references, so two separately boxed numbers with the
            // same value count as different. For example, boxed 5 against another boxed 5 still
            // stores the new value and raises the event.
            if (Value == newValue) return;
            Value = newValue;
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("Value"));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
