/*
 * Content control whose desired size is always a square as tall as the available height, using 25
 * when that height is unbounded or NaN. It stretches itself and its content on both axes by
 * default.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace NorbeTix.UI.Controls
{
    public class SquareContainer : ContentControl
    {
        public SquareContainer()
        {
            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            this.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
            this.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            this.VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var heightToUse = availableSize.Height;
            // Example: inside a StackPanel that offers infinite height, the result is 25 by 25.
            if (double.IsNaN(heightToUse) || double.IsInfinity(heightToUse)) heightToUse = 25;

            var sizeToUse = new Size(heightToUse, heightToUse);
            return sizeToUse;
        }
    }
}
