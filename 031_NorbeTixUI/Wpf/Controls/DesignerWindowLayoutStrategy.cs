using System.Windows;
using NorbeTix.UI.Controls.Layers;

namespace NorbeTix.UI.Controls
{
    /// <summary>
    /// Layout of a DesignerWindow: the designer fills the whole area of its layer, so the window
    /// (which cannot be resized or maximized) keeps the layer's size.
    /// </summary>
    public sealed class DesignerWindowLayoutStrategy : ISilverLayerLayoutStrategy
    {
        public Rect ArrangeContent(FrameworkElement content, Size finalSize)
        {
            Rect result = new Rect(0.0, 0.0, finalSize.Width, finalSize.Height);
            if (content != null)
                content.Arrange(result);
            return result;
        }
    }
}
