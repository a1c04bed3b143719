/*
 * Static step methods that turn decimals into display strings and back, all under the current
 * thread culture: currency formatting, a currency parser with a lenient fallback, and custom
 * numeric format strings.
 */
using TorveNor.Design.Flow.StepImplementations;
using System.Globalization;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    [EmbeddedElement]
    [ShapeImageAndColorProvider(null, "flow step images|math.svg")]
    [AutoRegisterMethodsOnClass(true, "Data", "Numbers", "Format")]
    public static class FormatNumberSteps
    {
        public static string FormatAsCurrency(decimal value)
        {
            // The C format takes the current culture's currency symbol and decimal places, so
            // 1234.5 becomes "$1,234.50" under en-US.
            return string.Format("{0:C}", value);
        }

        public static decimal GetValueFromCurrencyFormattedString(string formattedString)
        {
            try
            {
                // The fallback drops a foreign currency symbol but keeps the digits, separators,
                // sign and parentheses, and reads them with the current culture as above.
                return decimal.Parse(formattedString, NumberStyles.Currency);
            }
            catch
            {
                string NumberString = "";
                foreach (char character in formattedString)
                    if (character == '.' || character == ',' || character == '-' || character == '(' || character == ')' || char.IsDigit(character) == true)
                        NumberString += character.ToString();

                // If the filtered text still cannot be read, for example when nothing was kept,
                // this second Parse throws and the exception reaches the caller.
                return decimal.Parse(NumberString, NumberStyles.Currency);
            }
        }

        public static string FormatNumber(decimal value, string format)
        {
            // format is a standard or custom .NET numeric format string, read with the current
            // culture.
            return value.ToString(format);
        }
    }
}
