/*
 * Maps a bool to an inverted opacity: true gives the false opacity and false gives the true one.
 * Both come from an optional "true;false" parameter string and default to 1 and 0.
 */
namespace NorbeTix.UI.XamlConverters
{
    using System;

    using Controls;

    using System.Windows.Data;
    using System.Globalization;

    public sealed class InvertBooleanToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double trueValue, falseValue;
            this.GetDoubleValues(parameter as string, out trueValue, out falseValue);
            // Null or non-bool values count as false, so by default they show at opacity 1.
            return (value is bool ? (bool)value : false) ? falseValue : trueValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double trueValue, falseValue;
            this.GetDoubleValues(parameter as string, out trueValue, out falseValue);
            var opacity = value is double ? (double)value : 0.0;
            trueValue = Math.Abs(trueValue - opacity);
            falseValue = Math.Abs(falseValue - opacity);
            // Returns true when the opacity is nearer the false value. With parameter "0.8;0.2"
            // and opacity 0.3 the distances are 0.5 and 0.1, which gives true. Ties give false.
            return trueValue > falseValue;
        }

        private void GetDoubleValues(string input, out double trueValue, out double falseValue)
        {
            trueValue = 1;
            falseValue = 0;
            if (String.IsNullOrWhiteSpace(input)) return;
            var data = input.Split(';');
            if (data == null || data.Length == 0) return;
            if (String.IsNullOrWhiteSpace(data[0]) || !Double.TryParse(data[0], out trueValue)) trueValue = 1;
            if (data.Length > 1 && !String.IsNullOrWhiteSpace(data[1]) && Double.TryParse(data[1], out falseValue)) return;
            falseValue = 0;
        }
    }
}
