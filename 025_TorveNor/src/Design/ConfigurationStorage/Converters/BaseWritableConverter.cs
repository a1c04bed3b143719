/*
 * Adapts four delegates for a type T into a WritableTypeConverter, so a converter for T can be
 * registered without writing a class. Binary and JSON reads and writes each forward to the
 * matching delegate, and writes cast the boxed value to T. Binary reads get one recovery: if the
 * byte delegate fails because the array is too short, the data is zero-padded to the marshalled
 * size of T and read again.
 */
using System;
using System.Runtime.InteropServices;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    public class BaseWritableConverter<T> : WritableTypeConverter
    {
        private readonly ToBytesConverter<T> toBytesMethod;
        private readonly FromBytesConverter<T> fromBytesConverter;
        private readonly ToJsonStringConverter<T> toJsonMethod;
        private readonly FromJsonStringConverter<T> fromJsonMethod;

        public BaseWritableConverter(ToBytesConverter<T> toBytesMethod, FromBytesConverter<T> fromBytesConverter, ToJsonStringConverter<T> toJsonString, FromJsonStringConverter<T> fromJsonString)
        {
            this.toBytesMethod = toBytesMethod;
            this.fromBytesConverter = fromBytesConverter;
            toJsonMethod = toJsonString;
            fromJsonMethod = fromJsonString;
        }

        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            try
            {
                return fromBytesConverter(data, 0);
            }
            catch (Exception ex)
            {
                // Only this exact message triggers the retry; any other failure, or a second
                // failure after padding, propagates to the caller.
                if (ex.Message == "Destination array is not long enough to copy all the items in the collection. Check array index and length.")
                {
                    data = FixData(data);
                    return fromBytesConverter(data, 0);
                }
                throw;
            }
        }

        public byte[] GetBytes(object data, DataGraph graph)
        {
            return toBytesMethod((T)data);
        }

        public string GetJsonString(object data, DataGraph graph)
        {
            return toJsonMethod((T)data);
        }

        public object GetValueFromJson(string data, DataGraph graph, Type targetType)
        {
            return fromJsonMethod(data);
        }

        /// <summary>
        /// Builds a zeroed buffer of Marshal.SizeOf(T) bytes and copies the data to its start,
        /// leaving the trailing bytes zero; for T of int, two input bytes become four with the last
        /// two zero.
        /// </summary>
        private static byte[] FixData(byte[] data)
        {
            int size = Marshal.SizeOf(typeof(T));
            byte[] padded = new byte[size];
            if (BitConverter.IsLittleEndian)
            {
                data.CopyTo(padded, padded.Length - size);
            }
            else
            {
                data.CopyTo(padded, 0);
            }
            return padded;
        }
    }
}
