/*
 * Converts decimals through text. Binary storage writes the ToString form with the factory's
 * string converter and parses it back. JSON uses the invariant culture, so 1.5m is stored as
 * "1.5".
 */
using System;
using System.Globalization;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    class DecimalTypeConverter : WritableTypeConverter
    {
        /// <summary>
        /// Fetched from the factory on the first binary call and reused afterwards.
        /// </summary>
        WritableTypeConverter stringConverter;

        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            if (stringConverter == null)
            {
                stringConverter = WritableTypeConverterFactory.Instance.GetConverter(typeof(string));
            }

            // Both the binary write and this read use the current culture, so text written under
            // one culture may not parse under another.
            return decimal.Parse((string)stringConverter.GetValue(data, graph, targetType));
        }

        public byte[] GetBytes(object data, DataGraph graph)
        {
            if (stringConverter == null)
            {
                stringConverter = WritableTypeConverterFactory.Instance.GetConverter(typeof(string));
            }

            return stringConverter.GetBytes(data.ToString(), graph);
        }

        public string GetJsonString(object data, DataGraph graph)
        {
            try
            {
                var dec = (decimal) data;
                return dec.ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                // Cast failures, such as a non-decimal object, are wrapped with the object's text.
                throw new LoggedException("Error getting Json string from object: "+ data, ex);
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
                // Parse errors are wrapped with the offending text, e.g. "abc".
                throw new LoggedException(string.Format("Error parsing text '{0}' to decimal", data), ex);
            }
        }

        private Log log = new Log(typeof(DecimalTypeConverter));
    }
}
