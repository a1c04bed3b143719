/*
 * Converts decimals through text in two ways. Binary storage reuses the String converter: it
 * writes the UTF-16 bytes of data.ToString() and reads them back with Decimal.Parse, both under
 * the current culture. JSON uses the invariant culture in both directions. JSON failures are
 * logged with the offending value and then rethrown.
 */
using System;
using System.Linq;
using System.Text;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    internal class DecimalTypeConverter : WritableTypeConverter
    {
        /// <summary>
        /// Fetched lazily from the factory the first time either binary method runs, then reused.
        /// </summary>
        private WritableTypeConverter stringConverter;
        
        Log log = new Log(typeof(DecimalTypeConverter));
        #region IValueConverter Members

        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            if (stringConverter == null)
                stringConverter = WritableTypeConverterFactory.Instance.GetConverter(typeof(String));

            string dVal = (string)stringConverter.GetValue(data, graph, targetType);

            return Decimal.Parse(dVal);
        }

        public byte[] GetBytes(object data, DataGraph graph)
        {
            if (stringConverter == null)
                stringConverter = WritableTypeConverterFactory.Instance.GetConverter(typeof(String));


            return stringConverter.GetBytes(data.ToString(), graph);
        }

        /// <summary>
        /// A non-decimal argument fails the cast, is logged and is rethrown. The value 1.5m gives
        /// "1.5" whatever the current culture.
        /// </summary>
        public string GetJsonString(object data, DataGraph graph)
        {
            try
            {
                Decimal val = (Decimal)data;

                return val.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                log.Error(ex, "Error getting Json string from object: " + data);
                throw;
            }
        }

        public object GetValueFromJson(string data, DataGraph graph, Type targetType)
        {
            try
            {
                return Decimal.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                log.Error(ex, String.Format("Error parsing text '{0}' to decimal", data));
                throw;
            }
        }

        #endregion
    }
}
