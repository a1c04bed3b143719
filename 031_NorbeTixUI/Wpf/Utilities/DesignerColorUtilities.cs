// The client's conversions between the platform's DesignerColor and WPF colors and brushes (written from their callers)
namespace NorbeTix.UI.Utilities
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using TorveNor.ServiceLayer.Services.Theme;

    public static class DesignerColorUtilities
    {
        /// <summary>
        /// The brush a designer color paints with: a solid color, a linear or radial gradient, or the
        /// application's brush resource of that key.
        /// </summary>
        public static Brush ConvertToBrush(this DesignerColor color)
        {
            if (color == null)
                return null;
            Brush brush;
            switch (color.Type)
            {
                case ThemeGradientType.Key:
                    return Application.Current != null ? Application.Current.TryFindResource(color.ThemeBrushKey) as Brush : null;
                case ThemeGradientType.LinearGradient:
                case ThemeGradientType.LinearHorizontal:
                case ThemeGradientType.LinearDiagonalTopLeftToBottomRight:
                    Point start, end;
                    ToPoints(color.GradientDirection, out start, out end);
                    brush = new LinearGradientBrush(GradientStops(color), start, end);
                    break;
                case ThemeGradientType.RadialGradient:
                    brush = new RadialGradientBrush(GradientStops(color));
                    break;
                default:
                    brush = new SolidColorBrush(ColorUtilities.GetColorFromString(color.ColorName));
                    break;
            }
            brush.Opacity = color.Opacity;
            return brush;
        }

        public static DesignerColor ConvertToDesignerColor(this Color color)
        {
            return new DesignerColor() { Type = ThemeGradientType.SolidColor, ColorName = ColorUtilities.GetStringFromColor(color) };
        }

        /// <summary>
        /// A designer color that paints with the application's brush resource of this key.
        /// </summary>
        public static DesignerColor ConvertToDesignerColor(this string resourceKey)
        {
            return new DesignerColor() { Type = ThemeGradientType.Key, ThemeBrushKey = resourceKey };
        }

        public static DesignerColor ConvertToDesignerColor(Brush brush)
        {
            SolidColorBrush solid = brush as SolidColorBrush;
            if (solid != null)
            {
                DesignerColor result = solid.Color.ConvertToDesignerColor();
                result.Opacity = solid.Opacity;
                return result;
            }
            GradientBrush gradient = brush as GradientBrush;
            if (gradient == null)
                return null;
            DesignerColor color = new DesignerColor() { Opacity = gradient.Opacity };
            color.GradientDefinition = gradient.GradientStops
                .Select(s => new DesignerGradient() { Color = ColorUtilities.GetStringFromColor(s.Color), Offset = s.Offset }).ToArray();
            LinearGradientBrush linear = brush as LinearGradientBrush;
            if (linear != null)
            {
                color.Type = ThemeGradientType.LinearGradient;
                color.GradientDirection = FromPoints(linear.StartPoint, linear.EndPoint);
            }
            else
                color.Type = ThemeGradientType.RadialGradient;
            return color;
        }

        /// <summary>
        /// The theme color (unnamed) of a solid designer color.
        /// </summary>
        public static ThemeColor ConvertToThemeColor(this DesignerColor color)
        {
            return new ThemeColor() { Color = color.ColorName };
        }

        /// <summary>
        /// The theme gradient (unnamed) of a designer color: its type and color, the start and end points
        /// of its direction ("x,y") and its stops as breaks.
        /// </summary>
        public static ThemeGradient ConvertToThemeGradient(this DesignerColor color)
        {
            Point start, end;
            ToPoints(color.GradientDirection, out start, out end);
            return new ThemeGradient()
            {
                GradientType = color.Type,
                Color = color.ColorName,
                StartPoint = string.Format(CultureInfo.InvariantCulture, "{0},{1}", start.X, start.Y),
                EndPoint = string.Format(CultureInfo.InvariantCulture, "{0},{1}", end.X, end.Y),
                Gradients = (color.GradientDefinition ?? new DesignerGradient[0])
                    .Select(g => new ThemeGradientBreak() { Color = g.Color, Offset = g.Offset }).ToArray()
            };
        }

        public static bool AreEquals(DesignerColor x, DesignerColor y)
        {
            if (x == null || y == null)
                return x == null && y == null;
            return x.Equals(y);
        }

        /// <summary>
        /// The compass direction a gradient runs in, from its start and end points ("x,y").
        /// </summary>
        public static DesignerGradientDirection FromPoints(string startPoint, string endPoint)
        {
            return FromPoints(Point.Parse(startPoint ?? "0,0"), Point.Parse(endPoint ?? "0,1"));
        }

        public static DesignerGradientDirection FromPoints(Point start, Point end)
        {
            // Clockwise from North, with y growing downwards
            double angle = Math.Atan2(end.X - start.X, start.Y - end.Y) * 180 / Math.PI;
            return (DesignerGradientDirection)(((int)Math.Round(angle / 45) + 8) % 8);
        }

        /// <summary>
        /// A brush that stands out against the color (its contrast color), or the fallback where the color
        /// is not a solid one.
        /// </summary>
        public static Brush GetContrast(DesignerColor color, Brush fallback)
        {
            if (color == null || color.Type != ThemeGradientType.SolidColor || string.IsNullOrEmpty(color.ColorName))
                return fallback;
            return new SolidColorBrush(ColorUtilities.GetColorFromString(color.ColorName).GetContrastColor());
        }

        private static GradientStopCollection GradientStops(DesignerColor color)
        {
            return new GradientStopCollection((color.GradientDefinition ?? new DesignerGradient[0]).Select(g => g.ToGradientStop()));
        }

        private static void ToPoints(DesignerGradientDirection direction, out Point start, out Point end)
        {
            double angle = (int)direction * Math.PI / 4;
            double dx = Math.Round(Math.Sin(angle), 3) / 2, dy = -Math.Round(Math.Cos(angle), 3) / 2;
            start = new Point(0.5 - dx, 0.5 - dy);
            end = new Point(0.5 + dx, 0.5 + dy);
        }
    }
}
