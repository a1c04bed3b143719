/*
 * Adapts four delegates for type T into a WritableTypeConverter. Binary reads and writes go
 * through the byte delegates and JSON goes through the string delegates, with values cast to T
 * before writing. If the byte delegate fails because the stored array is shorter than T, the
 * binary read retries once with a padded buffer.
 */
using System;
using System.Runtime.InteropServices;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    public class BaseWritableConverter<T> : WritableTypeConverter
    {
        ToBytesConverter<T> toBytesMethod;
        FromBytesConverter<T> fromBytesConverter;
        ToJsonStringConverter<T> toJsonMethod;
        FromJsonStringConverter<T> fromJsonMethod;

        public BaseWritableConverter(ToBytesConverter<T> toBytesMethod,
                                     FromBytesConverter<T> fromBytesConverter,
                                     ToJsonStringConverter<T> toJsonString,
                                     FromJsonStringConverter<T> fromJsonString)
        {
            this.toBytesMethod = toBytesMethod;
            this.fromBytesConverter = fromBytesConverter;
            this.toJsonMethod = toJsonString;
            this.fromJsonMethod = fromJsonString;
        }

        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            try
            {
                // The delegate always starts reading at offset 0.
                return fromBytesConverter(data, 0);
            }
            catch (Exception ex)
            {
                // Only this exact exception message triggers the retry; any other failure is
                // rethrown with its stack intact.
                if (ex.Message ==
                    "Destination array is not long enough to copy all the items in the collection. Check array index and length.")
                {
                    data = FixData(data);
                    return fromBytesConverter(data, 0);
                }
                else
                {
                    throw;
                }
            }
        }

        public byte[] GetBytes(object data, DataGraph graph)
        {
            // data must be a T, or the cast throws.
            return toBytesMethod((T) data);
        }

        public string GetJsonString(object data, DataGraph graph)
        {
            return toJsonMethod((T) data);
        }
        
        public object GetValueFromJson(string data, DataGraph graph, Type targetType)
        {
            return fromJsonMethod(data);
        }
        
        /// <summary>
        /// The new buffer is as long as T's marshalled size and starts zero-filled. For an int that
        /// is 4, so 2 stored bytes become 4 with the last two set to zero. Input longer than that
        /// size makes CopyTo throw.
        /// </summary>
        private static byte[] FixData(byte[] data)
        {
            int size = Marshal.SizeOf(typeof (T));
            byte[] dataCopy = new byte[size];
            if (BitConverter.IsLittleEndian)
            {
                data.CopyTo(dataCopy, dataCopy.Length - size);
            }
            else
            {
                data.CopyTo(dataCopy, 0);
            }
            return dataCopy;
        }
    }
}
