/*
 * Stores enum values by name: the binary form is the StringConverter bytes of ToString() and the
 * JSON form is the plain name. Reads parse case-insensitively against targetType after unwrapping
 * Nullable<TEnum>, so the caller must pass the target type.
 */
using System;
using TorveNor.Utilities;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    internal class EnumConverter : WritableTypeConverter
    {
        private StringConverter sc = new StringConverter();

        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            // For a nullable target such as Nullable<Color>, Enum.Parse needs the underlying Color
            // and not the nullable wrapper.
            if (targetType != null && targetType.IsGenericType && TypeExtensions.IsNullable(targetType))
            {
                targetType = Nullable.GetUnderlyingType(targetType);
            }

            return Enum.Parse(targetType, (string)sc.GetValue(data, graph, typeof(string)), true);
        }

        public byte[] GetBytes(object data, DataGraph graph)
        {
            return sc.GetBytes(data.ToString(), graph);
        }

        public string GetJsonString(object data, DataGraph graph)
        {
            // A null value yields a null JSON string instead of throwing.
            if (data == null)
            {
                return null;
            }
            return data.ToString();
        }

        public object GetValueFromJson(string data, DataGraph graph, Type targetType)
        {
            if (targetType != null && targetType.IsGenericType && TypeExtensions.IsNullable(targetType))
            {
                targetType = Nullable.GetUnderlyingType(targetType);
            }
            return Enum.Parse(targetType, data, true);
        }
    }
}
