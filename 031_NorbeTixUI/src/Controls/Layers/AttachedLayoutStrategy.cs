/*
 * Places content so that it is attached to a target rectangle. The anchor point comes from
 * GlobalRelativePoint, built with the target and four offsets, and both rectangle and point are
 * taken in root-visual coordinates. Width and height either copy the target's, raised to the
 * content's minimum, or use the content's desired size. The content's alignment then decides which
 * edge or centre sits on the anchor point.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls.Layers
{
    public sealed class AttachedLayoutStrategy : ISilverLayerLayoutStrategy
    {
        private GlobalRectangle target;
        internal double offsetLeft = 0.0, offsetTop = 0.0, offsetRight = 0.0, offsetBottom = 0.0;
        private bool makeSameWidth, makeSameHeight;

        public AttachedLayoutStrategy(GlobalRectangle target, double offsetLeft, double offsetTop, double offsetRight, double offsetBottom, bool makeSameWidth, bool makeSameHeight)
        {
            this.target = target;
            this.offsetLeft = offsetLeft;
            this.offsetTop = offsetTop;
            this.offsetRight = offsetRight;
            this.offsetBottom = offsetBottom;

            this.makeSameWidth = makeSameWidth;
            this.makeSameHeight = makeSameHeight;
        }

        public Rect ArrangeContent(FrameworkElement content, Size finalSize)
        {
            GlobalRelativePoint relativePoint = new GlobalRelativePoint(target, offsetLeft, offsetTop, offsetRight, offsetBottom);

            Rect rect = target.GetRect(Application.Current.RootVisual);
            Point point = relativePoint.GetPoint(Application.Current.RootVisual);

            double width, height;
            HorizontalAlignment horizontalAlignment = content.HorizontalAlignment;
            VerticalAlignment verticalAlignment = content.VerticalAlignment;

            // This writes the content's own Width property, so later measure passes see the
            // target-derived size. Example: target 80 wide with MinWidth 120 gives 120.
            if (makeSameWidth)
            {
                width = rect.Width;
                if (!double.IsNaN(content.MinWidth)) width = Math.Max(content.MinWidth, width);
                content.Width = width;
            }
            else
            {
                width = content.DesiredSize.Width;
            }

            if (makeSameHeight)
            {
                height = rect.Height;
                if (!double.IsNaN(content.MinHeight)) height = Math.Max(content.MinHeight, height);
                content.Height = height;
            }
            else
            {
                height = content.DesiredSize.Height;
            }

            double x;
            // A NaN or infinite anchor coordinate puts the content at 0 on that axis.
            if (double.IsNaN(point.X) || double.IsInfinity(point.X))
            {
                x = 0.0;
            }
            else
            {
                // Example with point.X 100 and width 40: Left gives 100, Right gives 60, and
                // Center or Stretch gives 80.
                if (horizontalAlignment == HorizontalAlignment.Left) x = point.X;
                else if (horizontalAlignment == HorizontalAlignment.Right) x = point.X - width;
                else x = point.X - (width / 2.0);
            }

            double y;
            if (double.IsNaN(point.Y) || double.IsInfinity(point.Y))
            {
                y = 0.0;
            }
            else
            {
                // Top puts the top edge on the point and Bottom puts the bottom edge there. Any
                // other alignment, Stretch included, centres the content on the point.
                if (verticalAlignment == VerticalAlignment.Top) y = point.Y;
                else if (verticalAlignment == VerticalAlignment.Bottom) y = point.Y - height;
                else y = point.Y - (height / 2.0);
            }

            Rect result = new Rect(x, y, width, height);
            content.Arrange(result);
            return result;
        }
    }
}
