/*
 * Panel that layers all non-collapsed children on top of each other, each filling the whole
 * arranged area. It asks for the largest child width and height, but an explicitly set Width or
 * Height takes precedence over each measured value.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls
{
    public sealed class StretchContainer : Panel
    {
        public StretchContainer() { }

        protected override Size MeasureOverride(Size availableSize)
        {
            var sizeToUse = new Size(0, 0);

            foreach (UIElement child in this.Children)
            {
                if (child.Visibility == Visibility.Collapsed)
                    continue;

                child.Measure(availableSize);
                var childSize = child.DesiredSize;
                sizeToUse.Height = System.Math.Max(childSize.Height, sizeToUse.Height);
                sizeToUse.Width = System.Math.Max(childSize.Width, sizeToUse.Width);
            }

            // An unset Width or Height is NaN, so the measured child maximum replaces it on that
            // axis. Set values are returned as they are.
            var currentSize = new Size(this.Width, this.Height);

            if (double.IsNaN(currentSize.Width)) currentSize.Width = sizeToUse.Width;
            if (double.IsNaN(currentSize.Height)) currentSize.Height = sizeToUse.Height;

            return currentSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var bounds = new Rect(new Point(0, 0), finalSize);
            foreach (UIElement child in this.Children)
            {
                if (child.Visibility == Visibility.Collapsed)
                    continue;
                
                // Every child gets the same full rectangle at the origin, so children overlap and
                // each is stretched to the panel's final size.
                child.Arrange(bounds);
            }
            return finalSize;
        }
    }
}
