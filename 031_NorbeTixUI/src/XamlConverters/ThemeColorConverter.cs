/*
 * Binding converter turning a theme color or theme gradient into a brush through its designer
 * color form; conversion runs one way only.
 */
using System;
using System.Windows.Data;
using TorveNor.ServiceLayer.Services.Theme;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.XamlConverters
{
    public class ThemeColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DesignerColor color = null;
            // Either source type is first brought to a DesignerColor, so both share the same brush
            // conversion.
            if (value is ThemeColor)
            {
                color = ((ThemeColor) value).ToDesignerColor();
            }
            else if (value is ThemeGradient)
            {
                color = ((ThemeGradient)value).ToDesignerColor();
            }

            return color.ConvertToBrush();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns null for any input, so nothing converts back from a brush.
            return null;
        }
    }
}
