/*
 * Converts a single byte. The binary form is a one-element array, and reading takes only data[0],
 * ignoring any further bytes. The JSON form is the Base64 text of that one byte, so 255 is written
 * as "/w==" and read back as 255.
 */
using System;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    internal class ByteTypeConverter : WritableTypeConverter
    {
        #region IValueConverter Members

        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            return data[0];
        }

        public byte[] GetBytes(object data, DataGraph graph)
        {
            return new byte[]{(byte)data};
        }

        public string GetJsonString(object data, DataGraph graph)
        {
			byte[] bit = new byte[] { (byte)data };
            return Convert.ToBase64String(bit);
        }

        public object GetValueFromJson(string data, DataGraph graph, Type targetType)
        {
            byte[] d = Convert.FromBase64String(data);
            return d[0];
        }

        #endregion
    }
}
