/*
 * Reduces a Thickness to one double for bindings. With a side name in the parameter it returns
 * that side; with no parameter it returns the common value when all four sides match; every other
 * case yields 0.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace NorbeTix.UI.XamlConverters
{
    public class ThicknessToDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a Thickness bound to a double target is handled; anything else falls to the 0
            // at the end.
            if (value is Thickness && targetType == typeof(double))
            {
                var left = ((Thickness)value).Left;
                var top = ((Thickness)value).Top;
                var right = ((Thickness)value).Right;
                var bottom = ((Thickness)value).Bottom;

                // Example: Thickness(1,2,3,4) with parameter "Top" gives 2; an unknown name such
                // as "Middle" matches no branch and gives 0.
                if (!String.IsNullOrWhiteSpace((String)parameter))
                {
                    if ((String)parameter == "Left")
                        return left;
                    if ((String)parameter == "Top")
                        return top;
                    if ((String)parameter == "Right")
                        return right;
                    if ((String)parameter == "Bottom")
                        return bottom;
                }
                else if (left == top && left == right && left == bottom)
                {
                    // Thickness(4) gives 4, while Thickness(4,4,4,0) gives 0.
                    return left;
                }
                    
            }
            

            return 0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
