/*
 * Converts calendar item colour values into brushes for binding, and brushes back into
 * DesignerColor values. A DesignerColor, a Color or a colour string each becomes a brush. A null
 * value with a Background or Foreground parameter falls back to a default named colour, and any
 * other input gives null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls.CalendarViews
{
	public class CalendarItemColorConverter : IValueConverter
	{
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
            if (value == null && parameter != null)
            {
                DesignerColor color = new DesignerColor();
                // Any other non-null parameter leaves ColorName unset, so ConvertToBrush receives
                // a DesignerColor with no name.
                if ((parameter as string) == "Background")
                    color.ColorName = "PeachPuff";

                if ((parameter as string) == "Foreground")
                    color.ColorName = "Black";

                return DesignerColorUtilities.ConvertToBrush(color);
            }
            else if (value is DesignerColor)
            {
                return DesignerColorUtilities.ConvertToBrush((DesignerColor)value);
            }
            else if (value is Color)
            {
                return new SolidColorBrush((Color)value);
            }
            else if (value is string)
            {
                return new SolidColorBrush(ColorUtilities.GetColorFromString((string)value));
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Brush)
                return DesignerColorUtilities.ConvertToDesignerColor((Brush)value);

            return null;
        }
    }
}
