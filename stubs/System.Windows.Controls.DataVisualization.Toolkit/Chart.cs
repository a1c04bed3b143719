// Stand-in for the Silverlight Toolkit's Chart: a Grid that shows its series one over the other
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace System.Windows.Controls.DataVisualization.Charting
{
	/// <summary>A series of a chart.</summary>
	public interface ISeries
	{
	}

	public class Chart : Grid
	{
		public Chart()
		{
			Series.CollectionChanged += OnSeriesChanged;
		}

		public ObservableCollection<ISeries> Series { get; } = new ObservableCollection<ISeries>();

		private void OnSeriesChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			Children.Clear();
			foreach (var series in Series)
			{
				if (series is UIElement element)
					Children.Add(element);
			}
		}
	}

	/// <summary>The legend entry of a series.</summary>
	public class LegendItem : ContentControl
	{
	}
}
