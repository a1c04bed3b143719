/*
 * Draws a half-circle gauge on a templated canvas: three coloured bands, a contour ring, a hand,
 * tick lines and labels, all scaled from Radius. BuildChartElements takes the first data item as
 * Value. Value is capped at Maximum, turned into a rounded ValueAsPercent, and mapped to a hand
 * angle from 0 to 180 degrees. Size changes recompute Radius, and a changed Radius redraws all the
 * geometry, as do chart-info changes. Nothing is drawn until OnApplyTemplate has found the parts,
 * because DrawGauge and UpdateHand return early while their parts are null.
 */
using NorbeTix.UI.Controls.Charting;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using TorveNor;
using NorbeTix.UI.Themes;
using TorveNor.Design.Report;
using System.ComponentModel;
using Path = System.Windows.Shapes.Path;

namespace NorbeTix.UI.Controls.Charting
{
	public class GaugeChart : SingleSeriesChart
	{
		/// <summary>
		/// Template part names looked up in OnApplyTemplate; a template that renames them leaves
		/// the matching fields null.
		/// </summary>
		private const string DrowAreaElementName = "PART_DrawArea";
		private const string ContourElementName = "PART_Countour";
		private const string HandElementName = "PART_Hand";
		private const string ValueShapeElementName = "PART_ValueShape";
		private const string ValueGridElementName = "PART_ValueGrid";
		private Canvas drawArea;
		private Path contour;
		private Path hand;
		private FrameworkElement valueShape;
		private FrameworkElement valueGrid;
		/// <summary>
		/// Tick lines for the 20/40/60/80 marks; DrawGauge gives all four the same X1/X2 span just
		/// inside the outer edge.
		/// </summary>
		private Line line20;
		private Line line40;
		private Line line60;
		private Line line80;
		/// <summary>
		/// Labels for 0 to 100; DrawGauge places them around radius R at steps of 36 degrees, from
		/// the left end (0) to the right end (100).
		/// </summary>
		private FrameworkElement text0;
		private FrameworkElement text20;
		private FrameworkElement text40;
		private FrameworkElement text60;
		private FrameworkElement text80;
		private FrameworkElement text100;


		public GaugeChart()
		{
			// Maximum and DrawGauge cast ChartInfo to GaugeChartInfo, so the info set here and any
			// later one must be of that type.
			chartInfo = ChartInfo.BuildChartInfo(ChartType.Gauges);

			ThemeManager.SetStyleKey(this, "Charts.GaugeChart");
			// Bindings in the control's template resolve against the control itself, for example
			// to ValueAsPercent.
			DataContext = this;

			// The handler takes (height, width), so the new size is passed in that order.
			SizeChanged += (s, e) => SetAvailableRadius(e.NewSize.Height, e.NewSize.Width);
		}

		/// <summary>
		/// Builds chart implementation specific elements such as data series, styles, effects etc.
		/// </summary>
		public override void BuildChartElements()
		{
            if (DataSource.Count > 0)
			    Value = Convert.ToDouble(DataSource.First().Value);
		}

		/// <summary>
		/// Height 200 and width 300 give min(160, 120) = 120. NaN sizes count as 0, which drives
		/// the result to the floor of 1.
		/// </summary>
		private void SetAvailableRadius(double height, double width)
		{
			if (double.IsNaN(height))
				height = 0;
			if (double.IsNaN(width))
				width = 0;
			Radius = Math.Max(1, Math.Min(height * 0.8, width / 2 - 30));
		}

		/// <summary>
		/// Value Dependency Property
		/// </summary>
		public static DependencyProperty ValueProperty =
			DependencyProperty.Register("Value", typeof(double), typeof(GaugeChart),
				new PropertyMetadata(default(double), OnValueUpdate));

		/// <summary>
		/// Gets or sets the Value property.
		/// </summary>
		public double Value
		{
			get { return (double)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		/// <summary>
		/// A value above Maximum is written back as Maximum, which re-enters this callback with the
		/// capped value. Values below zero are not capped.
		/// </summary>
		private static void OnValueUpdate(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			GaugeChart chart = (GaugeChart)d;
			
			if ((double)e.NewValue > chart.Maximum) {
				chart.Value = chart.Maximum;
			}
			// Value 45 with Maximum 150 gives 30. Math.Round rounds halves to even, so 12.5
			// becomes 12.
			chart.ValueAsPercent = Math.Round(chart.Value * 100 / chart.Maximum, 0);
			chart.UpdateHand();
		}

		public static DependencyProperty ValueAsPercentProperty =
			DependencyProperty.Register("ValueAsPercent", typeof(double), typeof(GaugeChart),
				new PropertyMetadata((double)0));

		public double ValueAsPercent {
			get { return (double)GetValue(ValueAsPercentProperty); }
			set { SetValue(ValueAsPercentProperty, value); }
		}

		public static readonly DependencyProperty RadiusProperty =
			DependencyProperty.Register("Radius", typeof(double), typeof(GaugeChart), new PropertyMetadata((double)1,OnRadiusUpdate));

		public double Radius
		{
			get { return (double)GetValue(RadiusProperty); }
			set { SetValue(RadiusProperty, value); }
		}

		public static void OnRadiusUpdate(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			GaugeChart chart = d as GaugeChart;
			if (chart != null)
			{
				chart.DrawGauge();
			}
		}

		/// <summary>
		/// Falls back to 100 when there is no info or its MaximumValue is NaN; a ChartInfo of
		/// another type makes the cast throw.
		/// </summary>
		public double Maximum
		{
			get
			{
				GaugeChartInfo info = (GaugeChartInfo)ChartInfo;
				if (info == null)
					return 100d;
				return double.IsNaN(info.MaximumValue) ? 100d : info.MaximumValue;
			}
		}

		/// <summary>
		/// Theme brushes; DrawGauge uses the first three, one per band.
		/// </summary>
		public BrushesCollection Brushes
		{
			get
			{
				return GetValue(ThemeProperties.BrushesProperty) as BrushesCollection;
			}
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			drawArea = (Canvas)GetTemplateChild(DrowAreaElementName);
			hand = (Path)GetTemplateChild(HandElementName);
			contour = (Path)GetTemplateChild(ContourElementName);
			// The contour part must exist and have a Fill, because its opacity is set with no null
			// check.
			contour.Fill.Opacity = 0.3d;
			valueShape = GetTemplateChild(ValueShapeElementName) as FrameworkElement;
			valueGrid = GetTemplateChild(ValueGridElementName) as FrameworkElement;
			line20 = GetTemplateChild("Line20") as Line;
			line40 = GetTemplateChild("Line40") as Line;
			line60 = GetTemplateChild("Line60") as Line;
			line80 = GetTemplateChild("Line80") as Line;
			text0 = GetTemplateChild("Text0") as FrameworkElement;
			text20 = GetTemplateChild("Text20") as FrameworkElement;
			text40 = GetTemplateChild("Text40") as FrameworkElement;
			text60 = GetTemplateChild("Text60") as FrameworkElement;
			text80 = GetTemplateChild("Text80") as FrameworkElement;
			text100 = GetTemplateChild("Text100") as FrameworkElement;

			// The parts are now available, so the geometry and the current hand angle are applied
			// at once.
			this.DrawGauge();
			this.UpdateHand();
		}

		protected override void BeforeSettingChartInfo(ChartInfo newValue)
		{
			base.BeforeSettingChartInfo(newValue);
			this.DrawGauge();
		}
		protected override void OnChartInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			this.DrawGauge();
		}


		private void UpdateHand()
		{
			if (hand == null)
				return;

			// Value 50 with Maximum 100 gives 90 degrees. The hand points left at 0, and a
			// positive angle turns it clockwise on screen, so at 90 it points up and at 180 it
			// points right.
			double degValue = 0;
			if (Maximum > 0)
				degValue = Value * 180 / Maximum;
			// An existing RotateTransform is reused; any other transform on the hand is replaced.
			RotateTransform rt = hand.RenderTransform as RotateTransform ?? new RotateTransform();
			rt.CenterX = 0;
			rt.CenterY = 0;
			rt.Angle = degValue;
			hand.RenderTransform = rt;
		}
		private void DrawGauge()
		{
			if (drawArea == null)
				return;

			double R = Radius;
			// Removes everything earlier draws added to the canvas, so a redraw replaces the bands
			// instead of stacking them.
			drawArea.Children.Clear();

			// Shifts the whole control down by 0.4R; with R = 100 that is 40 pixels.
			RenderTransform = new TranslateTransform() { Y = R * 0.8 / 2 };

			// Bands are r = 0.3R thick between inner radius R2 = 0.7R and R; with R = 100 they
			// span radii 70 to 100.
			double r = R * 0.3d;
			double R2 = R * 0.7d;

			// Three bands of pi/3 (60 degrees) each cover the half circle. Band 0 sits at the
			// right (high) end.
			double count = 3;
			double cornerWidth = Math.PI / count;
			BrushInfo[] brushes = new BrushInfo[0];
			// The reversed order colours the bands from the other end of the brush list.
			if ( ((GaugeChartInfo)ChartInfo).ReverseLowAndHighStyles )
				brushes = Brushes.ToArray().ToArray().Reverse().ToArray();
			else
				brushes = Brushes.ToArray();
			
			for (int i = 0; i < count; i++)
			{
				double c1 = cornerWidth * i;
				double c2 = c1 + cornerWidth;
				double c1Cos = Math.Cos(c1);
				double c1Sin = Math.Sin(c1);
				double c2Cos = Math.Cos(c2);
				double c2Sin = Math.Sin(c2);

				PathFigure working = new PathFigure { IsClosed = true, IsFilled = true };
				// Y is negated because screen Y grows downward. For i = 1 and R = 100, the band
				// starts at (50, -86.6) and arcs to (-50, -86.6).
				working.StartPoint = new Point(R * c1Cos, -R * c1Sin);

				Point p1 = new Point(R * c2Cos, -R * c2Sin);

				working.Segments.Add(new ArcSegment
				{
					Point = p1,
					IsLargeArc = false,
					Size = new Size(R, R),
					SweepDirection = SweepDirection.Counterclockwise
				});
				// Steps inward by r along the c2 radius, which lands on the inner circle at angle
				// c2: (-35, -60.6) in the trace above.
				Point p2 = new Point(p1.X - r * c2Cos, p1.Y + r * c2Sin);
				working.Segments.Add(new LineSegment { Point = p2 });
				Point p3 = new Point(R2 * c1Cos, -R2 * c1Sin);
				working.Segments.Add(new ArcSegment
				{
					Point = p3,
					IsLargeArc = false,
					Size = new Size(R2, R2),
					SweepDirection = SweepDirection.Clockwise
				});
				working.Segments.Add(new LineSegment { Point = working.StartPoint });

				var geo = new PathGeometry();
				geo.Figures.Add(working);
				Path path = new Path
				{
					Fill = brushes.Length > i ? brushes[i].Value : new SolidColorBrush(Colors.Black),
					UseLayoutRounding = false,
					Data = geo
				};
				drawArea.Children.Add(path);
			}

			// The contour is the whole ring: outer half circle from (R, 0) to (-R, 0), then the
			// inner half circle back.
			PathFigure cont = new PathFigure { IsClosed = true, IsFilled = true };

			cont.StartPoint = new Point(R, 0);
			cont.Segments.Add(new ArcSegment
			{
				Size = new Size(R, R),
				IsLargeArc = true,
				Point = new Point(-R, 0),
				SweepDirection = SweepDirection.Counterclockwise
			});
			cont.Segments.Add(new LineSegment() { Point = new Point(-R2, 0) });
			cont.Segments.Add(new ArcSegment
			{
				Size = new Size(R2, R2),
				IsLargeArc = true,
				Point = new Point(R2, 0),
				SweepDirection = SweepDirection.Clockwise
			});
			cont.Segments.Add(new LineSegment() { Point = cont.StartPoint });

			PathGeometry geoCont = new PathGeometry();
			geoCont.Figures.Add(cont);

			contour.Data = geoCont;

			if (valueShape != null)
			{
				// The value shape is a square 0.36R on each side, and the value grid is offset by
				// half of it to centre it on the origin.
				valueShape.Height = R * 0.36;
				valueShape.Width = valueShape.Height;

				if (valueGrid != null)
				{
					valueGrid.SetValue(Canvas.LeftProperty, -(double)valueShape.Width / 2);
					valueGrid.SetValue(Canvas.TopProperty, -(double)valueShape.Height / 2);
				}
			}

			PathFigure handFigure = new PathFigure { IsClosed = true, IsFilled = true };

			// The hand is 0.16R wide at the pivot and tapers to a tip 0.835R to the left, rounded
			// by an arc of radius 0.015R.
			handFigure.StartPoint = new Point(0, R * -0.08);
			handFigure.Segments.Add(new LineSegment() { Point = new Point(0, R * 0.08) });
			handFigure.Segments.Add(new LineSegment() { Point = new Point(R * -0.835, R * 0.015) });
			handFigure.Segments.Add(new ArcSegment
			{
				Point = new Point(R * -0.835, R * -0.015),
				Size = new Size(R * 0.015, R * 0.015),
				SweepDirection = SweepDirection.Clockwise
			});

			PathGeometry geoHand = new PathGeometry();
			geoHand.Figures.Add(handFigure);

			hand.Data = geoHand;

			// Only line20 is checked; the other three tick lines are assumed present whenever it
			// is.
			if (line20 != null)
			{
				line20.X1 = -R * 0.94;
				line20.X2 = -R + 1;
				line40.X1 = line20.X1;
				line40.X2 = line20.X2;
				line60.X1 = line20.X1;
				line60.X2 = line20.X2;
				line80.X1 = line20.X1;
				line80.X2 = line20.X2;
			}


			// Labels on the left and at 0 are offset by their own width, and the angled ones are
			// lifted by their height, so they sit outside the arc. ActualWidth and ActualHeight
			// are 0 before the first layout, so early draws place them flush with the arc.
			text0.SetValue(Canvas.LeftProperty, -R - text0.ActualWidth);
			text100.SetValue(Canvas.LeftProperty, R);

			text20.SetValue(Canvas.LeftProperty, Math.Cos(Math.PI * 4 / 5) * R - text20.ActualWidth);
			text20.SetValue(Canvas.TopProperty, -Math.Sin(Math.PI * 4 / 5) * R - text20.ActualHeight);

			text40.SetValue(Canvas.LeftProperty, Math.Cos(Math.PI * 3 / 5) * R - text40.ActualWidth);
			text40.SetValue(Canvas.TopProperty, -Math.Sin(Math.PI * 3 / 5) * R - text40.ActualHeight);

			text60.SetValue(Canvas.LeftProperty, Math.Cos(Math.PI * 2 / 5) * R);
			text60.SetValue(Canvas.TopProperty, -Math.Sin(Math.PI * 2 / 5) * R - text60.ActualHeight);

			text80.SetValue(Canvas.LeftProperty, Math.Cos(Math.PI * 1 / 5) * R);
			text80.SetValue(Canvas.TopProperty, -Math.Sin(Math.PI * 1 / 5) * R - text80.ActualHeight);
		}
	}
}
