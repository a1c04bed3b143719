/*
 * Stacks its children top to bottom at the panel's full width and hides any child that would run
 * past the bottom. Measuring offers each child unlimited space and adds up heights until the next
 * child would exceed the available height; if even the first child is too tall, its height alone
 * is reported. The reported width is that of the widest child when the width is unbounded, and the
 * offered width otherwise. Arranging places the children that fit and gives collapsed or
 * overflowing ones an empty rectangle, but it keeps going, so a shorter later child can still
 * appear. With 100 available and children of 40, 40 and 30, measuring reports 80 and the third
 * child gets an empty rectangle.
 */
namespace NorbeTix.UI.Controls.CalendarViews
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public class VerticalClipPanel : Panel
    {
        protected override Size ArrangeOverride(Size finalSize)
        {
            double top = 0.0;

            foreach (UIElement child in Children)
            {
                if (((top + child.DesiredSize.Height) > finalSize.Height) || (child.Visibility == Visibility.Collapsed))
                {
                    // don't render this child, too big
                    child.Arrange(new Rect(0.0, 0.0, 0.0, 0.0));
                    continue;
                }

                // arrange the child
                child.Arrange(new Rect(0, top, finalSize.Width, child.DesiredSize.Height));

                // calculate next top point
                top += child.DesiredSize.Height;
            }

            return finalSize;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double totalHeightUsed = 0.0;
            double maxWidth = 0.0;

            for (int i = 0, count = Children.Count; i < count; i++)
            {
                UIElement child = Children[i];

                // measure the child (unlimited space)
                child.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                maxWidth = Math.Max(maxWidth, child.DesiredSize.Width);

                // check if child height will fit
                Size childSize = child.DesiredSize;
                if (!(Double.IsPositiveInfinity(availableSize.Height) || Double.IsNaN(availableSize.Height)))
                {
                    if ((totalHeightUsed + childSize.Height) > availableSize.Height)
                    {
                        // Early bail for first (0) index
                        if (i == 0)
                            totalHeightUsed = childSize.Height;

                        break;
                    }
                }

                totalHeightUsed += childSize.Height;
            }

            // return the results
            if (Double.IsNaN(availableSize.Width) || Double.IsPositiveInfinity(availableSize.Width))
            {
                return new Size(maxWidth, totalHeightUsed);
            }
            return new Size(availableSize.Width, totalHeightUsed);
        }
    }
}
