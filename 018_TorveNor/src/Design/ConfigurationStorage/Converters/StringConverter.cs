/*
 * Converts strings to UTF-16 bytes and passes them through unchanged for JSON. Null and empty
 * strings are both written as zero bytes, and zero bytes read back as null, so an empty string
 * returns as null. For example, "hi" becomes four bytes.
 */
using System;
using System.Text;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    internal class StringConverter : WritableTypeConverter
    {
        #region IValueConverter Members

        // stored as NVARCHAR which is UTF-16 always
        private UnicodeEncoding encoder = new UnicodeEncoding();

        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            if (data == null || data.Length == 0)
                return null;

            return encoder.GetString(data, 0, data.Length);
        }

        public byte[] GetBytes(object data, DataGraph graph)
        {
            if (data == null)
                return new byte[0];

            return encoder.GetBytes((String)data);
        }

        public string GetJsonString(object data, DataGraph graph)
        {
            // Any non-string argument yields null instead of throwing.
            return data as string;
        }

        public object GetValueFromJson(string data, DataGraph graph, Type targetType)
        {
            return data;
        }

        #endregion
    }
}
