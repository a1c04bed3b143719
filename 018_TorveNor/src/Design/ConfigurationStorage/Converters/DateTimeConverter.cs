/*
 * Stores a DateTime as its Ticks count. The binary form is the eight bytes BitConverter gives in
 * the machine's byte order, and the JSON form is the tick count as decimal text. Kind is not kept
 * in either form, so values are rebuilt from ticks alone.
 */
using System;
using System.Text;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    internal class DateTimeConverter:WritableTypeConverter
    {
        #region IValueConverter Members

        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            return new DateTime(BitConverter.ToInt64(data, 0));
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
            Int64 l = Int64.Parse(data);

            return new DateTime(l);
        }

        #endregion
    }
}
