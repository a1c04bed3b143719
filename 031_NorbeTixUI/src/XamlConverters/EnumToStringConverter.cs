/*
 * Converts both ways between enum values and their names, and the target type alone picks the
 * direction. String or object targets get the value's text. Enum and nullable-enum targets get the
 * parsed member.
 */
namespace NorbeTix.UI.XamlConverters
{
    using System;
    using System.Linq;
    using System.Windows.Data;

    public sealed class EnumToStringConverter : IValueConverter
    {
        #region IValueConverter Implementation

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType == typeof(string) || targetType == typeof(object))
            {
                return value == null ? String.Empty : value.ToString();
            }
            else
            {
                string valueString;
                if (targetType.IsEnum)
                {
                    // Only a string that exactly matches a member name, case-sensitively, is
                    // parsed. Numeric strings, non-string values and unknown names all give null.
                    valueString = value as string ?? String.Empty;
                    var names = Enum.GetNames(targetType);
                    if (names != null && names.Contains(valueString, StringComparer.InvariantCulture))
                        return Enum.Parse(targetType, valueString, false);
                    else
                        return null;
                }
                else if (targetType.IsNullableType() && targetType.IsEnumOrNullableEnum())
                {
                    valueString = value as string;
                    // Blank text means no value for a nullable enum. Otherwise it recurses with
                    // the underlying enum type.
                    if (String.IsNullOrWhiteSpace(valueString)) return (null);
                    else return Convert(valueString, targetType.GetGenericArguments()[0], parameter, culture);
                }
                else
                {
                    throw new InvalidOperationException("Unknown conversion.");
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Reuses the same logic, because the target type decides the direction.
            return Convert(value, targetType, parameter, culture);
        }

        #endregion
    }
}
