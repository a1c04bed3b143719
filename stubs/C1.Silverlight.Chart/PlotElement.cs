// Stand-in for ComponentOne's plot elements: the WPF shapes that draw a chart's points (bars, symbols, pie slices)
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace C1.Silverlight.Chart
{
	public class PlotElement : Shape
	{
		public static readonly DependencyProperty LabelAlignmentProperty = DependencyProperty.RegisterAttached("LabelAlignment", typeof(LabelAlignment), typeof(PlotElement));

		public static LabelAlignment GetLabelAlignment(DependencyObject element) => (LabelAlignment)element.GetValue(LabelAlignmentProperty);
		public static void SetLabelAlignment(DependencyObject element, LabelAlignment value) => element.SetValue(LabelAlignmentProperty, value);

		internal Geometry Geometry { get; set; } = Geometry.Empty;

		/// <summary>The point that this element draws.</summary>
		public DataPoint DataPoint { get; internal set; }

		protected override Geometry DefiningGeometry => Geometry;
	}

	/// <summary>A slice of a pie or doughnut; Offset pulls it out from the centre along its middle angle.</summary>
	public class PieSlice : PlotElement
	{
		internal double MiddleAngle { get; set; }

		private double offset;
		public double Offset
		{
			get { return offset; }
			set
			{
				offset = value;
				RenderTransform = new TranslateTransform(value * Math.Cos(MiddleAngle), value * Math.Sin(MiddleAngle));
			}
		}
	}
}
