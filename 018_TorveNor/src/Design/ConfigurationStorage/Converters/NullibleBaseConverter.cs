/*
 * Adds null handling around the converter registered for T, which is looked up from the factory on
 * first use and then cached. Null is written as an empty byte array or a null JSON string. Null or
 * empty input reads back as null. Any other value is handed to the inner converter unchanged.
 */
using System;
using System.Text;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    public class NullibleBaseConverter<T> : WritableTypeConverter
    {
        private WritableTypeConverter realConverter;

        /// <summary>
        /// Typed shortcut that passes null as targetType, so the inner converter receives no target
        /// type.
        /// </summary>
        public T1 GetValue<T1>(byte[] data, DataGraph graph)
        {
            return (T1)GetValue(data, graph, null);
        }

        #region IValueConverter Members

        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            if (realConverter == null)
                realConverter = WritableTypeConverterFactory.Instance.GetConverter(typeof(T));

            // The inner converter is fetched before this check, so the factory is consulted even
            // when the value turns out to be null or empty.
            if (data == null || data.Length == 0)
                return null;

            return realConverter.GetValue(data, graph, targetType);
        }

        public byte[] GetBytes(object data, DataGraph graph)
        {
            if (realConverter == null)
                realConverter = WritableTypeConverterFactory.Instance.GetConverter(typeof(T));

            if (data == null)
                return new byte[0];

            return realConverter.GetBytes(data, graph);
        }

        public string GetJsonString(object data, DataGraph graph)
        {
            if (realConverter == null)
                realConverter = WritableTypeConverterFactory.Instance.GetConverter(typeof(T));

            if (data == null)
                return null;

            return realConverter.GetJsonString(data, graph);
        }

        public object GetValueFromJson(string data, DataGraph graph, Type targetType)
        {
            if (realConverter == null)
                realConverter = WritableTypeConverterFactory.Instance.GetConverter(typeof(T));

            if (data == null)
                return null;

            return realConverter.GetValueFromJson(data, graph, targetType);
        }

        #endregion
    }
}
