/*
 * Stores Guids as the 16 bytes from ToByteArray in binary form and as the default hyphenated text
 * in JSON, which the Guid string constructor parses back.
 */
using System;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    public class GuidTypeConverter : WritableTypeConverter
    {
        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            return new Guid(data);
        }

        public byte[] GetBytes(object data, DataGraph graph)
        {
            return ((Guid)data).ToByteArray();
        }

        public string GetJsonString(object data, DataGraph graph)
        {
            return data.ToString();
        }

        public object GetValueFromJson(string data, DataGraph graph, Type targetType)
        {
            return new Guid(data);
        }
    }
}
