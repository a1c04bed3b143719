/*
 * Computes an indentation by multiplying the Indentation property by an item's index in its owning
 * ItemsControl, or by a plain number. It derives from FrameworkElement so that Indentation and
 * Margin can be set or bound where the converter is declared as a resource. With a zero Margin the
 * result is shaped to the binding's target type. Otherwise each Margin side scales the amount.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace NorbeTix.UI.XamlConverters
{
    public class ItemIndentationConverter : FrameworkElement, IValueConverter
    {
        public static readonly DependencyProperty IndentationProperty = DependencyProperty.Register("Indentation", typeof(double), typeof(ItemIndentationConverter), new PropertyMetadata(0.0));

        public double Indentation
        {
            get { return (double)GetValue(IndentationProperty); }
            set { SetValue(IndentationProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double indentation = 0;
            if (value is FrameworkElement)
            {
                // If the index lookup fails, the indentation stays 0 and the binding keeps
                // working.
                try
                {
                    indentation = GetIndex((FrameworkElement)value) * Indentation;
                }
                catch (ArgumentException)
                {
                }
            }
            // BACKWARD COMPATIBILITY //
            else if (value is Double || value is Int32)
            {
                indentation = System.Convert.ToDouble(value) * Indentation;
            }

            if (Margin == new Thickness(0, 0, 0, 0))
            {
                return WrapIndentation(indentation, targetType);
            }

            // This branch always returns a Thickness, whatever the target type. For example, index
            // 3, Indentation 10 and Margin 1,0,0.5,0 give 30,0,15,0.
            return new Thickness(Margin.Left * indentation, Margin.Top * indentation, Margin.Right * indentation, Margin.Bottom * indentation);

        }

        /// <summary>
        /// Puts the amount on the horizontal axis of the requested type, so 30 becomes Thickness
        /// 30,0,0,0 or a 30-pixel GridLength. Unknown target types get the bare double.
        /// </summary>
        private static object WrapIndentation(double indentation, Type targetType)
        {
            if (targetType == typeof(Thickness))
            {
                return new Thickness(indentation, 0, 0, 0);
            }
            else if (targetType == typeof(Point))
            {
                return new Point(indentation, 0);
            }
            else if (targetType == typeof(Rect))
            {
                return new Rect(indentation, 0, 0, 0);
            }
            else if (targetType == typeof(Size))
            {
                return new Size(indentation, 0);
            }
            else if (targetType == typeof(GridLength))
            {
                return new GridLength(indentation, System.Windows.GridUnitType.Pixel);
            }

            return indentation;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static int GetIndex(FrameworkElement item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            //Find the parent ItemsControl
            ItemsControl parent = GetParentItemsControl(item);
            if (parent != null)
            {
                // The generator finds a position only when the item is one of that control's own
                // containers; otherwise it reports -1.
                return parent.ItemContainerGenerator.IndexFromContainer(item);
            }
            return 0;
        }
        private static ItemsControl GetParentItemsControl(DependencyObject element)
        {
            // GetItemsOwner answers only when the element is the control's items host panel.
            // Otherwise the first ItemsControl among its visual ancestors is used, and a null
            // result makes GetIndex return 0.
            ItemsControl parent = ItemsControl.GetItemsOwner(element);

            if (parent != null)
            {
                return parent;
            }

            return element.GetVisualAncestors().OfType<ItemsControl>().FirstOrDefault();
        }
    }
}
