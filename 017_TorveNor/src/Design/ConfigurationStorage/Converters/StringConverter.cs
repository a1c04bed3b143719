/*
 * Stores strings as UTF-16 little-endian bytes without a byte order mark, and passes them
 * unchanged through JSON.
 */
using System.Text;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    class StringConverter : WritableTypeConverter
    {
        UnicodeEncoding encoder = new UnicodeEncoding();

        public object GetValue(byte[] data, DataGraph graph, System.Type targetType)
        {
            // Null and empty input both read as null, so an empty string, which is written as zero
            // bytes, reads back as null.
            if (data == null || data.Length == 0)
                return null;
            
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

        public object GetValueFromJson(string data, DataGraph graph, System.Type targetType)
        {
            return data;
        }

        public string GetJsonString(object data, DataGraph graph)
        {
            // A value that is not a string gives null.
            return data as string;
        }
    }
}
