/*
 * Stores a Type by its FullName, as UTF-16 text through StringConverter in binary and as plain
 * text in JSON. Reading looks the name up again with TypeUtilities.FindTypeByFullName.
 */
using System;
using System.Text;
using TorveNor.Utilities;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    class TypeTypeConverter : WritableTypeConverter
    {
        StringConverter sc = new StringConverter();

        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            // The stored name carries no assembly name, only the namespace-qualified type name.
            string type = sc.GetValue(data, graph, typeof(string)) as string;
            Type targetType1 = TypeUtilities.FindTypeByFullName(type, true);
            if (targetType1 == null)
            {
                // A name that resolves to no type raises LoggedException with that name instead of
                // returning null.
                throw new LoggedException("Could not find type " + type);
            }
            return targetType1;
        }


        public byte[] GetBytes(object data, DataGraph graph)
        {
            return sc.GetBytes(((Type) data).FullName, graph);
        }

        public string GetJsonString(object data, DataGraph graph)
        {
            return ((Type) data).FullName;
        }

        public object GetValueFromJson(string data, DataGraph graph, Type targetType)
        {
            // The JSON text is looked up directly, with the same failure rule as the binary path.
            Type targetType1 = TypeUtilities.FindTypeByFullName(data, true);
            if (targetType1 == null)
            {
                throw new LoggedException("Could not find type " + data);
            }
            return targetType1;
        }
        
    }
}
