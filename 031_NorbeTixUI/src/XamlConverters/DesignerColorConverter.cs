/*
 * Turns DesignerColor values, Color values or color strings into brushes for XAML bindings, and
 * turns brushes back into DesignerColor values. The actual conversions are left to
 * DesignerColorUtilities and ColorUtilities.
 */
using System;
using System.Windows.Data;
using NorbeTix.UI.Utilities;
using System.Windows.Media;
using System.Windows;

namespace NorbeTix.UI.XamlConverters
{
    public class DesignerColorConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DesignerColor) return DesignerColorUtilities.ConvertToBrush((DesignerColor)value);

            // added this (BACKWARD COMPATIBILITY) //
            if (value is Color) return new SolidColorBrush((Color)value);


            // Convert a string to a SolidBrush//
            if (value is string) return new SolidColorBrush(ColorUtilities.GetColorFromString((string)value));

            // Any other type, including null, gives null, so the target gets no brush.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Every brush comes back as a DesignerColor, even when the source was a Color or a
            // string.
            if (value is Brush) return DesignerColorUtilities.ConvertToDesignerColor((Brush)value);

            return null;
        }

        #endregion
    }
}
