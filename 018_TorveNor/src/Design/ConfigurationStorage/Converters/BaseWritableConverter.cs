using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.Data;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.InteropServices;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    /// <summary>
    /// Wraps four delegates so a value type can be given byte and JSON conversions without writing
    /// a separate class.
    /// </summary>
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

            this.toJsonMethod = toJsonString;
            this.fromJsonMethod = fromJsonString;
        }

        #region IValueConverter Members

        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            try
            {
                // Bytes are always read from offset 0.
                return fromBytesConverter(data, 0);
            }
            catch (Exception ex)
            {
                // Only a too-short buffer for this exact message is retried after padding; every
                // other failure is rethrown. The match is on message text, so a different runtime
                // message disables the retry.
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

        // IT was possible to scale up a byte[] to the propper size as it got the data from storage in the wrong size.
		//
		// This no longer occures becasue of the ObjectMemoryStorage change.
		// But in the situation where there was only one negative value and the rest are zeros this behavior could still occur.
		static private byte[] FixData(byte[] data)
		{
			// Size of T in bytes; for an Int32 this is 4, so a 2-byte input becomes 4 bytes.
			var correctLength = Marshal.SizeOf(typeof(T));
			var ret = new byte[correctLength];

			// The short input is written at the start of the zero-filled buffer on either branch,
			// because ret.Length equals correctLength.
			if (BitConverter.IsLittleEndian)
				data.CopyTo(ret, ret.Length - correctLength);
			else
				data.CopyTo(ret, 0);

			return ret;
		}

		#endregion
	}
}
