/*
 * Stores a TimeSpan as its tick count: eight BitConverter bytes in machine byte order for binary,
 * and decimal text for JSON. One second is 10000000 ticks, so it is written as "10000000".
 */
using System;
using System.Text;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    internal class TimeSpanTypeConverter:WritableTypeConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Reads the first eight bytes; a shorter array throws.
        /// </summary>
        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            return new TimeSpan(BitConverter.ToInt64(data, 0));
        }

        public byte[] GetBytes(object data, DataGraph graph)
        {
            return BitConverter.GetBytes(((TimeSpan)data).Ticks);
        }

        public string GetJsonString(object data, DataGraph graph)
        {
            return ((TimeSpan)data).Ticks.ToString();
        }

        public object GetValueFromJson(string data, DataGraph graph, Type targetType)
        {
            return TimeSpan.FromTicks(Int64.Parse(data));
        }

        #endregion
    }
}
