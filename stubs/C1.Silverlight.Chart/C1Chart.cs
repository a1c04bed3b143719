// Stand-in for ComponentOne's C1Chart and C1ChartLegend: a Canvas that draws its data series as WPF shapes, and the legend of its series
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace C1.Silverlight.Chart
{
	/// <summary>
	/// Draws a chart onto a Canvas by throwing away and recreating all its shapes whenever Data,
	/// ChartType, CustomPalette or the size changes. It then raises DataChanged so that a
	/// C1ChartLegend rebuilds its entries. Each series' items are read into DataPoints through the
	/// value binding. Pie and doughnut types draw slices. The other types draw bars, lines, areas
	/// or symbols over a category axis and a value axis.
	/// </summary>
	public class C1Chart : Canvas
	{
		private const double Margin = 30;
		private static readonly Brush[] DefaultPalette = { Brushes.SteelBlue, Brushes.Orange, Brushes.SeaGreen, Brushes.IndianRed, Brushes.MediumPurple, Brushes.Goldenrod };
		private ChartData data;
		private IEnumerable<Brush> customPalette;
		private ChartType chartType = ChartType.Column;

		public C1Chart()
		{
			ClipToBounds = true;
			SizeChanged += (s, e) => Rebuild();
		}

		public ChartView View { get; } = new ChartView();

		public ChartType ChartType
		{
			get { return chartType; }
			set { chartType = value; Rebuild(); }
		}

		public ChartData Data
		{
			get { return data; }
			set { data = value; Rebuild(); }
		}

		public IEnumerable<Brush> CustomPalette
		{
			get { return customPalette; }
			set { customPalette = value?.ToList(); Rebuild(); }
		}

		/// <summary>Raised after the chart has drawn new data, for its legend.</summary>
		internal event EventHandler DataChanged;

		internal bool IsPie => chartType == ChartType.Pie || chartType == ChartType.Doughnut;

		internal Brush PaletteBrush(int index)
		{
			var palette = customPalette != null && customPalette.Any() ? customPalette.ToList() : DefaultPalette.ToList();
			return palette[index % palette.Count];
		}

		internal List<string> ItemNames => data?.ItemNames?.Cast<object>().Select(n => Convert.ToString(n)).ToList() ?? new List<string>();

		/// <summary>The brush a series is drawn with (its own line, area or symbol brush, else the palette's).</summary>
		internal Brush SeriesBrush(DataSeries series, int index) => series.ConnectionFill ?? series.ConnectionStroke ?? series.SymbolFill ?? PaletteBrush(index);

		private void Rebuild()
		{
			Children.Clear();
			if (data != null && ActualWidth > 0 && ActualHeight > 0)
			{
				var points = data.Children.Select((s, si) => (s.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>()).Select((item, i) => new DataPoint
				{
					DataObject = item,
					Name = i < ItemNames.Count ? ItemNames[i] : Convert.ToString(i + 1),
					Value = DataSeries.ToDouble(DataSeries.Read(s.ValueBinding, item)),
					PointIndex = i,
					SeriesIndex = si,
				}).ToList()).ToList();
				if (IsPie)
					DrawPie(points.FirstOrDefault() ?? new List<DataPoint>());
				else
					DrawXY(points);
			}
			DataChanged?.Invoke(this, EventArgs.Empty);
		}

		private void DrawPie(List<DataPoint> points)
		{
			var center = new Point(ActualWidth / 2, ActualHeight / 2);
			double radius = Math.Max(0, Math.Min(ActualWidth, ActualHeight) / 2 - 10);
			double inner = chartType == ChartType.Doughnut ? radius / 2 : 0;
			double total = points.Where(p => p.Value > 0).Sum(p => p.Value);
			double angle = -Math.PI / 2;
			foreach (var point in points.Where(p => p.Value > 0))
			{
				double sweep = total > 0 ? 2 * Math.PI * point.Value / total : 0;
				var slice = new PieSlice { Geometry = SliceGeometry(center, radius, inner, angle, sweep), MiddleAngle = angle + sweep / 2, Fill = PaletteBrush(point.PointIndex), Stroke = Brushes.White, StrokeThickness = 1 };
				Add(slice, point, data.Children[0], new Point(center.X + (radius + inner) / 2 * Math.Cos(angle + sweep / 2), center.Y + (radius + inner) / 2 * Math.Sin(angle + sweep / 2)));
				angle += sweep;
			}
		}

		private static Geometry SliceGeometry(Point c, double r, double inner, double start, double sweep)
		{
			if (sweep >= 2 * Math.PI - 1e-9)
				return inner > 0 ? new CombinedGeometry(GeometryCombineMode.Exclude, new EllipseGeometry(c, r, r), new EllipseGeometry(c, inner, inner)) : new EllipseGeometry(c, r, r);
			Point At(double rad, double a) => new Point(c.X + rad * Math.Cos(a), c.Y + rad * Math.Sin(a));
			bool large = sweep > Math.PI;
			var figure = new PathFigure { StartPoint = At(inner, start), IsClosed = true };
			figure.Segments.Add(new LineSegment(At(r, start), true));
			figure.Segments.Add(new ArcSegment(At(r, start + sweep), new Size(r, r), 0, large, SweepDirection.Clockwise, true));
			figure.Segments.Add(new LineSegment(At(inner, start + sweep), true));
			if (inner > 0)
				figure.Segments.Add(new ArcSegment(At(inner, start), new Size(inner, inner), 0, large, SweepDirection.Counterclockwise, true));
			return new PathGeometry(new[] { figure });
		}

		/// <summary>
		/// Columns, bars (side by side or stacked), lines, areas, points and bubbles over a category axis and
		/// a value axis (the horizontal one for bars).
		/// </summary>
		private void DrawXY(List<List<DataPoint>> points)
		{
			bool horizontal = chartType == ChartType.Bar || chartType == ChartType.BarStacked;
			bool stacked = chartType == ChartType.BarStacked;
			Axis valueAxis = horizontal ? View.AxisX : View.AxisY, categoryAxis = horizontal ? View.AxisY : View.AxisX;
			int count = points.Count == 0 ? 0 : points.Max(p => p.Count);
			if (count == 0)
				return;
			var values = stacked
				? Enumerable.Range(0, count).Select(i => points.Sum(p => i < p.Count && !double.IsNaN(p[i].Value) ? p[i].Value : 0)).ToList()
				: points.SelectMany(p => p.Select(d => d.Value)).Where(v => !double.IsNaN(v)).ToList();
			double min = valueAxis.AutoMin ? Math.Min(0, values.DefaultIfEmpty(0).Min()) : valueAxis.Min;
			double max = valueAxis.AutoMax ? Math.Max(min + 1, values.DefaultIfEmpty(1).Max()) : valueAxis.Max;
			if (max <= min)
				max = min + 1;

			var plot = new Rect(Margin, 5, Math.Max(1, ActualWidth - Margin - 5), Math.Max(1, ActualHeight - Margin - 5));
			double categoryLength = horizontal ? plot.Height : plot.Width, valueLength = horizontal ? plot.Width : plot.Height;
			double band = categoryLength / count;
			double Scale(double v) => (Math.Max(min, Math.Min(max, v)) - min) / (max - min) * valueLength;
			// a point's place: category position along the category axis, value along the value axis
			Point At(double category, double value) => horizontal ? new Point(plot.Left + Scale(value), plot.Top + category) : new Point(plot.Left + category, plot.Bottom - Scale(value));

			// Only two bare axis lines and the category labels are drawn. Unlike ComponentOne's
			// C1Chart, there are no value-axis labels, tick marks or gridlines.
			Children.Add(new Line { X1 = plot.Left, Y1 = plot.Top, X2 = plot.Left, Y2 = plot.Bottom, Stroke = Brushes.Gray });
			Children.Add(new Line { X1 = plot.Left, Y1 = plot.Bottom, X2 = plot.Right, Y2 = plot.Bottom, Stroke = Brushes.Gray });
			var names = ItemNames;
			for (int i = 0; i < count; i++)
			{
				var label = new TextBlock { Text = i < names.Count ? names[i] : Convert.ToString(i + 1), FontSize = 10, RenderTransform = new RotateTransform(categoryAxis.AnnoAngle) };
				var at = horizontal ? new Point(0, plot.Top + band * i + band / 2 - 6) : new Point(plot.Left + band * i + 2, plot.Bottom + 2);
				SetLeft(label, at.X);
				SetTop(label, at.Y);
				Children.Add(label);
			}

			var stackBase = new double[count];
			for (int s = 0; s < points.Count; s++)
			{
				var series = data.Children[s];
				var brush = PaletteBrush(s);
				var line = new List<Point>();
				foreach (var point in points[s].Where(p => !double.IsNaN(p.Value)))
				{
					int i = point.PointIndex;
					if (chartType == ChartType.Column || chartType == ChartType.Bar || stacked)
					{
						double width = stacked ? band * 0.8 : band * 0.8 / points.Count;
						double offset = band * 0.1 + (stacked ? 0 : width * s);
						double from = stacked ? stackBase[i] : Math.Max(min, 0), to = from + (stacked ? point.Value : point.Value - from);
						stackBase[i] += stacked ? point.Value : 0;
						Point a = At(band * i + offset, from), b = At(band * i + offset + width, to);
						var bar = new PlotElement { Geometry = new RectangleGeometry(new Rect(a, b)), Fill = brush };
						Add(bar, point, series, new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2));
						continue;
					}
					var center = At(band * i + band / 2, point.Value);
					line.Add(center);
					var size = series.SymbolSize;
					if (series is BubbleSeries bubbles)
					{
						double sizeValue = DataSeries.ToDouble(DataSeries.Read(bubbles.SizeValueBinding, point.DataObject));
						double d = double.IsNaN(sizeValue) ? 0 : Scale(Math.Abs(sizeValue)) / valueLength * band;
						size = new Size(d, d);
					}
					var symbol = new PlotElement
					{
						Geometry = series.SymbolMarker == Marker.Square ? new RectangleGeometry(new Rect(center.X - size.Width / 2, center.Y - size.Height / 2, size.Width, size.Height)) : new EllipseGeometry(center, size.Width / 2, size.Height / 2),
						Fill = series.SymbolFill ?? brush,
						Stroke = series.SymbolStroke,
						StrokeThickness = series.SymbolStrokeThickness,
					};
					Add(symbol, point, series, center);
				}
				if (line.Count > 1 && chartType == ChartType.Line)
					Children.Insert(0, new Polyline { Points = new PointCollection(line), Stroke = series.ConnectionStroke ?? brush, StrokeThickness = series.ConnectionStrokeThickness });
				else if (line.Count > 1 && chartType == ChartType.AreaLine)
				{
					var area = new PointCollection(line) { new Point(line.Last().X, plot.Bottom - Scale(Math.Max(min, 0))), new Point(line[0].X, plot.Bottom - Scale(Math.Max(min, 0))) };
					Children.Insert(0, new Polygon { Points = area, Fill = series.ConnectionFill ?? brush, Stroke = series.ConnectionStroke, StrokeThickness = series.ConnectionStrokeThickness });
				}
			}
		}

		/// <summary>Adds a plot element for a point, with the series' tooltip and label templates over the point.</summary>
		private void Add(PlotElement element, DataPoint point, DataSeries series, Point labelAt)
		{
			element.DataPoint = point;
			if (series.PointTooltipTemplate != null)
				element.ToolTip = new ContentControl { Content = point, ContentTemplate = series.PointTooltipTemplate };
			element.Loaded += (s, e) => series.RaiseLoaded(element);
			element.Unloaded += (s, e) => series.RaiseUnloaded(element);
			Children.Add(element);
			if (series.PointLabelTemplate != null)
			{
				var label = new ContentPresenter { Content = point, ContentTemplate = series.PointLabelTemplate, IsHitTestVisible = false };
				label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
				SetLeft(label, labelAt.X - label.DesiredSize.Width / 2);
				SetTop(label, labelAt.Y - label.DesiredSize.Height / 2);
				Children.Add(label);
			}
		}
	}

	/// <summary>The legend of a chart: one entry per series, or per item of a pie, with its brush.</summary>
	public class C1ChartLegend : ItemsControl
	{
		private C1Chart chart;

		public C1Chart Chart
		{
			get { return chart; }
			set
			{
				if (chart != null)
					chart.DataChanged -= OnChartDataChanged;
				chart = value;
				if (chart != null)
					chart.DataChanged += OnChartDataChanged;
				OnChartDataChanged(this, EventArgs.Empty);
			}
		}

		private void OnChartDataChanged(object sender, EventArgs e)
		{
			Items.Clear();
			if (chart?.Data == null)
				return;
			if (chart.IsPie)
			{
				var names = chart.ItemNames;
				for (int i = 0; i < names.Count; i++)
					Items.Add(Entry(chart.PaletteBrush(i), names[i]));
			}
			else
			{
				for (int i = 0; i < chart.Data.Children.Count; i++)
					Items.Add(Entry(chart.SeriesBrush(chart.Data.Children[i], i), chart.Data.Children[i].Name));
			}
		}

		private static UIElement Entry(Brush brush, string text)
		{
			var entry = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(2) };
			entry.Children.Add(new Rectangle { Width = 12, Height = 12, Fill = brush, Margin = new Thickness(0, 0, 4, 0) });
			entry.Children.Add(new TextBlock { Text = text });
			return entry;
		}
	}
}
