/*
 * Stores a byte as a one-element array, and in JSON as the Base64 of that array, so 255 becomes
 * "/w==".
 */
using System;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    class ByteTypeConverter : WritableTypeConverter
    {
        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            // An empty array throws here, and any bytes after the first are ignored.
            return data[0];
        }


        public byte[] GetBytes(object data, DataGraph graph)
        {
            return new byte[] {(byte) data};
        }

        public string GetJsonString(object data, DataGraph graph)
        {
            return Convert.ToBase64String(new []{(byte)data});
        }

        public object GetValueFromJson(string data, DataGraph graph, Type targetType)
        {
            return Convert.FromBase64String(data)[0];
        }
    }
}
