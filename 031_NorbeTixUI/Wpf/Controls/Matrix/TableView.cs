using System.Windows;

namespace NorbeTix.UI.Controls.Matrix
{
    /// <summary>
    /// The table view's attached IsWidthPercent: set on an element of a TableCellView when its
    /// Width is a percent of the cell's width rather than pixels (the cell then lays out its
    /// elements in a grid of star columns).
    /// </summary>
    public static class TableView
    {
        public static readonly DependencyProperty IsWidthPercentProperty =
            DependencyProperty.RegisterAttached("IsWidthPercent", typeof(bool), typeof(TableView), new PropertyMetadata(false));

        public static bool GetIsWidthPercent(DependencyObject element)
        {
            return (bool)element.GetValue(IsWidthPercentProperty);
        }

        public static void SetIsWidthPercent(DependencyObject element, bool value)
        {
            element.SetValue(IsWidthPercentProperty, value);
        }
    }
}
