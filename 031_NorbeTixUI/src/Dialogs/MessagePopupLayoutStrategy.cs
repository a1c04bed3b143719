/*
 * Places popup content next to a target element. The content goes below the target when it fits
 * there, and otherwise on whichever side has more room. It is centred horizontally on the target
 * and kept inside the available width.
 */
using System;
using System.Windows;
using NorbeTix.UI.Controls.Layers;

namespace NorbeTix.UI.Dialogs
{
    sealed class MessagePopupLayoutStrategy : ISilverLayerLayoutStrategy
    {
        UIElement target = null;

        public MessagePopupLayoutStrategy(UIElement target)
        {
            if (target == null)
                throw new ArgumentNullException("target");
            this.target = target;
        }

        /// <summary>
        /// Arranges the content at its desired size and returns the rectangle it used. With no
        /// target, the content fills finalSize.
        /// </summary>
        public Rect ArrangeContent(FrameworkElement content, Size finalSize)
        {
            if (target == null)
                return new Rect(0, 0, finalSize.Width, finalSize.Height);

            Rect rect = new Rect(new Point(0d, 0d), content.DesiredSize);
            Rect targetRect = new GlobalRectangle(target).GetRect(null);


            // up or down?
            bool preferDown = true;
            if(targetRect.Bottom + rect.Height> finalSize.Height)
            {
                // The two heights cancel, so this comes down to Top < space below. Example: Top
                // 100, Bottom 120, height 100, finalSize height 200 gives 220 > 200, then 100 < 80
                // is false, so the popup goes above at Y 0.
                preferDown = targetRect.Top-rect.Height< finalSize.Height-targetRect.Bottom-rect.Height;
            }
            if (preferDown)
            {
                rect.Y=targetRect.Bottom;
            }
            else
            {
                rect.Y=targetRect.Top - rect.Height;
            }
            // x
            rect.X = targetRect.Left + targetRect.Width/2d - rect.Width/2d;
            if(rect.X<0)
                rect.X = 0;
            if(rect.X+rect.Width>finalSize.Width)
                rect.X = finalSize.Width - rect.Width;
                
            // Content wider than finalSize becomes negative after the right clamp, so it is
            // centred and overflows evenly on both sides. Example: width 300 in 200 gives X = -50.
            if (rect.X < 0)
                rect.X = (finalSize.Width - rect.Width) / 2d;

            content.Arrange(rect);
            return rect;
        }

    }
}
