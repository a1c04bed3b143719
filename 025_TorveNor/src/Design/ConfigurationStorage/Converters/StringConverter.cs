/*
 * Encodes strings as UTF-16 little-endian bytes without a byte order mark, and passes strings
 * through unchanged for JSON.
 */
using System;
using System.Text;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    internal class StringConverter : WritableTypeConverter
    {
        private UnicodeEncoding encoder = new UnicodeEncoding();

        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            // Null and the empty string both encode to zero bytes, so an empty string reads back
            // as null.
            if (data == null || data.Length == 0)
            {
                return null;
            }
            return encoder.GetString(data, 0, data.Length);
        }

        public byte[] GetBytes(object data, DataGraph graph)
        {
            if (data == null)
            {
                return new byte[0];
            }
            return encoder.GetBytes((string)data);
        }

        public string GetJsonString(object data, DataGraph graph)
        {
            // Non-string values give null rather than throwing.
            return data as string;
        }

        public object GetValueFromJson(string data, DataGraph graph, Type targetType)
        {
            return data;
        }
    }
}
