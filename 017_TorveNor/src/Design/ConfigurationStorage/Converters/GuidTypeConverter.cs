/*
 * Stores a Guid as the 16 bytes from ToByteArray, and in JSON as its default hyphenated text.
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
            try
            {
                return new Guid(data);
            }
            catch (Exception)
            {
                // Text that is not a Guid is returned as the string itself, so callers can receive
                // a string instead of a Guid.
                return data;
            }
        }
    }
}
