/*
 * Shows an ActionLayerHost in a SilverLayer of the "Window" group, with its overlay on and
 * click-outside closing off. The constructor reads the host control's position once. It uses that
 * position to size the ActionLayerHost and to attach the layer 100 units right of the host, lifted
 * to the application content top when that rectangle is known. SetTarget can later replace that
 * layout with one attached to another element.
 */
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Core;
using NorbeTix.UI.Themes;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Actions
{
	public class ActionLayer : SilverLayer
	{
		private const double LayerOffsetX = 100;
		private const double LayerOffsetY = 0;

		private ActionLayerHost actionLayerHost;
		public ActionLayer(FrameworkElement hostControl, FrameworkElement stickTo)
		{
			LayerGroupId = "Window";
			OverlayStyle = ThemeManager.Instance.GetStyle("SilverWindowOverlay");
			ShowOverlay = true;
			AutoClose = false;

			// offsetY ends at zero or below: it lifts the layer by the distance between the host's
			// top and the application content top. For example, a host at Y=150 with content top
			// at 50 gives -100.
			double offsetY = 0.0;

			var layerHostTransform = hostControl.TransformToVisual(null);
			Point point = layerHostTransform.Transform(new Point(0, 0));
			Rect appRect = ((ISilverApplication)Application.Current).GetApplicationContentRect();
			if (appRect != Rect.Empty)
			{
				offsetY -= Math.Abs(point.Y - appRect.Top);
			}

			double rootWidth = ((Panel)Application.Current.RootVisual).ActualWidth;
			double rootHeight = ((Panel)Application.Current.RootVisual).ActualHeight;

			// The width is the root width minus the host's left edge, the 100 gap and 8 more; e.g.
			// 1200 - 200 - 100 - 8 = 892.
			double width = rootWidth - point.X - LayerOffsetX - 8;
			// Subtracting a non-positive offsetY adds the lifted distance back to the host height;
			// a known application rect then replaces this with its own height.
			double height = hostControl.ActualHeight - offsetY;

			if (appRect != Rect.Empty)
				height = appRect.Height;

			// The arrow anchor is the vertical middle of stickTo in host coordinates, pushed down
			// by the amount the layer was lifted so it still lines up with stickTo. With stickTo
			// at 40, height 20 and offsetY -100, Y = 40 + 10 + 100 = 150.
			Point stickPoint = stickTo.TransformToVisual(hostControl).Transform(new Point(0, 0));
			stickPoint.Y += stickTo.ActualHeight / 2.0;
			stickPoint.Y -= offsetY;

			Content = actionLayerHost = new ActionLayerHost()
			{
				StickTo = stickPoint,
				Layer = this,
				MaxWidth = width,
				MaxHeight = height
			};

			Content.VerticalAlignment = VerticalAlignment.Top;
			Content.HorizontalAlignment = HorizontalAlignment.Left;

			LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(hostControl), LayerOffsetX, offsetY, double.NaN, double.NaN, false, false);

		}

		public void SetTarget(FrameworkElement target, double offsetLeft, double offsetTop, double offsetRight, double offsetBottom, bool makeSameWidth, bool makeSameHeight,
			HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
		{
			SetLayout(target,
				offsetLeft,
				offsetTop,
				offsetRight,
				offsetBottom,
				makeSameWidth,
				makeSameHeight); 

			Content.HorizontalAlignment = horizontalAlignment;
			Content.VerticalAlignment = verticalAlignment;
		}
		private void SetLayout(FrameworkElement target, double offsetLeft, double offsetTop, double offsetRight, double offsetBottom, bool makeSameWidth, bool makeSameHeight)
		{
			LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(target), offsetLeft, offsetTop, offsetRight, offsetBottom, makeSameWidth, makeSameHeight);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			Size retSize = base.ArrangeOverride(finalSize);

			var appRect = ((ISilverApplication)Application.Current).GetApplicationContentRect();

			// If the content wants more height than the application content area, arrange it again.
			if (appRect != Rect.Empty)
			{
				if (Content.DesiredSize.Height > appRect.Height)
					this.LayoutStrategy.ArrangeContent(Content, finalSize);
			}

			return retSize;
		}
	}
}
