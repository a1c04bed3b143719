/*
 * Holds one chart data point: a label, a value, an optional matrix intersection and format, and
 * whether it can be navigated. Only the value can change after construction, through UpdateValue,
 * which raises PropertyChanged so bound views refresh.
 */
using System.ComponentModel;
using TorveNor.Design.Report.Matrix;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls.Charting
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class AggregatedDataItem : INotifyPropertyChanged
	{
		public IntersectionData Intersection { get; private set; }
		public string Label { get; private set; }
		public object Value { get; private set; }
		public bool Navigable { get; private set; }
		public string Format { get; private set; }

		public DesignerColor Color { get; set; }

		public bool UseCustomColor { get; set; }

		public AggregatedDataItem(string label, object value, bool navigable)
		{
			this.Label = label;
			this.Value = value;
			this.Navigable = navigable;
		}

		public AggregatedDataItem(IntersectionData intersection, string label, object value, string format, bool navigable)
			: this(label, value, navigable)
		{
			this.Intersection = intersection;
			this.Format = format;
		}

		internal void UpdateValue(object newValue)
		{
			// Compares by reference, so a boxed number that is equal in value but a different
			// object still counts as a change.
			if (this.Value == newValue)
				return;
			this.Value = newValue;
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs("Value"));
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
