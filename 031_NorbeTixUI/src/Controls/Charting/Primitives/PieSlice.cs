using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace NorbeTix.UI.Controls.Charting.Primitives
{
    /// <summary>
    /// Specifies a sector of the pie chart. 
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Extensive DataVisualization project includes many cross-references.")]
    [TemplatePart(Name = PieSlice.PathElementName, Type = typeof(Path))]
    public class PieSlice : Control
    {
        /// <summary>
        /// Path element name constant.
        /// </summary>
        private const string PathElementName = "PART_Path";

        /// <summary>
        /// Path composing the pie slice.
        /// </summary>
        private Path path;

        /// <summary>
        /// Ratio of a pie sector.
        /// </summary>
        private double ratio;

        /// <summary>
        /// Ratio of current rotation.
        /// </summary>
        private double currentRatio;

        /// <summary>
        /// Width and height of the pie sector.
        /// </summary>
        private double sliceRadius;

        /// <summary>
        /// Gets or sets a center point of the pie sector.
        /// </summary>
        private Point center;

        /// <summary>
        /// Gets or sets a first point of the pie sector.
        /// </summary>
        private Point arcFirstPoint;

        /// <summary>
        /// Gets or sets a second point of the pie sector.
        /// </summary>
        private Point arcSecondPoint;

        /// <summary>
        /// Overriden OnApplyTemplate method.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.path = (Path)GetTemplateChild(PathElementName);
        }

        /// <summary>
        /// Arranges the chart.
        /// </summary>
        /// <param name="sector">PieSector instance.</param>
        /// <param name="plotAreaWidth">Width of the plot area.</param>
        /// <param name="plotAreaHeight">Height of the plot area.</param>
        internal void Render(PieSector sector, double plotAreaWidth, double plotAreaHeight)
        {
            if (this.path == null)
            {
                return;
            }

            // Clears the old geometry first, so a ratio of 0 or less leaves the slice empty.
            this.path.Data = null;

            // Uses the smaller side so the pie fits. Example: with 400 by 300, the size is 300,
            // scaled to 285, for a radius of 142.5.
            double plotAreaSize = plotAreaWidth < plotAreaHeight ? plotAreaWidth : plotAreaHeight;

            // Leave a little space for rotations due to low resolution
            plotAreaSize *= 0.95;

            // Get radius of a pie chart
            double radius = plotAreaSize / 2;

            // Get Explode Offset
            double offsetRadius = 0;
            // The offset is always 0, so the slice radius equals the pie radius; explosion is done
            // by moving the center instead.
            this.sliceRadius = radius - offsetRadius;

            this.center = new Point(plotAreaWidth / 2, plotAreaHeight / 2);

            this.ratio = sector.Ratio;
            // A full circle needs an ellipse, because an arc whose start and end points are the
            // same draws nothing.
            if (sector.Ratio == 1)
            {
                // Full circle
                this.path.Data = new EllipseGeometry
                {
                    Center = center,
                    RadiusX = this.sliceRadius,
                    RadiusY = this.sliceRadius
                };
            }
            else if (sector.Ratio > 0)
            {
                // Get start angle of data point in ratio
                double offsetRatio = sector.OffsetRatio;
                // The end position is the start position plus the sector's share of the whole
                // circle, both as fractions of a full turn.
                this.currentRatio = offsetRatio + this.ratio;

                // Do we need a large arc?
                bool isLargeArc = currentRatio - offsetRatio > 0.50;

                // Get point for provided start angle from midlle of chart
                Point arcFirstPointFromCenter = ConvertRatioOfRotationToPoint(offsetRatio, this.sliceRadius, this.sliceRadius);
                ////convert it to chart plot area
                this.arcFirstPoint = Translate(arcFirstPointFromCenter, this.center);

                // Get point for provided rotation from midlle of chart
                Point arcSecondPointFromCenter = ConvertRatioOfRotationToPoint(this.currentRatio, this.sliceRadius, this.sliceRadius);
                ////convert it to chart plot area
                this.arcSecondPoint = Translate(arcSecondPointFromCenter, this.center);

                if (sector.IsExploded)
                {
                    // Moves the center outward by 20% of the radius. The angle comes from the
                    // arc's first point, turned clockwise by half the sector.
                    Point newCenterPoint = TranslateCenterByPointRatioAndRadius(this.center, this.arcFirstPoint, sector.Ratio / 2, this.sliceRadius * 0.2);
                    double actualOffsetWidth = newCenterPoint.X - this.center.X;
                    double actualOffsetHeight = newCenterPoint.Y - this.center.Y;
                    this.center = newCenterPoint;
                    // Shifts both arc points by the same amount as the center, so the sector moves
                    // without changing shape.
                    this.arcFirstPoint = new Point(this.arcFirstPoint.X + actualOffsetWidth, this.arcFirstPoint.Y + actualOffsetHeight);
                    this.arcSecondPoint = new Point(this.arcSecondPoint.X + actualOffsetWidth, this.arcSecondPoint.Y + actualOffsetHeight);
                }

                // Draws a closed wedge from the center to the first arc point, then clockwise
                // along the arc; closing the figure draws the edge back to the center.
                PathFigure pathFigure = new PathFigure { IsClosed = true };
                pathFigure.StartPoint = center;
                pathFigure.Segments.Add(new LineSegment { Point = this.arcFirstPoint });
                pathFigure.Segments.Add(new ArcSegment
                {
                    Point = this.arcSecondPoint,
                    IsLargeArc = isLargeArc,
                    Size = new System.Windows.Size(this.sliceRadius, this.sliceRadius),
                    SweepDirection = SweepDirection.Clockwise
                });

                PathGeometry geometry = new PathGeometry();
                geometry.Figures.Add(pathFigure);
                this.path.Data = geometry;
            }
        }

        /// <summary>
        /// Gets a point where to locate a value.
        /// </summary>
        /// <param name="pointRadiusOffset">Point radius offset.</param>
        /// <returns>
        /// Point of the label position.
        /// </returns>
        internal Point GetLabelPosition(double pointRadiusOffset)
        {
            // A multiplier above 1 places the label outside the sector and below 1 places it
            // inside.
            double radius = this.sliceRadius * pointRadiusOffset;
            // Puts the label at the middle of the sector. Example: with start 0.25 and ratio 0.5,
            // the label sits at 0.5, which is straight down.
            Point labelPoint = ConvertRatioOfRotationToPoint(this.currentRatio - this.ratio / 2, radius, radius);
            return Translate(labelPoint, this.center);
        }

        /// <summary>
        /// Converts value to point for a given rotation.
        /// </summary>
        /// <param name="ratio">Value to be converted.</param>
        /// <param name="radiusX">Radius X.</param>
        /// <param name="radiusY">Radius Y.</param>
        /// <returns>Converted point.</returns>
        private static Point ConvertRatioOfRotationToPoint(double ratio, double radiusX, double radiusY)
        {
            // Get angle in radian
            double angle = (ratio * 360 - 90) * (Math.PI / 180);

            // Convert angle to point
            return new Point(radiusX * Math.Cos(angle), radiusY * Math.Sin(angle));
        }

        /// <summary>
        /// Translates and origin point on an offset point.
        /// </summary>
        /// <param name="origin">Origin point.</param>
        /// <param name="offset">Offset point.</param>
        /// <returns>Translated point.</returns>
        public static Point Translate(Point origin, Point offset)
        {
            return new Point(origin.X + offset.X, origin.Y + offset.Y);
        }

        /// <summary>
        /// The translate center by point ratio and radius.
        /// </summary>
        /// <param name="center"> The center. </param>
        /// <param name="point"> The point. </param>
        /// <param name="ratio"> The ratio. </param>
        /// <param name="radius"> The radius. </param>
        /// <returns> The point. </returns>
        internal static Point TranslateCenterByPointRatioAndRadius(Point center, Point point, double ratio, double radius)
        {
            Point result = new Point();

            // Y is flipped because screen Y points downward, so the angle follows the usual math
            // convention.
            double angle = Math.Atan2(center.Y - point.Y, point.X - center.X);
            // The rotation is ratio × 2π, clockwise. Example: a sector of 0.5 passes 0.25, which turns
            // π/2 radians.
            double rad = -ratio * Math.PI * 2;
            result.X = Math.Round(radius * Math.Cos(angle + rad), 2) + center.X;
            // Negates again to go back to screen Y, which points downward. Rounding to 2 places
            // keeps the result stable at a low resolution.
            result.Y = (-1) * Math.Round(radius * Math.Sin(angle + rad), 2) + center.Y;
            return result;
        }
    }
}
