// Stand-in for the Silverlight Toolkit's VisualTreeExtensions: walks of the visual tree, over WPF's VisualTreeHelper
namespace System.Windows.Controls.Primitives
{
    using System.Collections.Generic;
    using System.Windows.Media;

    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The element's visual parent, its parent's, and so on up to the root.
        /// </summary>
        public static IEnumerable<DependencyObject> GetVisualAncestors(this DependencyObject element)
        {
            for (DependencyObject parent = VisualTreeHelper.GetParent(element); parent != null; parent = VisualTreeHelper.GetParent(parent))
                yield return parent;
        }

        public static IEnumerable<DependencyObject> GetVisualChildren(this DependencyObject element)
        {
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
                yield return VisualTreeHelper.GetChild(element, i);
        }

        /// <summary>
        /// Every element below this one in the visual tree, depth first.
        /// </summary>
        public static IEnumerable<DependencyObject> GetVisualDescendants(this DependencyObject element)
        {
            foreach (DependencyObject child in element.GetVisualChildren())
            {
                yield return child;
                foreach (DependencyObject descendant in child.GetVisualDescendants())
                    yield return descendant;
            }
        }

        /// <summary>
        /// The element's bounds in the other element's coordinates; null when the two are not in one
        /// visual tree.
        /// </summary>
        public static Rect? GetBoundsRelativeTo(this FrameworkElement element, UIElement otherElement)
        {
            try
            {
                Point origin = element.TransformToVisual(otherElement).Transform(new Point(0, 0));
                return new Rect(origin, new Size(element.ActualWidth, element.ActualHeight));
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>
        /// Runs the action once, after the element's next layout pass.
        /// </summary>
        public static void InvokeOnLayoutUpdated(this FrameworkElement element, Action action)
        {
            EventHandler handler = null;
            handler = (sender, e) =>
            {
                element.LayoutUpdated -= handler;
                action();
            };
            element.LayoutUpdated += handler;
        }
    }
}
