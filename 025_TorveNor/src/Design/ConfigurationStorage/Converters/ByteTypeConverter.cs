/*
 * Stores a single byte as a one-element array in binary form and as Base64 text in JSON, so 255 is
 * written as "/w==". Only the first byte of either input is read back.
 */
using System;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    internal class ByteTypeConverter : WritableTypeConverter
    {
        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            return data[0];
        }

        public byte[] GetBytes(object data, DataGraph graph)
        {
            return new byte[] { (byte)data };
        }

        public string GetJsonString(object data, DataGraph graph)
        {
            return Convert.ToBase64String(new byte[] { (byte)data });
        }

        public object GetValueFromJson(string data, DataGraph graph, Type targetType)
        {
            return Convert.FromBase64String(data)[0];
        }
    }
}
