/*
 * Arranges content against the layer's top-right corner at its desired size and returns that
 * rectangle; null content gives an empty rectangle and nothing is arranged.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls.Layers
{
    public class TopRightLayoutStrategy : ISilverLayerLayoutStrategy
    {

        public Rect ArrangeContent(FrameworkElement content, Size finalSize)
        {
            if (content == null)
                return new Rect(0, 0, 0, 0);

            Size size = content.DesiredSize;
            Rect rectangle = new Rect(finalSize.Width - size.Width, 0, size.Width, size.Height);
            content.Arrange(rectangle);

            return rectangle;
        }
    }
}
