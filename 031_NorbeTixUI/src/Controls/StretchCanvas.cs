/*
 * Panel that places each child at its attached Left and Top values and sizes itself to the
 * furthest right and bottom child edges, plus the ExtraRight and ExtraBottom margins. Changing a
 * child's Left or Top walks up the visual tree to the nearest StretchCanvas and invalidates its
 * layout. Children are measured with unbounded space and arranged at their desired size. Only
 * Collapsed children are left out, so Hidden ones still count toward the size.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TorveNor;

namespace NorbeTix.UI.Controls
{
	public class StretchCanvas : Panel
	{
		public StretchCanvas()
		{
		}

		#region Global Left

		public static DependencyProperty LeftProperty =
			DependencyProperty.RegisterAttached(
				"Left",
				typeof(double),
				typeof(StretchCanvas),
				new PropertyMetadata(0.0, OnPositionPropertyChanged));

		public static void SetLeft(DependencyObject target, double value)
		{
			target.SetValue(LeftProperty, value);
		}

		public static double GetLeft(DependencyObject target)
		{
			return (double)target.GetValue(LeftProperty);
		}

		#endregion

		#region Global Top

		public static DependencyProperty TopProperty =
			DependencyProperty.RegisterAttached(
				"Top",
				typeof(double),
				typeof(StretchCanvas),
				new PropertyMetadata(0.0, OnPositionPropertyChanged));

		public static void SetTop(DependencyObject target, double value)
		{
			target.SetValue(TopProperty, value);
		}

		public static double GetTop(DependencyObject target)
		{
			return (double)target.GetValue(TopProperty);
		}

		/// <summary>
		/// The walk starts at the source's parent, so a StretchCanvas whose own Left or Top changes
		/// invalidates an ancestor canvas, not itself. An element not yet in a visual tree finds no
		/// parent and nothing is invalidated.
		/// </summary>
		private static void OnPositionPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
		{
			var parent = source;
			while (parent != null)
			{
				parent = VisualTreeHelper.GetParent(parent);
				if (parent is StretchCanvas)
				{
					var sc = (StretchCanvas)parent;
					sc.InvalidateMeasure();
					sc.InvalidateArrange();
					return;
				}
			}
		}

		#endregion

		#region Logging

		private static Log log = new Log("flow designer");

		#endregion

		/// <summary>
		/// Amount to add to the Width when we measure.  Useful to have extra padding at the right of design surface.
		/// </summary>
		private double extraRight = 0;
		/// <summary>
		/// The setter invalidates measure so the new margin is added on the next layout pass.
		/// </summary>
		public double ExtraRight { 
			get 
			{
				return extraRight;
			}
			set 
			{
				extraRight = value;
				InvalidateMeasure();
			} 
		}

		private double extraBottom = 0;
		public double ExtraBottom
		{
			get
			{
				return extraBottom;
			}
			set
			{
				extraBottom = value;
				InvalidateMeasure();
			}
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			// Sizing
			Size childSize = new Size(0, 0);
			// The offered size is discarded so each child reports its natural size, and the canvas
			// grows to fit instead of clipping.
			availableSize = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
			foreach (UIElement child in Children)
			{
				if (child.Visibility == Visibility.Collapsed)
					continue;

				child.Measure(availableSize);
				var x = GetLeft(child);
				var y = GetTop(child);

				// Example: a child at Left 10.4 with width 20.3 reaches 30.7. Rounded up, that is
				// 31, and ExtraRight is added to it.
				childSize.Width = Math.Max(childSize.Width, x + child.DesiredSize.Width);
				childSize.Height = Math.Max(childSize.Height, y + child.DesiredSize.Height);
			}
			// Left+Width could be large and not rounded due to some decimal values and that
			// would cause scrolling.
			childSize = new Size(Math.Ceiling(childSize.Width) + extraRight, Math.Ceiling(childSize.Height) + extraBottom);
			return childSize;
		}

		/// <summary>
		/// Arranges each child at its Left/Top with its desired size, ignoring finalSize. It
		/// returns the same child extent plus margins that measure computes.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			Size resultSize = new Size(0, 0);
			foreach (UIElement child in Children)
			{
				if (child.Visibility == Visibility.Collapsed)
					continue;

				var x = GetLeft(child);
				var y = GetTop(child);
				var bounds = new Rect(new Point(x, y), child.DesiredSize);

				resultSize.Width = Math.Max(resultSize.Width, x + bounds.Width);
				resultSize.Height = Math.Max(resultSize.Height, y + bounds.Height);

				child.Arrange(bounds);
			}
			resultSize = new Size(Math.Ceiling(resultSize.Width) + extraRight, Math.Ceiling(resultSize.Height) + extraBottom);
			return resultSize;
		}
	}
}
