/*
 * Maps a Corners flag set to a CornerRadius: each selected corner gets the radius passed as the
 * converter parameter and every other corner gets zero. The reverse maps a CornerRadius back to
 * the flags of its nonzero corners. Any other value or target type throws. CornerRadius comes from
 * the assembly bound to the wpf extern alias.
 */
extern alias wpf;

namespace NorbeTix.UI.XamlConverters
{
    using System;
    using System.Windows;
    using CornerRadius = wpf::System.Windows.CornerRadius;
    using System.Windows.Data;
    using Controls;

    public sealed class EnumToCornerRadiusConverter : IValueConverter
    {
        #region IValueConverter Implmentation

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is Corners && targetType == typeof(CornerRadius))
            {
                // Each corner tests its own bit. For UseTopLeft | UseBottomRight with parameter
                // 4.0 the result is TopLeft 4, TopRight 0, BottomRight 4, BottomLeft 0. The
                // parameter must be a boxed double, because unboxing any other type throws.
                return new CornerRadius()
                {
                    TopLeft = Corners.UseTopLeft == (Corners.UseTopLeft & (Corners)value) ? (double)parameter : 0,
                    TopRight = Corners.UseTopRight == (Corners.UseTopRight & (Corners)value) ? (double)parameter : 0,
                    BottomRight = Corners.UseBottomRight == (Corners.UseBottomRight & (Corners)value) ? (double)parameter : 0,
                    BottomLeft = Corners.UseBottomLeft == (Corners.UseBottomLeft & (Corners)value) ? (double)parameter : 0,
                };
            }
            else
            {
                throw new InvalidOperationException("Invalid converter usage.");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is CornerRadius && targetType == typeof(Corners))
            { 
                // Radius sizes are lost here: any nonzero corner just sets its flag, whatever its
                // size.
                Corners corners = Corners.None;
                if (((CornerRadius)value).TopLeft != 0)
                    corners |= Corners.UseTopLeft;

                if (((CornerRadius)value).TopRight != 0)
                    corners |= Corners.UseTopRight;

                if (((CornerRadius)value).BottomLeft != 0)
                    corners |= Corners.UseBottomLeft;

                if (((CornerRadius)value).BottomRight != 0)
                    corners |= Corners.UseBottomRight;

                return corners;
            }
            else
            {
                throw new InvalidOperationException("Invalid converter usage.");
            }
        }

        #endregion
    }
}
