/*
 * Converts DateTime through its tick count, as eight BitConverter bytes in binary form and as
 * decimal tick text in JSON. The Kind is not stored, so values read back as Unspecified, except
 * zero ticks, which FromTicks returns as UTC.
 */
using System;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    internal class DateTimeConverter : WritableTypeConverter
    {
        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            return FromTicks(BitConverter.ToInt64(data, 0));
        }

        public byte[] GetBytes(object data, DataGraph graph)
        {
            return BitConverter.GetBytes(((DateTime)data).Ticks);
        }

        public string GetJsonString(object data, DataGraph graph)
        {
            return ((DateTime)data).Ticks.ToString();
        }

        public object GetValueFromJson(string data, DataGraph graph, Type targetType)
        {
            return FromTicks(long.Parse(data));
        }

        private static DateTime FromTicks(long ticks)
        {
            DateTime value = new DateTime(ticks);
            // DateTime equality compares ticks only, so this matches any value with zero ticks,
            // whatever its Kind.
            if (value == DateTime.MinValue)
            {
                return new DateTime(0L, DateTimeKind.Utc);
            }
            return value;
        }
    }
}
