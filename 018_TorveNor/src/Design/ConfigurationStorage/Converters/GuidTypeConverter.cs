/*
 * Converts Guids. The binary form is the 16 bytes from ToByteArray, and reading expects an array
 * of exactly that size. The JSON form is the default hyphenated string, parsed back by the Guid
 * string constructor.
 */
using System;
using TorveNor.Utilities.Data;


namespace TorveNor.Design.ConfigurationStorage.Converters
{
    public class GuidTypeConverter : WritableTypeConverter
    {
        #region IValueConverter Members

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

        #endregion
    }
}
