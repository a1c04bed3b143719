/*
 * Wrapping panel for a matrix cell's items. It creates one ContentPresenter per item of
 * ItemsSource and flows them left to right, starting a new row when the width runs out or the row
 * already holds ItemsPerRow items. MeasureOverride can force every child to one size in Stretch
 * mode, and it writes the largest child size into ItemWidth and ItemHeight if they were unset, so
 * later Stretch passes apply it. ArrangeOverride repeats the wrap rule on the measured sizes.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls.Matrix
{
    public class MatrixFlexPanel : Panel
    {

        public MatrixFlexPanel()
        {
            this.Orientation = System.Windows.Controls.Orientation.Horizontal;
            // NaN marks the item size as unset; MeasureOverride fills it in.
            this.ItemWidth = this.ItemHeight = double.NaN;
            this.itemsPerRow = 1;
        }

        public Orientation Orientation { get; set; }

        public double ItemWidth { get; set; }
        public double ItemHeight { get; set; }

        public MatrixCellSizeMode ItemSizeMode { get; set; }

        int itemsPerRow;
        public int ItemsPerRow
        {
            // Clamped to at least 1 on both read and write, so zero or negative counts mean one
            // item per row.
            get { return Math.Max(1, itemsPerRow); }
            set
            {
                if (itemsPerRow != value)
                {
                    itemsPerRow = Math.Max(1, value);
                }
            }
        }
        
        public DataTemplate ItemTemplate { get; set; }

        IEnumerable itemsSource;
        public IEnumerable ItemsSource
        {
            get { return this.itemsSource; }
            // Each assignment discards and rebuilds all containers. ItemTemplate must be set
            // first, because a container copies it only when created.
            set
            {
                this.itemsSource = value;
                CreateContainers();
            }
        }

        private void CreateContainers()
        {
            Children.Clear();

            if (this.itemsSource == null)
                return;

            foreach (var item in this.itemsSource)
            {
                var container = new ContentPresenter();
                container.ContentTemplate = this.ItemTemplate;
                container.Content = item;
                Children.Add(container);
            }
        }

        #region WPF panel
        protected override Size ArrangeOverride(Size finalSize)
        {
            double posX = 0;
            double posY = 0;

            int outerCounter = 0;
            foreach (UIElement element in this.Children)
            {
                // Items below the final height, and collapsed ones, get an empty rect so they draw
                // nothing and do not count toward a row.
                if (posY > finalSize.Height || element.Visibility == Visibility.Collapsed)
                {
                    element.Arrange(new Rect());
                    continue;
                }

                outerCounter++;

                // The 2-pixel allowance lets an item overshoot the width by up to 2 before
                // wrapping. Example: ItemsPerRow 3, items 50 wide, width 200: three items land at
                // x 0, 50 and 100, and the fourth wraps because its count 4 exceeds 3. The row
                // advances by the wrapping item's height.
                if (posX + element.DesiredSize.Width - 2 > finalSize.Width || outerCounter > this.ItemsPerRow)
                {
                    posX = 0;
                    posY += element.DesiredSize.Height;
                    outerCounter = 1;
                }

                element.Arrange(new Rect(posX, posY, element.DesiredSize.Width, element.DesiredSize.Height));

                posX += element.DesiredSize.Width;
            }

            return finalSize;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double lineX = 0;
            double lineY = 0;

            double maxWidth = 0;
            double maxHeight = 0;

            double maxChildWidth = 0;
            double maxChildHeight = 0;

            double minChildWidth = double.MaxValue;
            double minChildHeight = double.MaxValue;

            int counter = 0;

            foreach (UIElement child in Children)
            {
                if (child.Visibility != Visibility.Visible)
                    continue;

                if (child is FrameworkElement)
                {
                    // In Stretch mode children are forced to the item size; a size of 0 is never
                    // applied.
                    if (!double.IsNaN(ItemWidth) && ItemWidth > 0 && this.ItemSizeMode == MatrixCellSizeMode.Stretch)
                        (child as FrameworkElement).Width = ItemWidth;
                    if (!double.IsNaN(ItemHeight) && ItemHeight > 0 && this.ItemSizeMode == MatrixCellSizeMode.Stretch)
                        (child as FrameworkElement).Height = ItemHeight;
                }

                // Infinite space lets each child report its natural size, so wrapping is decided
                // here and not by the child.
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));


                maxChildWidth = Math.Max(maxChildWidth, child.DesiredSize.Width);
                maxChildHeight = Math.Max(maxChildHeight, child.DesiredSize.Height);

                minChildWidth = Math.Min(minChildWidth, child.DesiredSize.Width);
                minChildHeight = Math.Min(minChildHeight, child.DesiredSize.Height);

                double childWidth = child.DesiredSize.Width;
                // UseMinimum and Stretch use the smallest or largest size seen so far, so earlier
                // children count with smaller extremes than later ones.
                if (this.ItemSizeMode == MatrixCellSizeMode.UseMinimum) childWidth = minChildWidth;
                else if (this.ItemSizeMode == MatrixCellSizeMode.Stretch) childWidth = maxChildWidth;

                double childHeight = child.DesiredSize.Height;
                if (this.ItemSizeMode == MatrixCellSizeMode.UseMinimum) childHeight = minChildHeight;
                else if (this.ItemSizeMode == MatrixCellSizeMode.Stretch) childHeight = maxChildHeight;

                counter++;

                // Example: width 100, ItemsPerRow 2, three 40x20 children in a mode other than
                // UseMinimum or Stretch. lineX goes to 40, then 80, the third child wraps to lineY
                // 20, and the desired size is 80 by 40.
                if (lineX + childWidth > availableSize.Width || counter > this.ItemsPerRow)
				//finalize the line and start a new one
				{
					lineX = 0;
					lineY += childHeight;
					maxHeight = Math.Max(maxHeight, lineY + childHeight);

					lineX += childWidth;
					counter = 1;
				}
				else
				//still can fit on the line
				{
					lineX += childWidth;
					maxHeight = Math.Max(maxHeight, lineY + childHeight);
				}
                maxWidth = Math.Max(maxWidth, lineX);

            }

            // Only a measure that finds NaN records sizes. They then stay until changed, and later
            // Stretch measures force children to them.
            if (double.IsNaN(ItemWidth))
                ItemWidth = maxChildWidth;
            if (double.IsNaN(ItemHeight))
                ItemHeight = maxChildHeight;

            return new Size(maxWidth, maxHeight);
        }
        #endregion
    }
}
