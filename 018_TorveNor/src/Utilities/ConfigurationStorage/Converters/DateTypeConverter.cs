/*
 * Converts Date values to and from stored forms through their tick count. The binary path hands
 * the ticks to whatever converter the factory returns for long, fetched on first use and cached in
 * a field shared by GetValue and GetBytes. The JSON path writes and parses the ticks as a plain
 * decimal string itself.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage;
using System;
using System.Text;

namespace TorveNor.Utilities.ConfigurationStorage.Converters
{
    public class DateTypeConverter : WritableTypeConverter
    {
        private WritableTypeConverter baseConverter;
        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            // Filled lazily, so either binary method may be called first.
            if (baseConverter == null)
                baseConverter = WritableTypeConverterFactory.Instance.GetObject(typeof(long));

            long ticks = (long)baseConverter.GetValue(data, graph, typeof(long));
            Date date = new Date();
            date.DateTicks = ticks;
            return date;
        }

        public byte[] GetBytes(object data, DataGraph graph)
        {
            if (baseConverter == null)
                baseConverter = WritableTypeConverterFactory.Instance.GetObject(typeof(long));

            // A null or non-Date argument makes the as-cast give null, and reading DateTicks then
            // throws NullReferenceException.
            return baseConverter.GetBytes((data as Date).DateTicks, graph);
        }

        public string GetJsonString(object data, DataGraph graph)
        {
            return ((Date)data).DateTicks.ToString();
        }
        
        public object GetValueFromJson(string data, DataGraph graph, Type targetType)
        {
            // long.Parse throws on text that is not an integer or that overflows a long.
            long ticks = long.Parse(data);
            Date date = new Date();
            date.DateTicks = ticks;
            return date;
        }
    }
}
