// Stand-in for ComponentOne's chart data model: the chart's series, their items and bindings, axes and data points
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.Silverlight.Chart")]

namespace C1.Silverlight.Chart
{
	public enum ChartType { AreaLine, Bar, BarStacked, Bubble, Column, Line, Point, Pie, Doughnut }

	public enum Marker { None, Dot, Square }

	public enum LabelAlignment { MiddleCenter }

	/// <summary>An axis: fixed bounds when AutoMin / AutoMax are off, and the angle of its labels.</summary>
	public class Axis
	{
		public bool AutoMin { get; set; } = true;
		public double Min { get; set; }
		public bool AutoMax { get; set; } = true;
		public double Max { get; set; }
		public double AnnoAngle { get; set; }
	}

	public class ChartView
	{
		public Axis AxisX { get; } = new Axis();
		public Axis AxisY { get; } = new Axis();
	}

	/// <summary>The chart's series and the names of their items (the category labels).</summary>
	public class ChartData
	{
		public ObservableCollection<DataSeries> Children { get; } = new ObservableCollection<DataSeries>();
		public IEnumerable ItemNames { get; set; }
	}

	/// <summary>One point of a series: the item it was read from, its name and value.</summary>
	public class DataPoint
	{
		public object DataObject { get; internal set; }
		public string Name { get; internal set; }
		public double Value { get; internal set; }
		public int PointIndex { get; internal set; }
		public int SeriesIndex { get; internal set; }
	}

	/// <summary>A series: its items, the binding that reads each item's value, and how it is drawn.</summary>
	public class DataSeries
	{
		public string Name { get; set; }
		public IEnumerable ItemsSource { get; set; }
		public Binding ValueBinding { get; set; }
		public DataTemplate PointTooltipTemplate { get; set; }
		public DataTemplate PointLabelTemplate { get; set; }
		public Marker SymbolMarker { get; set; } = Marker.Dot;
		public Size SymbolSize { get; set; } = new Size(7, 7);
		public double SymbolStrokeThickness { get; set; } = 1;
		public Brush SymbolStroke { get; set; }
		public Brush SymbolFill { get; set; }
		public double ConnectionStrokeThickness { get; set; } = 1;
		public Brush ConnectionStroke { get; set; }
		public Brush ConnectionFill { get; set; }

		/// <summary>Raised by each plot element of the series when it enters / leaves the visual tree.</summary>
		public event EventHandler PlotElementLoaded;
		public event EventHandler PlotElementUnloaded;

		internal void RaiseLoaded(PlotElement element) => PlotElementLoaded?.Invoke(element, EventArgs.Empty);
		internal void RaiseUnloaded(PlotElement element) => PlotElementUnloaded?.Invoke(element, EventArgs.Empty);

		/// <summary>Reads a binding's value from an item, as WPF's binding engine resolves it.</summary>
		internal static object Read(Binding binding, object item)
		{
			if (binding == null || item == null)
				return null;
			var probe = new BindingProbe();
			BindingOperations.SetBinding(probe, BindingProbe.ValueProperty, new Binding { Path = binding.Path, Source = item, Converter = binding.Converter, ConverterParameter = binding.ConverterParameter });
			return probe.GetValue(BindingProbe.ValueProperty);
		}

		internal static double ToDouble(object value)
		{
			try { return value == null ? double.NaN : Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture); }
			catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException) { return double.NaN; }
		}

		private class BindingProbe : DependencyObject
		{
			public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(BindingProbe));
		}
	}

	/// <summary>A series whose points are bubbles, sized by a second binding.</summary>
	public class BubbleSeries : DataSeries
	{
		public Binding SizeValueBinding { get; set; }
	}
}
