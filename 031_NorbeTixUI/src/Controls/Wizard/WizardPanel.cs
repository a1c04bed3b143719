/*
 * Draws a content panel with one curved edge, on the side chosen by Position. OnApplyTemplate
 * looks up the named template parts and listens for size changes on the root panel. Each size
 * change, or a call to RefreshPanel, runs RefreshGeometry, which rebuilds the arc border, the
 * second border's thickness, the content margin and the clip shapes from the current size.
 * CalculateRadius supplies the ellipse radii shared by the margin, the clip and the border, so
 * these three always agree on one curve. The public properties are plain fields and trigger
 * nothing, so a change shows only at the next refresh.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace NorbeTix.UI.Controls.Wizard
{
	[TemplatePart(Name = "CanvasElement", Type = typeof(Canvas))]
	[TemplatePart(Name = "RootPanel", Type = typeof(Panel))]
	[TemplatePart(Name = "PresenterHolder", Type = typeof(Panel))]
	[TemplatePart(Name = "BorderElement", Type = typeof(Path))]
	public sealed class WizardPanel : ContentControl
	{
		#region Fields

		/// <summary>
		/// Kept so that when the template is applied again, the handler can be removed from the old
		/// root panel before it is attached to the new one.
		/// </summary>
		private Panel rootPanel;
		private Panel presenterHolder;
		Path border;
		/// <summary>
		/// Looked up by name in OnApplyTemplate even though no TemplatePart declares it, and stays
		/// null if the template has no matching element.
		/// </summary>
		Border secondBorder;
		Canvas canvas;
		#endregion //Fields

		#region Constructors

		public WizardPanel()
			: base()
		{
			Themes.ThemeManager.SetStyleKey(this, "WizardPanel");
		}

		#endregion //Constructors

		#region Base Class Overrides

		/// <summary>
		/// Each part is read with "as", so a missing or mistyped part leaves its field null, and
		/// RefreshGeometry skips null fields.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			if (rootPanel != null)
			{
				rootPanel.SizeChanged -= OnRootPanelSizeChanged;
			}
			rootPanel = GetTemplateChild("RootPanel") as Panel;
			if (rootPanel != null)
			{
				rootPanel.SizeChanged += OnRootPanelSizeChanged;
			}
			presenterHolder = GetTemplateChild("PresenterHolder") as Panel;
			border = GetTemplateChild("BorderElement") as Path;
			canvas = GetTemplateChild("CanvasElement") as Canvas;
			secondBorder = GetTemplateChild("SecondBorderElement") as Border;
		}

		/// <summary>
		/// Redraws without a size change, for example after Position or Radius is set. It uses the
		/// control's RenderSize, while the size handler uses the root panel's new size.
		/// </summary>
		public void RefreshPanel()
		{
			RefreshGeometry(this.RenderSize);
		}

		#endregion //Base Class Overrides

		#region Event Handling Methods

		private void OnRootPanelSizeChanged(object sender, SizeChangedEventArgs e)
		{
			RefreshGeometry(e.NewSize);
		}
		#endregion //Event Handling Methods

		#region Public Properties

		#region Position

		/// <summary>
		/// Dock's Left and Right have even values and Top and Bottom have odd values, and
		/// CalculateRadius relies on this to pick the axis the curve runs along.
		/// </summary>
		public Dock Position { get; set; }

		#endregion //Position

		#region CurveRadius

		/// <summary>
		/// A fraction of the width for Left or Right, or of the height for Top or Bottom. Zero also
		/// makes GetSecondBorderThickness keep all four sides.
		/// </summary>
		public double Radius { get; set; }

		#endregion //CurveRadius

		#region InsideCurve

		public bool InsideCurve { get; set; }

		#endregion //InsideCurve

		#region Extent

		/// <summary>
		/// Pushes both ends of the curved side past the control's edges by this amount, and adds to
		/// the half-length radius so the arc still spans the longer run.
		/// </summary>
		public double Extent { get; set; }

		#endregion //Extent

		#region AutoAdjustMargins

		public bool AutoAdjustMargins { get; set; }

		#endregion //AutoAdjustMargins

		#endregion //Public Properties

		#region Private Methods

		/// <summary>
		/// Only parts the template supplied are updated. The canvas is clipped to a rectangle of
		/// exactly this size, which cuts off the arc ends that Extent pushes outside.
		/// </summary>
		private void RefreshGeometry(Size size)
		{
			if (border != null)
			{
				border.Data = GetBorderGeometry(size);
				border.StrokeThickness = GetBorderStroke() * 2;
			}

			if (secondBorder != null) secondBorder.BorderThickness = GetSecondBorderThickness();
			if (presenterHolder != null) presenterHolder.Margin = GetContentMargin(size);
			if (rootPanel != null) rootPanel.Clip = GetClipGeometry(size);
			if (canvas != null)
			{
				canvas.Clip = new RectangleGeometry
				{
					Rect = new Rect(new Point(0, 0), size),
				};
			}
		}

		//the radius of the state can either refer to how big the wizardState is or where it's located compared to the border (left/right or up/down)
		private void CalculateRadius(Size size, out double radiusX, out double radiusY)
		{
			// Left, 200x100, Radius 0.1, Extent 10 gives radiusX = 200 * 0.1 = 20 and radiusY =
			// 100 / 2 + 10 = 60.
			radiusX = (int)Position % 2 == 0
						  ? size.Width * Radius
						  : (size.Width / 2 + Extent);
			// For Top/Bottom the roles swap: radiusY is a fraction of the height, and radiusX is
			// half the width plus Extent.
			radiusY = (int)Position % 2 == 0
						  ? (size.Height / 2 + Extent)
						  : size.Height * Radius;
		}

		/// <summary>
		/// The thickness of the docked side alone; RefreshGeometry doubles it for the path stroke.
		/// </summary>
		private double GetBorderStroke()
		{
			if (Position == Dock.Left) return BorderThickness.Left;
			else if (Position == Dock.Top) return BorderThickness.Top;
			else if (Position == Dock.Right) return BorderThickness.Right;
			return BorderThickness.Bottom;
		}

		private Thickness GetSecondBorderThickness()
		{
			// With Radius zero there is no curve, so all four sides keep their thickness;
			// otherwise the docked side is set to zero and that edge is left to the arc path.
			if (Radius == 0) return BorderThickness;
			return new Thickness(
				Position == Dock.Left ? 0 : BorderThickness.Left,
				Position == Dock.Top ? 0 : BorderThickness.Top,
				Position == Dock.Right ? 0 : BorderThickness.Right,
				Position == Dock.Bottom ? 0 : BorderThickness.Bottom);
		}

		private Thickness GetContentMargin(Size size)
		{
			// Without AutoAdjustMargins the content gets no margin, whatever the curve.
			if (!AutoAdjustMargins) return new Thickness();
			double radiusX, radiusY;
			CalculateRadius(size, out radiusX, out radiusY);
			// With the example radii (20 by 60), Left gives a left margin of 20, or 40 when
			// InsideCurve is set.
			if (Position == Dock.Left) return new Thickness(InsideCurve ? 2 * radiusX : radiusX, 0, 0, 0);
			else if (Position == Dock.Right) return new Thickness(0, 0, InsideCurve ? 2 * radiusX : radiusX, 0);
			else if (Position == Dock.Top) return new Thickness(0, InsideCurve ? 2 * radiusY : radiusY, 0, 0);
			return new Thickness(0, 0, 0, InsideCurve ? 2 * radiusY : radiusY);
		}

		/// <summary>
		/// Builds one closed, filled figure: an arc along the docked side, then a polyline around
		/// the far side back to the start. The four points keep their Left-based names for every
		/// position but are moved, so the same arc-then-polyline order traces the shape rotated.
		/// </summary>
		private Geometry GetClipGeometry(Size size)
		{
			var figure = new PathFigure
			{
				IsClosed = true,
				IsFilled = true
			};
			var polyLineSegment = new PolyLineSegment();
			var arcSegment = new ArcSegment
			{
				SweepDirection = InsideCurve ? SweepDirection.Clockwise : SweepDirection.Counterclockwise,

			};
			double radiusX, radiusY;
			CalculateRadius(size, out radiusX, out radiusY);

			//this will work for position = left
			var topRight = new Point(radiusX, -Extent);
			// The corners sit Extent beyond the top and bottom edges. With the example values,
			// Left gives (20,-10), (200,-10), (200,110) and (20,110).
			var topLeft = new Point(size.Width, -Extent);
			var bottomLeft = new Point(size.Width, size.Height + Extent);
			var bottomRight = new Point(radiusX, size.Height + Extent);
			//this will work for position = top
			if (Position == Dock.Top)
			{
				topRight = new Point(-Extent, radiusY);
				topLeft = new Point(size.Width + Extent, radiusY);
				bottomLeft = new Point(size.Width + Extent, size.Height);
				bottomRight = new Point(-Extent, size.Height);
			}
			else if(Position==Dock.Right)
			{
				topRight = new Point(0, -Extent);
				topLeft = new Point(size.Width - radiusX, -Extent);
				bottomLeft = new Point(size.Width - radiusX, size.Height + Extent);
				bottomRight = new Point(0, size.Height + Extent);
			}
			else if (Position == Dock.Bottom)
			{
				topRight = new Point(-Extent, 0);
				topLeft = new Point(size.Width + Extent, 0);
				bottomLeft = new Point(size.Width + Extent, size.Height - radiusY);
				bottomRight = new Point(-Extent, size.Height - radiusY);
			}

			if (Position == Dock.Left)
			{
				// The arc's chord runs from (20,-10) to (20,110), a length of 120, which equals 2
				// * radiusY. So with IsLargeArc false the arc is exactly half of the 20 by 60
				// ellipse.
				figure.StartPoint = topRight;
				arcSegment.Size = new Size(radiusX, radiusY);
				arcSegment.RotationAngle = 0;
				arcSegment.IsLargeArc = false;
				arcSegment.Point = bottomRight;
				// The polyline first repeats the arc's end point, then follows the far edges back
				// to the start point, and IsClosed closes the outline.
				polyLineSegment.Points.Add(bottomRight);
				polyLineSegment.Points.Add(bottomLeft);
				polyLineSegment.Points.Add(topLeft);
				polyLineSegment.Points.Add(topRight);
			}
			else if(Position==Dock.Top)
			{
				//the start of the figure should be topLeft
				figure.StartPoint = topLeft;
				arcSegment.Size = new Size(radiusX, radiusY);
				arcSegment.RotationAngle = 0;
				arcSegment.IsLargeArc = false;
				arcSegment.Point = topRight;
				polyLineSegment.Points.Add(topRight);
				polyLineSegment.Points.Add(bottomRight);
				polyLineSegment.Points.Add(bottomLeft);
				polyLineSegment.Points.Add(topLeft);
			}
			else if (Position==Dock.Right)
			{
				//the start of the segment should be bottomLeft
				figure.StartPoint = bottomLeft;
				arcSegment.Size = new Size(radiusX, radiusY);
				arcSegment.RotationAngle = 0;
				arcSegment.IsLargeArc = false;
				arcSegment.Point = topLeft;
				polyLineSegment.Points.Add(topLeft);
				polyLineSegment.Points.Add(topRight);
				polyLineSegment.Points.Add(bottomRight);
				polyLineSegment.Points.Add(bottomLeft);
			}
			else if (Position==Dock.Bottom)
			{
				//the start of the segment should be bottomRight
				figure.StartPoint = bottomRight;
				arcSegment.Size = new Size(radiusX, radiusY);
				arcSegment.RotationAngle = 0;
				arcSegment.IsLargeArc = false;
				arcSegment.Point = bottomLeft;
				polyLineSegment.Points.Add(bottomLeft);
				polyLineSegment.Points.Add(topLeft);
				polyLineSegment.Points.Add(topRight);
				polyLineSegment.Points.Add(bottomRight);
			}
			// The arc must come first, because it begins at StartPoint; the polyline then picks up
			// from the arc's end point.
			figure.Segments.Add(arcSegment);
			figure.Segments.Add(polyLineSegment);
			var returnedGeometry = new PathGeometry();
			returnedGeometry.Figures.Add(figure);
			return returnedGeometry;
		}

		/// <summary>
		/// Uses the same points and arc as GetClipGeometry but without the polyline, open and
		/// unfilled. Only the curved edge is stroked, and it lies on the clip's curved edge.
		/// </summary>
		private Geometry GetBorderGeometry(Size size)
		{
			var figure = new PathFigure
			{
				IsClosed = false,
				IsFilled = false
			};
			var arcSegment = new ArcSegment
			{
				SweepDirection = InsideCurve ? SweepDirection.Clockwise : SweepDirection.Counterclockwise
			};
			double radiusX, radiusY;
			CalculateRadius(size, out radiusX, out radiusY);
			//this will work for position = left
			var topRight = new Point(radiusX, -Extent);
			var topLeft = new Point(size.Width, -Extent);
			var bottomLeft = new Point(size.Width, size.Height + Extent);
			var bottomRight = new Point(radiusX, size.Height + Extent);
			//this will work for position = top
			if (Position == Dock.Top)
			{
				topRight = new Point(-Extent, radiusY);
				topLeft = new Point(size.Width + Extent, radiusY);
				bottomLeft = new Point(size.Width + Extent, size.Height);
				bottomRight = new Point(-Extent, size.Height);
			}
			else if (Position == Dock.Right)
			{
				topRight = new Point(0, -Extent);
				topLeft = new Point(size.Width - radiusX, -Extent);
				bottomLeft = new Point(size.Width - radiusX, size.Height + Extent);
				bottomRight = new Point(0, size.Height + Extent);
			}
			else if (Position == Dock.Bottom)
			{
				topRight = new Point(-Extent, 0);
				topLeft = new Point(size.Width + Extent, 0);
				bottomLeft = new Point(size.Width + Extent, size.Height - radiusY);
				bottomRight = new Point(-Extent, size.Height - radiusY);
			}

			if (Position == Dock.Left)
			{
				figure.StartPoint = topRight;
				arcSegment.Size = new Size(radiusX, radiusY);
				arcSegment.RotationAngle = 0;
				arcSegment.IsLargeArc = false;
				arcSegment.Point = bottomRight;
			}
			else if(Position==Dock.Top)
			{
				//the start of the figure should be topLeft
				figure.StartPoint = topLeft;
				arcSegment.Size = new Size(radiusX, radiusY);
				arcSegment.RotationAngle = 0;
				arcSegment.IsLargeArc = false;
				arcSegment.Point = topRight;
			}
			else if (Position==Dock.Right)
			{
				//the start of the segment should be bottomLeft
				figure.StartPoint = bottomLeft;
				arcSegment.Size = new Size(radiusX, radiusY);
				arcSegment.RotationAngle = 0;
				arcSegment.IsLargeArc = false;
				arcSegment.Point = topLeft;
			}
			else if (Position==Dock.Bottom)
			{
				//the start of the segment should be bottomRight
				figure.StartPoint = bottomRight;
				arcSegment.Size = new Size(radiusX, radiusY);
				arcSegment.RotationAngle = 0;
				arcSegment.IsLargeArc = false;
				arcSegment.Point = bottomLeft;
			}
			figure.Segments.Add(arcSegment);
			var returnedGeometry = new PathGeometry();
			returnedGeometry.Figures.Add(figure);
			return returnedGeometry;
		}
		#endregion //Private Methods
	}
}
