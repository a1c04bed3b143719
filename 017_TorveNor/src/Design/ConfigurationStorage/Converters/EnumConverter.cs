/*
 * Stores enum values by name: binary as a UTF-16 string through StringConverter, and JSON as plain
 * text. Reading parses the name into the target type, ignoring case.
 */
using System;
using System.Text;
using TorveNor.Utilities;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    class EnumConverter : WritableTypeConverter
    {
        StringConverter sc = new StringConverter();

        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            // A nullable enum target is reduced to its enum type so that Enum.Parse receives an
            // enum.
            if (targetType != null && targetType.IsGenericType && targetType.IsNullable())
            {
                targetType = Nullable.GetUnderlyingType(targetType);
            }

            return Enum.Parse(targetType, (string)sc.GetValue(data, graph, typeof(string)), true);
        }


        public byte[] GetBytes(object data, DataGraph graph)
        {
            // ToString gives the member name, a comma-separated list for combined flags, or the
            // number for unnamed values; Enum.Parse accepts all three.
            return sc.GetBytes(data.ToString(), graph);
        }

        public string GetJsonString(object data, DataGraph graph)
        {
            if (data == null)
                return null;
            return data.ToString();
        }

        public object GetValueFromJson(string data, DataGraph graph, Type targetType)
        {
            if (targetType != null && targetType.IsGenericType && targetType.IsNullable())
            {
                targetType = Nullable.GetUnderlyingType(targetType);
            }

            return Enum.Parse(targetType, data, true);
        }

    }
}
