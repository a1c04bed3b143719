// The provider chain lookup of the controls
namespace NorbeTix.UI.Providers
{
    using System.Windows;
    using System.Windows.Media;

    public static class Extenders
    {
        /// <summary>
        /// The nearest object of type T that the element or one of its ancestors is or provides: an ancestor
        /// of that type, an IProvider of it, or an IProviderContainer holding one. Visual parents are walked
        /// first, logical parents where an element has no visual one (popups, inline content).
        /// </summary>
        public static T GetProvidedStuff<T>(this DependencyObject element)
        {
            for (DependencyObject current = element; current != null; current = GetParent(current))
            {
                if (current is T)
                    return (T)(object)current;
                IProvider<T> provider = current as IProvider<T>;
                if (provider != null)
                    return provider.GetProvidedStuff();
                IProviderContainer container = current as IProviderContainer;
                if (container != null && container.HasProvidedObject(typeof(T)))
                    return container.GetProvidedObject<T>();
            }
            return default(T);
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            DependencyObject parent = element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(element) : null;
            return parent ?? LogicalTreeHelper.GetParent(element);
        }
    }
}
