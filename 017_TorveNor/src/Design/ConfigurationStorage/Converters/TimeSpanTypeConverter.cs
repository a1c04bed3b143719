/*
 * Stores a TimeSpan as its tick count: eight BitConverter bytes in binary, and a decimal string in
 * JSON. One second is 10000000 ticks.
 */
using System;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    class TimeSpanTypeConverter : WritableTypeConverter
    {
        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            // Reads eight bytes from offset 0, so shorter input throws.
            return new TimeSpan(BitConverter.ToInt64(data, 0));
        }

        public byte[] GetBytes(object data, DataGraph graph)
        {
            return BitConverter.GetBytes(((TimeSpan)data).Ticks);
        }

        public string GetJsonString(object data, DataGraph graph)
        {
            return ((TimeSpan) data).Ticks.ToString();
        }

        public object GetValueFromJson(string data, DataGraph graph, Type targetType)
        {
            return TimeSpan.FromTicks(long.Parse(data));
        }
    }
}
