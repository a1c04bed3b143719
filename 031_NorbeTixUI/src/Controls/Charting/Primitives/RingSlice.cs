using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Point = System.Windows.Point;

namespace NorbeTix.UI.Controls.Charting.Primitives
{
	/// <summary>
	/// Represents a RingSlice element.
	/// </summary>
	[TemplatePart(Name = PathElementName, Type = typeof (Path))]
	public class RingSlice : Control
	{
		/// <summary>
		/// The inner radius is 60% of the outer one, e.g. an outer radius of 100 gives a hole of
		/// radius 60.
		/// </summary>
		const double InnerRadiusCoefficient = 0.6;

		private const string PathElementName = "PART_Path";

		private Path path;
		private Point center;
		private Point firstCorner;
		private Point secondCorner;
		private bool isLargeSlice;

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			path = (Path)GetTemplateChild(PathElementName);
			Render(center, firstCorner, secondCorner, isLargeSlice);
		}

		internal void Render(Point center, Point firstCorner, Point secondCorner, bool isLargeSlice = false)
		{
			// Before the template is applied there is no path, so the arguments are kept and
			// OnApplyTemplate draws them later.
			if (path == null)
			{
				this.center = center;
				this.firstCorner = firstCorner;
				this.secondCorner = secondCorner;
				this.isLargeSlice = isLargeSlice;
				return;
			}

			// The outer radius is the distance from center to the first corner; the second corner
			// is assumed to lie on the same circle.
			var ratation = Math.Sqrt(Math.Pow(firstCorner.Y - center.Y, 2) + Math.Pow(firstCorner.X - center.X, 2));

			var innerRatio = ratation * InnerRadiusCoefficient;

			path.Data = null;

			// When both corners coincide, a single arc cannot be drawn, so a full ring is made
			// from two circles. The even-odd fill leaves the inner circle empty.
			if (firstCorner.Equals(secondCorner))
			{
				var geometryGroup = new GeometryGroup() { FillRule = FillRule.EvenOdd };
				geometryGroup.Children.Add(new EllipseGeometry { Center = center, RadiusX = ratation, RadiusY = ratation });
				geometryGroup.Children.Add(new EllipseGeometry { Center = center, RadiusX = innerRatio, RadiusY = innerRatio });
				path.Data = geometryGroup;

				return;
			}

			// Corners are scaled toward the center by the same factor to get the inner arc ends,
			// e.g. center (0,0) and corner (100,0) give (60,0).
			Point innerStartPoint = new Point((firstCorner.X - center.X) * InnerRadiusCoefficient + center.X, (firstCorner.Y - center.Y) * InnerRadiusCoefficient + center.Y);
			Point innerEndPoint = new Point((secondCorner.X - center.X) * InnerRadiusCoefficient + center.X, (secondCorner.Y - center.Y) * InnerRadiusCoefficient + center.Y);

			// The outline runs along the outer arc counterclockwise, in to the inner circle, then
			// back along the inner arc clockwise, and closes to the start.
			var figure = new PathFigure
				{
					IsClosed = true,
					StartPoint = firstCorner,
					Segments =
					{
						new ArcSegment { Point = secondCorner, IsLargeArc = isLargeSlice, Size = new Size(ratation, ratation), SweepDirection = SweepDirection.Counterclockwise},
						new LineSegment { Point = innerEndPoint },
						new ArcSegment {Point = innerStartPoint, IsLargeArc = isLargeSlice, Size = new Size(innerRatio, innerRatio), SweepDirection = SweepDirection.Clockwise},
					}
				};

			var geometry = new PathGeometry();
			
			geometry.Figures.Add(figure);

			path.Data = geometry;
		}
	}
}
