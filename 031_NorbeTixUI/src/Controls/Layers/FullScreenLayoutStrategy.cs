/*
 * Arranges the content from the origin at the root visual's desired size, not at the finalSize
 * passed in.
 */
using System.Windows;

namespace NorbeTix.UI.Controls.Layers
{
    internal sealed class FullScreenLayoutStrategy : ISilverLayerLayoutStrategy
    {
        public Rect ArrangeContent(FrameworkElement content, Size finalSize)
        {
            Size size = Application.Current.RootVisual.DesiredSize;
            Rect result = new Rect(0.0, 0.0, size.Width, size.Height);
            content.Arrange(result);
            return result;
        }
    }
}
