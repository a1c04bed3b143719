// Stand-in for the Silverlight Toolkit's ScrollViewerExtensions: scrolling a scroll viewer to one of its elements
namespace System.Windows.Controls
{
    public static class ScrollViewerExtensions
    {
        /// <summary>
        /// Scrolls the viewer by the least amount that shows the element (its top-left corner first
        /// when it is larger than the viewport); an element outside the viewer is left alone.
        /// </summary>
        public static void ScrollIntoView(this ScrollViewer viewer, FrameworkElement element)
        {
            if (viewer == null || element == null || !viewer.IsAncestorOf(element))
                return;
            Rect bounds = element.TransformToAncestor(viewer).TransformBounds(new Rect(0, 0, element.ActualWidth, element.ActualHeight));
            double dy = 0, dx = 0;
            if (bounds.Top < 0 || bounds.Height > viewer.ViewportHeight)
                dy = bounds.Top;
            else if (bounds.Bottom > viewer.ViewportHeight)
                dy = bounds.Bottom - viewer.ViewportHeight;
            if (bounds.Left < 0 || bounds.Width > viewer.ViewportWidth)
                dx = bounds.Left;
            else if (bounds.Right > viewer.ViewportWidth)
                dx = bounds.Right - viewer.ViewportWidth;
            viewer.ScrollToVerticalOffset(viewer.VerticalOffset + dy);
            viewer.ScrollToHorizontalOffset(viewer.HorizontalOffset + dx);
        }
    }
}
