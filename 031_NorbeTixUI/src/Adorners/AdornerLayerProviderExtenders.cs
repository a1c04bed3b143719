/*
 * Finds the adorner layer with a given id for an element, through the IAdornerLayerProvider that
 * GetProvidedStuff returns. The result is null when no provider is found.
 */
using System.Windows;
using NorbeTix.UI.Providers;

namespace NorbeTix.UI.Adorners
{
  public static class AdornerLayerProviderExtenders
  {
    public static IAdornerLayer GetAdornerLayer(this UIElement element, string id)
    {
      var provider = element.GetProvidedStuff<IAdornerLayerProvider>();
      if (provider == null) return null;
      return provider.GetAdornerLayer(id);
    }
  }
}
