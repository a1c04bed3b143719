/*
 * Wraps the factory's converter for T and adds null handling. A null value is written as an empty
 * byte array or a null JSON string. Null or empty input reads back as null, and every other value
 * passes straight to the wrapped converter.
 */
using System;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    public class NullibleBaseConverter<T> : WritableTypeConverter
    {
        /// <summary>
        /// Fetched from the factory on the first call to any method and reused by all four methods.
        /// </summary>
        WritableTypeConverter realConverter;

        /// <summary>
        /// Passes no target type to the wrapped converter and casts the result to T1.
        /// </summary>
        public T1 GetValue<T1>(byte[] data, DataGraph graph)
        {
            return (T1)GetValue(data, graph, null);
        }

        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            if (realConverter == null)
            {
                realConverter = WritableTypeConverterFactory.Instance.GetConverter(typeof(T));
            }

            // The wrapped converter has already been fetched at this point, so the lookup happens
            // even for empty data.
            if (data == null || data.Length == 0)
                return null;

            return realConverter.GetValue(data, graph, targetType);
        }

        public byte[] GetBytes(object data, DataGraph graph)
        {
            if (realConverter == null)
            {
                realConverter = WritableTypeConverterFactory.Instance.GetConverter(typeof(T));
            }

            if (data == null)
            {
                return new byte[0];
            }
            return realConverter.GetBytes(data, graph);
        }

        public string GetJsonString(object data, DataGraph graph)
        {
            if (realConverter == null)
            {
                realConverter = WritableTypeConverterFactory.Instance.GetConverter(typeof(T));
            }

            if (data == null)
                return null;

            return realConverter.GetJsonString(data, graph);
        }

        public object GetValueFromJson(string data, DataGraph graph, Type targetType)
        {
            if (realConverter == null)
            {
                realConverter = WritableTypeConverterFactory.Instance.GetConverter(typeof(T));
            }

            if (data == null)
                return null;

            return realConverter.GetValueFromJson(data, graph, targetType);
        }
    }
}
