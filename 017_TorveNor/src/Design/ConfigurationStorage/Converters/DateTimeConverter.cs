/*
 * Stores a DateTime as its tick count: eight BitConverter bytes in binary, and a decimal string in
 * JSON. Kind is not stored, so values read back as Unspecified, except tick 0, which comes back as
 * UTC.
 */
using System;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    class DateTimeConverter : WritableTypeConverter
    {
        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            DateTime date = new DateTime(BitConverter.ToInt64(data, 0));
            // DateTime equality compares ticks only, so this matches any value with zero ticks,
            // whatever its Kind.
            if (date == DateTime.MinValue)
            {
                return new DateTime(0, DateTimeKind.Utc);
            }
            return date;
        }


        public byte[] GetBytes(object data, DataGraph graph)
        {
            return BitConverter.GetBytes(((DateTime)data).Ticks);
        }

        public string GetJsonString(object data, DataGraph graph)
        {
            return ((DateTime) data).Ticks.ToString();
        }
        
        public object GetValueFromJson(string data, DataGraph graph, Type targetType)
        {
            // long.Parse uses the current culture here.
            long ticks = long.Parse(data);
            DateTime date = new DateTime(ticks);
            if (date == DateTime.MinValue)
            {
                return new DateTime(0, DateTimeKind.Utc);
            }
            return date;
        }
    }
}
