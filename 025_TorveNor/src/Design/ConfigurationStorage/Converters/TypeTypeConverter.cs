/*
 * Stores a Type by its FullName, as StringConverter bytes or as plain JSON text, and resolves the
 * name back through TypeUtilities.FindTypeByFullName. A name that cannot be resolved raises an
 * exception naming it instead of returning null.
 */
using System;
using TorveNor.Utilities;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    internal class TypeTypeConverter : WritableTypeConverter
    {
        private StringConverter sc = new StringConverter();

        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            return FindType(sc.GetValue(data, graph, typeof(string)) as string);
        }

        public byte[] GetBytes(object data, DataGraph graph)
        {
            return sc.GetBytes(((Type)data).FullName, graph);
        }

        public string GetJsonString(object data, DataGraph graph)
        {
            return ((Type)data).FullName;
        }

        public object GetValueFromJson(string data, DataGraph graph, Type targetType)
        {
            return FindType(data);
        }

        /// <summary>
        /// Empty binary data also reaches this with a null name, because StringConverter returns
        /// null for zero bytes.
        /// </summary>
        private static Type FindType(string fullName)
        {
            Type type = TypeUtilities.FindTypeByFullName(fullName, true);
            if (type == null)
            {
                throw new Exception("Could not find type " + fullName);
            }
            return type;
        }
    }
}
