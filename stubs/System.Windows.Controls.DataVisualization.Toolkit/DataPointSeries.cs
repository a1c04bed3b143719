// Stand-in for the Silverlight Toolkit's data point series: a Canvas that makes a data point for each item and places it as a column, bar, line, area, scatter, bubble or pie point
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls.DataVisualization.Charting
{
	public abstract class DataPointSeries : Canvas, ISeries
	{
		private IEnumerable itemsSource;
		private readonly List<DataPoint> points = new List<DataPoint>();
		private object selectedItem;

		protected DataPointSeries()
		{
			Background = Brushes.Transparent;
			SizeChanged += (s, e) => PlaceDataPoints(points, RenderSize);
		}

		private Binding independentValueBinding, dependentValueBinding;
		private Style dataPointStyle;

		/// <summary>
		/// The points are made once the series is in a chart, and made again when a binding, the style or
		/// the items change there.
		/// </summary>
		public Binding IndependentValueBinding
		{
			get { return independentValueBinding; }
			set { independentValueBinding = value; UpdateIfInChart(); }
		}

		public Binding DependentValueBinding
		{
			get { return dependentValueBinding; }
			set { dependentValueBinding = value; UpdateIfInChart(); }
		}

		public Style DataPointStyle
		{
			get { return dataPointStyle; }
			set { dataPointStyle = value; UpdateIfInChart(); }
		}

		public object Title
		{
			get { return LegendItem.Content; }
			set { LegendItem.Content = value; }
		}

		public bool IsSelectionEnabled { get; set; }
		public TimeSpan TransitionDuration { get; set; }

		public event SelectionChangedEventHandler SelectionChanged;

		public IEnumerable ItemsSource
		{
			get { return itemsSource; }
			set { itemsSource = value; UpdateIfInChart(); }
		}

		/// <summary>The data points of the items now shown.</summary>
		protected IEnumerable<DataPoint> ActiveDataPoints => points;

		internal int DataPointCount => points.Count;

		/// <summary>The series' entry in a legend, showing its title.</summary>
		protected LegendItem LegendItem { get; } = new LegendItem();

		protected virtual void OnBeforeUpdateDataPoints()
		{
		}

		protected virtual void OnAfterUpdateDataPoints()
		{
		}

		protected abstract DataPoint CreateDataPoint();

		/// <summary>Places (and sizes) the data points, and any shape that joins them, in the series' area.</summary>
		protected abstract void PlaceDataPoints(IList<DataPoint> dataPoints, Size size);

		/// <summary>A data point per item, its values read through the series' bindings from the item as its data context.</summary>
		private void UpdateIfInChart()
		{
			if (VisualTreeHelper.GetParent(this) != null)
				UpdateDataPoints();
		}

		protected override void OnVisualParentChanged(DependencyObject oldParent)
		{
			base.OnVisualParentChanged(oldParent);
			UpdateIfInChart();
		}

		private void UpdateDataPoints()
		{
			Children.Clear();
			points.Clear();
			if (itemsSource == null)
				return;
			foreach (var item in itemsSource.Cast<object>())
			{
				var point = CreateDataPoint();
				point.DataContext = item;
				if (DataPointStyle != null && DataPointStyle.TargetType.IsInstanceOfType(point))
					point.Style = DataPointStyle;
				if (IndependentValueBinding != null)
					point.SetBinding(DataPoint.IndependentValueProperty, IndependentValueBinding);
				if (DependentValueBinding != null)
					point.SetBinding(DataPoint.DependentValueProperty, DependentValueBinding);
				point.MouseLeftButtonDown += OnDataPointMouseLeftButtonDown;
				points.Add(point);
			}
			AddJoiningShape();
			foreach (var point in points)
				Children.Add(point);
			OnBeforeUpdateDataPoints();
			PlaceDataPoints(points, RenderSize);
			OnAfterUpdateDataPoints();
		}

		/// <summary>A line or area series adds the shape through its points before them.</summary>
		internal virtual void AddJoiningShape()
		{
		}

		private void OnDataPointMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var item = ((DataPoint)sender).DataContext;
			if (!IsSelectionEnabled || Equals(item, selectedItem))
				return;
			var removed = selectedItem == null ? new object[0] : new[] { selectedItem };
			selectedItem = item;
			foreach (var point in points)
				point.IsSelected = Equals(point.DataContext, item);
			SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(Selector.SelectionChangedEvent, removed, new[] { item }));
		}

		internal static double Value(DataPoint point)
		{
			try { return point.DependentValue == null ? 0 : Convert.ToDouble(point.DependentValue, Globalization.CultureInfo.InvariantCulture); }
			catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException) { return 0; }
		}

		/// <summary>The value range over the points, always holding zero.</summary>
		internal static (double Min, double Max) Range(IList<DataPoint> dataPoints)
		{
			double min = Math.Min(0, dataPoints.Select(Value).DefaultIfEmpty(0).Min());
			double max = Math.Max(0, dataPoints.Select(Value).DefaultIfEmpty(0).Max());
			return (min, max > min ? max : min + 1);
		}

		internal static void Place(UIElement element, double left, double top, double width, double height)
		{
			var fe = (FrameworkElement)element;
			fe.Width = Math.Max(0, width);
			fe.Height = Math.Max(0, height);
			SetLeft(element, left);
			SetTop(element, top);
		}
	}

	/// <summary>Vertical columns, one per item, from zero to the value.</summary>
	public class ColumnSeries : DataPointSeries
	{
		protected override DataPoint CreateDataPoint() => new ColumnDataPoint();

		protected override void PlaceDataPoints(IList<DataPoint> dataPoints, Size size)
		{
			var (min, max) = Range(dataPoints);
			double band = dataPoints.Count == 0 ? 0 : size.Width / dataPoints.Count;
			double Y(double v) => size.Height - (v - min) / (max - min) * size.Height;
			for (int i = 0; i < dataPoints.Count; i++)
			{
				double v = Value(dataPoints[i]);
				Place(dataPoints[i], band * i + band * 0.1, Math.Min(Y(v), Y(0)), band * 0.8, Math.Abs(Y(v) - Y(0)));
			}
		}
	}

	/// <summary>Horizontal bars, one per item, from zero to the value.</summary>
	public class BarSeries : DataPointSeries
	{
		protected override DataPoint CreateDataPoint() => new BarDataPoint();

		protected override void PlaceDataPoints(IList<DataPoint> dataPoints, Size size)
		{
			var (min, max) = Range(dataPoints);
			double band = dataPoints.Count == 0 ? 0 : size.Height / dataPoints.Count;
			double X(double v) => (v - min) / (max - min) * size.Width;
			for (int i = 0; i < dataPoints.Count; i++)
			{
				double v = Value(dataPoints[i]);
				Place(dataPoints[i], Math.Min(X(v), X(0)), band * i + band * 0.1, Math.Abs(X(v) - X(0)), band * 0.8);
			}
		}
	}

	/// <summary>Points at their values, one per item along the category axis.</summary>
	public class ScatterSeries : DataPointSeries
	{
		protected override DataPoint CreateDataPoint() => new ScatterDataPoint();

		protected virtual double PointSize(DataPoint point, double max) => 8;

		protected override void PlaceDataPoints(IList<DataPoint> dataPoints, Size size)
		{
			var (min, max) = Range(dataPoints);
			double band = dataPoints.Count == 0 ? 0 : size.Width / dataPoints.Count;
			var centres = new PointCollection();
			for (int i = 0; i < dataPoints.Count; i++)
			{
				var centre = new Point(band * i + band / 2, size.Height - (Value(dataPoints[i]) - min) / (max - min) * size.Height);
				double d = PointSize(dataPoints[i], Math.Max(Math.Abs(min), Math.Abs(max)));
				Place(dataPoints[i], centre.X - d / 2, centre.Y - d / 2, d, d);
				centres.Add(centre);
			}
			PlaceJoiningShape(centres, size.Height - (0 - min) / (max - min) * size.Height);
		}

		internal virtual void PlaceJoiningShape(PointCollection centres, double zero)
		{
		}
	}

	/// <summary>Scatter points whose size follows the value.</summary>
	public class BubbleSeries : ScatterSeries
	{
		protected override DataPoint CreateDataPoint() => new BubbleDataPoint();

		protected override double PointSize(DataPoint point, double max) => 8 + 32 * Math.Abs(Value(point)) / max;
	}

	/// <summary>Points joined by a polyline.</summary>
	public class LineSeries : ScatterSeries
	{
		private readonly Polyline polyline = new Polyline { Stroke = Brushes.SteelBlue, StrokeThickness = 2 };

		public Style PolylineStyle { get; set; }

		protected override DataPoint CreateDataPoint() => new LineDataPoint();

		internal override void AddJoiningShape()
		{
			if (PolylineStyle != null)
				polyline.Style = PolylineStyle;
			Children.Add(polyline);
		}

		internal override void PlaceJoiningShape(PointCollection centres, double zero) => polyline.Points = centres;
	}

	/// <summary>Points joined by a filled area down to zero.</summary>
	public class AreaSeries : ScatterSeries
	{
		private readonly Polygon area = new Polygon { Fill = Brushes.SteelBlue, Opacity = 0.75 };

		protected override DataPoint CreateDataPoint() => new AreaDataPoint();

		internal override void AddJoiningShape() => Children.Add(area);

		internal override void PlaceJoiningShape(PointCollection centres, double zero)
		{
			var points = new PointCollection(centres);
			if (centres.Count > 0)
			{
				points.Add(new Point(centres[centres.Count - 1].X, zero));
				points.Add(new Point(centres[0].X, zero));
				var first = ActiveDataPoints.FirstOrDefault();
				if (first?.Background != null)
					area.Fill = first.Background;
			}
			area.Points = points;
		}
	}

	/// <summary>A pie: each positive value a slice of the circle in proportion to the total.</summary>
	public class PieSeries : DataPointSeries
	{
		private static readonly Brush[] Palette = { Brushes.SteelBlue, Brushes.Orange, Brushes.SeaGreen, Brushes.IndianRed, Brushes.MediumPurple, Brushes.Goldenrod };

		protected override DataPoint CreateDataPoint() => new PieDataPoint { Background = Palette[DataPointCount % Palette.Length] };

		protected override void PlaceDataPoints(IList<DataPoint> dataPoints, Size size)
		{
			var centre = new Point(size.Width / 2, size.Height / 2);
			double r = Math.Max(0, Math.Min(size.Width, size.Height) / 2 - 5);
			double total = dataPoints.Select(Value).Where(v => v > 0).Sum();
			double angle = -Math.PI / 2;
			foreach (PieDataPoint point in dataPoints)
			{
				double sweep = total > 0 ? 2 * Math.PI * Math.Max(0, Value(point)) / total : 0;
				Point At(double a) => new Point(centre.X + r * Math.Cos(a), centre.Y + r * Math.Sin(a));
				var figure = new PathFigure { StartPoint = centre, IsClosed = true };
				figure.Segments.Add(new LineSegment(At(angle), true));
				figure.Segments.Add(new ArcSegment(At(angle + sweep - 1e-6), new Size(r, r), 0, sweep > Math.PI, SweepDirection.Clockwise, true));
				point.Geometry = sweep > 0 ? new PathGeometry(new[] { figure }) : Geometry.Empty;
				Place(point, 0, 0, size.Width, size.Height);
				angle += sweep;
			}
		}
	}
}
