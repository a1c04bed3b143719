/*
 * Creates adorner layers under a string id and looks them up by that id.
 */
using System.Windows;

namespace NorbeTix.UI.Adorners
{
    public interface IAdornerLayerProvider
    {
        /// <summary>
        /// The constraints let a provider build T with new T() and host it as an element.
        /// </summary>
        T CreateAdornerLayer<T>(string id) where T : FrameworkElement, IAdornerLayer, new();
        IAdornerLayer GetAdornerLayer(string id);
    }
}
