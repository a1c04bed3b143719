/*
 * Converts decimal values. The binary form is the string converter's bytes of the number's text,
 * and the JSON form is invariant-culture text. The binary path formats and parses with the current
 * culture while JSON uses the invariant culture, so the two forms are not interchangeable across
 * cultures. JSON failures are logged with the offending input and then rethrown.
 */
using System;
using System.Globalization;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    internal class DecimalTypeConverter : WritableTypeConverter
    {
        private Log log = new Log(typeof(DecimalTypeConverter));
        private WritableTypeConverter stringConverter;

        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            EnsureStringConverter();
            string text = (string)stringConverter.GetValue(data, graph, targetType);
            return decimal.Parse(text);
        }

        public byte[] GetBytes(object data, DataGraph graph)
        {
            EnsureStringConverter();
            return stringConverter.GetBytes(data.ToString(), graph);
        }

        public string GetJsonString(object data, DataGraph graph)
        {
            try
            {
                decimal value = (decimal)data;
                return value.ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                // When data is null the cast throws, and the logged text ends after the colon
                // because the concatenated null adds nothing.
                log.Error(ex, "Error getting Json string from object: " + (data != null ? data.ToString() : null));
                throw;
            }
        }

        public object GetValueFromJson(string data, DataGraph graph, Type targetType)
        {
            try
            {
                return decimal.Parse(data, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                log.Error(ex, string.Format("Error parsing text '{0}' to decimal", data));
                throw;
            }
        }

        /// <summary>
        /// Fetches the string converter from the factory on first binary use rather than at
        /// construction, then reuses it.
        /// </summary>
        private void EnsureStringConverter()
        {
            if (stringConverter == null)
            {
                stringConverter = WritableTypeConverterFactory.Instance.GetConverter(typeof(string));
            }
        }
    }
}
