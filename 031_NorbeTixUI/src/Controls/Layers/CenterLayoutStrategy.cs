/*
 * Centres the content, at its desired size, inside finalSize. Example: 800x600 with 200x100
 * content gives (300, 250). Content larger than finalSize gets a negative origin.
 */
using System.Windows;

namespace NorbeTix.UI.Controls.Layers
{
    public sealed class CenterLayoutStrategy : ISilverLayerLayoutStrategy
    {
        public Rect ArrangeContent(FrameworkElement content, Size finalSize)
        {
            if (content == null) return new Rect(0.0, 0.0, 0.0, 0.0);

            Size contentSize = content.DesiredSize;
            Rect result = new Rect((finalSize.Width - contentSize.Width) / 2.0, (finalSize.Height - contentSize.Height) / 2.0, contentSize.Width, contentSize.Height);
            content.Arrange(result);
            return result;
        }
    }
}
