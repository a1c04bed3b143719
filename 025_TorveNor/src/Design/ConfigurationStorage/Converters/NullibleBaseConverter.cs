/*
 * Wraps the factory's converter for T so that null can be stored. Null becomes an empty byte array
 * or a null JSON string, and empty or null input reads back as null. Non-null values and inputs go
 * unchanged to the inner converter, which is looked up on first use and cached.
 */
using System;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    public class NullibleBaseConverter<T> : WritableTypeConverter
    {
        private WritableTypeConverter realConverter;

        /// <summary>
        /// Passes a null target type to the inner converter and casts its result to T1.
        /// </summary>
        public T1 GetValue<T1>(byte[] data, DataGraph graph)
        {
            return (T1)GetValue(data, graph, null);
        }

        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            EnsureConverter();
            // An empty array is what GetBytes writes for null, so the pair round-trips null.
            if (data == null || data.Length == 0)
            {
                return null;
            }
            return realConverter.GetValue(data, graph, targetType);
        }

        public byte[] GetBytes(object data, DataGraph graph)
        {
            EnsureConverter();
            if (data == null)
            {
                return new byte[0];
            }
            return realConverter.GetBytes(data, graph);
        }

        public string GetJsonString(object data, DataGraph graph)
        {
            EnsureConverter();
            // Null is not passed to the inner converter; it is written as a null string.
            if (data == null)
            {
                return null;
            }
            return realConverter.GetJsonString(data, graph);
        }

        public object GetValueFromJson(string data, DataGraph graph, Type targetType)
        {
            EnsureConverter();
            if (data == null)
            {
                return null;
            }
            return realConverter.GetValueFromJson(data, graph, targetType);
        }

        private void EnsureConverter()
        {
            if (realConverter == null)
            {
                realConverter = WritableTypeConverterFactory.Instance.GetConverter(typeof(T));
            }
        }
    }
}
