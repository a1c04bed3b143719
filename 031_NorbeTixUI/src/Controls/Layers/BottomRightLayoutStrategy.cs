/*
 * Puts the content, at its desired size, into the bottom-right corner of finalSize. Example:
 * 800x600 with 200x100 content gives (600, 500). A null content yields an empty rect.
 */
using System.Windows;

namespace NorbeTix.UI.Controls.Layers
{
    public sealed class BottomRightLayoutStrategy : ISilverLayerLayoutStrategy
    {
        public Rect ArrangeContent(FrameworkElement content, Size finalSize)
        {
            if (content == null) return new Rect(0.0, 0.0, 0.0, 0.0);

            Size contentSize = content.DesiredSize;
            Rect result = new Rect(finalSize.Width - contentSize.Width, finalSize.Height - contentSize.Height, contentSize.Width, contentSize.Height);
            content.Arrange(result);
            return result;
        }
    }
}
