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
    }
}
