/*
 * Converts a bool to a point: true gives (12,12), false gives a point 12 in from the right edge of
 * the bound Element, or null when Element is not a FrameworkElement.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace NorbeTix.UI.XamlConverters
{
    /// <summary>
    /// Derives from FrameworkElement so Element can be a dependency property and take a binding.
    /// </summary>
    public class TrueFalseCenterPropertyConverter : FrameworkElement, IValueConverter
    {
        public static readonly DependencyProperty ElementProperty = DependencyProperty.Register("Element", typeof(Object), typeof(TrueFalseCenterPropertyConverter), new PropertyMetadata(null, null));


        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((bool)value)
                return new Point(12,12);
            else {

                FrameworkElement ant = Element as FrameworkElement;
                if (ant != null)
                {
                    double width = ant.ActualWidth;
                    // Width is read at conversion time; for an element 200 wide the result is
                    // (188,12).
                    return new Point(width-12, 12);

                }
                else
                    return null;

            }
               
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        public Object Element
        {
            get { return GetValue(ElementProperty); }
            set { SetValue(ElementProperty, value); }
        }
    }
}
