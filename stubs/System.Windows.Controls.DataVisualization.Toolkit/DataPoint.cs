// Stand-in for the Silverlight Toolkit's data points: a control per item of a series, drawn with its Background unless its style gives it a template
using System.Windows.Media;

namespace System.Windows.Controls.DataVisualization.Charting
{
	public abstract class DataPoint : Control
	{
		public static readonly DependencyProperty IndependentValueProperty = DependencyProperty.Register("IndependentValue", typeof(object), typeof(DataPoint));
		public static readonly DependencyProperty DependentValueProperty = DependencyProperty.Register("DependentValue", typeof(object), typeof(DataPoint));

		public object IndependentValue
		{
			get { return GetValue(IndependentValueProperty); }
			set { SetValue(IndependentValueProperty, value); }
		}

		public object DependentValue
		{
			get { return GetValue(DependentValueProperty); }
			set { SetValue(DependentValueProperty, value); }
		}

		public string IndependentValueStringFormat { get; set; }

		public bool IsSelected { get; internal set; }

		protected override void OnRender(DrawingContext drawingContext)
		{
			if (Template == null)
				Draw(drawingContext, new Rect(RenderSize));
		}

		internal virtual void Draw(DrawingContext dc, Rect bounds) => dc.DrawRectangle(Background ?? Brushes.SteelBlue, null, bounds);
	}

	public class ColumnDataPoint : DataPoint
	{
	}

	public class BarDataPoint : DataPoint
	{
	}

	public class ScatterDataPoint : DataPoint
	{
		internal override void Draw(DrawingContext dc, Rect bounds) => dc.DrawEllipse(Background ?? Brushes.SteelBlue, null, new Point(bounds.Width / 2, bounds.Height / 2), bounds.Width / 2, bounds.Height / 2);
	}

	public class BubbleDataPoint : ScatterDataPoint
	{
	}

	public class LineDataPoint : ScatterDataPoint
	{
	}

	public class AreaDataPoint : ScatterDataPoint
	{
	}

	/// <summary>A slice of a pie, drawn as the geometry its series gives it over the whole pie's area.</summary>
	public class PieDataPoint : DataPoint
	{
		internal Geometry Geometry { get; set; } = Geometry.Empty;

		internal override void Draw(DrawingContext dc, Rect bounds) => dc.DrawGeometry(Background ?? Brushes.SteelBlue, new Pen(Brushes.White, 1), Geometry);

		protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters) =>
			Geometry.FillContains(hitTestParameters.HitPoint) ? new PointHitTestResult(this, hitTestParameters.HitPoint) : null;
	}
}
