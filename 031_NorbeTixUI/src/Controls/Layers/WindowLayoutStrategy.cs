/*
 * Places a layer's single content element and returns the rectangle used. Window content computes
 * its own area, and any other element is centred at its desired size.
 */
using System.Windows;

namespace NorbeTix.UI.Controls.Layers
{
    internal sealed class WindowLayoutStrategy : ISilverLayerLayoutStrategy
    {
        #region Implementation of ISilverLayerLayoutStrategy

        public Rect ArrangeContent(FrameworkElement content, Size finalSize)
        {
            Rect arrangeRect;
            if (content is SilverWindowContent)
            {
                arrangeRect = (content as SilverWindowContent).GetArrangeArea(finalSize);
            }
            else
            {
                // Null content yields a zero size, so no Arrange call happens below but a
                // rectangle is still returned.
                var desiredSize = content != null ? content.DesiredSize : new Size(0d, 0d);
                // Centring splits the leftover space evenly. For example, a final size of 800x600
                // and a desired size of 200x100 give the rectangle (300, 250, 200, 100). When the
                // content is larger than the final size, the offsets go negative.
                arrangeRect = new Rect((finalSize.Width - desiredSize.Width) / 2d, (finalSize.Height - desiredSize.Height) / 2d, desiredSize.Width, desiredSize.Height);
            }

            if (content != null)
                content.Arrange(arrangeRect);

            return arrangeRect;
        }

        #endregion
    }
}
