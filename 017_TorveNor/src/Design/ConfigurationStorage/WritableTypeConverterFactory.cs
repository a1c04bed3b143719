/*
 * Maps .NET types to converters that write values as bytes and as JSON strings, and answers
 * whether a type can be written. The constructor fills the inherited type registry with one
 * converter per supported type. It also sets the static dictionary converter that GetConverter
 * hands out for qualifying dictionaries. Callers reach the registry through the static Instance,
 * which is built once when the class is first used, and IsConvertable consults that shared
 * instance. GetConverter checks dictionaries first, then the registry, then the underlying type of
 * a Nullable<T>.
 */
using System;
using System.Collections.Generic;
using TorveNor.Utilities;
using TorveNor.Utilities.ConfigurationStorage.Converters;
using TorveNor.Design.ConfigurationStorage.Converters;
using System.Reflection;
using TorveNor.Utilities.Data;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
namespace TorveNor.Design.ConfigurationStorage
{
    /// <summary>
    /// This class can be inherited.  It standardizes the list of known convertables
    /// to enable to type converter to just pick the right way to write and read the given Type.
    /// </summary>
    public class WritableTypeConverterFactory : RegistrationBase<WritableTypeConverter>
    {
        public WritableTypeConverterFactory()
        {
            // Fixed-width primitives share BaseWritableConverter, built from four delegates.
            // BitConverter gives the binary form, so an int becomes 4 bytes in the machine's byte
            // order, and JsonConversionUtility gives the string form. The read delegate must match
            // the width of the write delegate, as ToInt32 reads the 4 bytes that GetBytes(int)
            // produces.
            RegisterObjectForType(typeof(int), new BaseWritableConverter<int>(
                new ToBytesConverter<int>(BitConverter.GetBytes), 
                new FromBytesConverter<int>(BitConverter.ToInt32),
                new ToJsonStringConverter<int>(JsonConversionUtility.ConvertFromInt32),
                new FromJsonStringConverter<int>(JsonConversionUtility.ConvertToInt32)));
            RegisterObjectForType(typeof(long), new BaseWritableConverter<long>(
                new ToBytesConverter<long>(BitConverter.GetBytes), 
                new FromBytesConverter<long>(BitConverter.ToInt64),
                new ToJsonStringConverter<long>(JsonConversionUtility.ConvertFromInt64),
                new FromJsonStringConverter<long>(JsonConversionUtility.ConvertToInt64)));
            RegisterObjectForType(typeof(short), new BaseWritableConverter<short>(
                new ToBytesConverter<short>(BitConverter.GetBytes), 
                new FromBytesConverter<short>(BitConverter.ToInt16),
                new ToJsonStringConverter<short>(JsonConversionUtility.ConvertFromInt16),
                new FromJsonStringConverter<short>(JsonConversionUtility.ConvertToInt16)));
            RegisterObjectForType(typeof(float), new BaseWritableConverter<float>(new ToBytesConverter<float>(BitConverter.GetBytes), 
                new FromBytesConverter<float>(BitConverter.ToSingle), 
                new ToJsonStringConverter<float>(JsonConversionUtility.ConvertFromFloat),
                new FromJsonStringConverter<float>(JsonConversionUtility.ConvertToFloat)));
            RegisterObjectForType(typeof(double), new BaseWritableConverter<double>(
                new ToBytesConverter<double>(BitConverter.GetBytes), 
                new FromBytesConverter<double>(BitConverter.ToDouble),
                new ToJsonStringConverter<double>(JsonConversionUtility.ConvertFromDouble),
                new FromJsonStringConverter<double>(JsonConversionUtility.ConvertToDouble)));
            RegisterObjectForType(typeof(bool), new BaseWritableConverter<bool>(new ToBytesConverter<bool>(BitConverter.GetBytes), 
                new FromBytesConverter<bool>(BitConverter.ToBoolean), 
                new ToJsonStringConverter<bool>(JsonConversionUtility.ConvertFromBool),
                new FromJsonStringConverter<bool>(JsonConversionUtility.ConvertToBool)));
            RegisterObjectForType(typeof(char), new BaseWritableConverter<char>(
                new ToBytesConverter<char>(BitConverter.GetBytes), 
                new FromBytesConverter<char>(BitConverter.ToChar),
                new ToJsonStringConverter<char>(JsonConversionUtility.ConvertFromChar),
                new FromJsonStringConverter<char>(JsonConversionUtility.ConvertToChar)));
            RegisterObjectForType(typeof(uint), new BaseWritableConverter<uint>(new ToBytesConverter<uint>(BitConverter.GetBytes), 
                new FromBytesConverter<uint>(BitConverter.ToUInt32),
                new ToJsonStringConverter<uint>(JsonConversionUtility.ConvertFromUInt32),
                new FromJsonStringConverter<uint>(JsonConversionUtility.ConvertToUInt32)));
            RegisterObjectForType(typeof(ulong), new BaseWritableConverter<ulong>(new ToBytesConverter<ulong>(BitConverter.GetBytes), 
                new FromBytesConverter<ulong>(BitConverter.ToUInt64),
                new ToJsonStringConverter<ulong>(JsonConversionUtility.ConvertFromUInt64),
                new FromJsonStringConverter<ulong>(JsonConversionUtility.ConvertToUInt64)));
            RegisterObjectForType(typeof(ushort), new BaseWritableConverter<ushort>(new ToBytesConverter<ushort>(BitConverter.GetBytes), 
                new FromBytesConverter<ushort>(BitConverter.ToUInt16),
                new ToJsonStringConverter<ushort>(JsonConversionUtility.ConvertFromUInt16),
                new FromJsonStringConverter<ushort>(JsonConversionUtility.ConvertToUInt16)));
           

            // Types with no BitConverter pair here, namely string, DateTime, Guid, decimal and
            // byte, get their own converter classes.
            RegisterObjectForType(typeof(string), new StringConverter());
            RegisterObjectForType(typeof(DateTime), new DateTimeConverter());
            RegisterObjectForType(typeof(Guid), new GuidTypeConverter());
            RegisterObjectForType(typeof(decimal), new DecimalTypeConverter());
            RegisterObjectForType(typeof(byte), new ByteTypeConverter());

            // Nullable forms are registered explicitly, each as a NullibleBaseConverter over its
            // underlying type, so GetConverter finds them in its registry lookup before its
            // Nullable fallback is reached.
            RegisterObjectForType(typeof(int?), new NullibleBaseConverter<int>());
            RegisterObjectForType(typeof(long?), new NullibleBaseConverter<long>());
            RegisterObjectForType(typeof(short?), new NullibleBaseConverter<short>());
            RegisterObjectForType(typeof(float?), new NullibleBaseConverter<float>());
            RegisterObjectForType(typeof(double?), new NullibleBaseConverter<double>());
            RegisterObjectForType(typeof(bool?), new NullibleBaseConverter<bool>());
            RegisterObjectForType(typeof(char?), new NullibleBaseConverter<char>());
            RegisterObjectForType(typeof(uint?), new NullibleBaseConverter<uint>());
            RegisterObjectForType(typeof(ulong?), new NullibleBaseConverter<ulong>());
            RegisterObjectForType(typeof(ushort?), new NullibleBaseConverter<ushort>());
            RegisterObjectForType(typeof(byte?), new NullibleBaseConverter<byte>());
            RegisterObjectForType(typeof(decimal?), new NullibleBaseConverter<decimal>());
            RegisterObjectForType(typeof(Guid?), new NullibleBaseConverter<Guid>());
            RegisterObjectForType(typeof(DateTime?), new NullibleBaseConverter<DateTime>());
            RegisterObjectForType(typeof(TimeSpan?), new NullibleBaseConverter<TimeSpan>());

            // Enum is registered under the System.Enum type itself, not under any concrete enum
            // type.
            RegisterObjectForType(typeof(Enum), new EnumConverter());
            RegisterObjectForType(typeof(TimeSpan), new TimeSpanTypeConverter());
            RegisterObjectForType(typeof(Type), new TypeTypeConverter());

            RegisterObjectForType(typeof(Date), new DateTypeConverter());
           
           

            // The field is static, so every construction replaces the dictionary converter used by
            // all instances.
            dictConverter = new TorveNor.Utilities.ConfigurationStorage.Converters.DictionaryConverter();
        }

        /// <summary>
        /// Since this class is stateless, a static instance 
        /// is available so a new instance needn't be created.
        /// </summary>
        public static WritableTypeConverterFactory Instance { get { return instance; } }
        /// <summary>
        /// Built by the static initializer, and the constructor it runs also assigns dictConverter.
        /// </summary>
        private static WritableTypeConverterFactory instance = new WritableTypeConverterFactory();

        /// <summary>
        /// It has no initializer, and that matters: one placed here would run after instance is
        /// built and would overwrite the value its constructor assigned.
        /// </summary>
        private static TorveNor.Utilities.ConfigurationStorage.Converters.DictionaryConverter dictConverter;

        /// <summary>
        /// Arrays are judged by their element type, so int[] passes because int is registered, and
        /// only one level of array is unwrapped. A type passes if it is assignable to IWritable or
        /// if GetObject on the shared Instance returns non-null. The dictionary and Nullable
        /// fallbacks of GetConverter are not applied here.
        /// </summary>
        public static bool IsConvertable(Type t)
        {
     
            if ( t.IsArray)
            {
                t = t.GetElementType();
            }   
            bool converterFound = false;
            if (typeof(IWritable).IsAssignableFrom(t))
            {
                converterFound = true;
            }
            if (TorveNor.Design.ConfigurationStorage.WritableTypeConverterFactory.Instance.GetObject(t) != null)
            {
                converterFound = true;
            }
                return converterFound;
        }

        /// <summary>
        /// Returns null when no rule applies. A Dictionary&lt;K,V&gt; goes to the shared dictionary
        /// converter only when both K and V are writable and neither is a simple type. If either
        /// side fails, the dictionary type continues to the ordinary registry lookup like any other
        /// type.
        /// </summary>
        public WritableTypeConverter GetConverter(Type t)
        {
	
            if (t != null && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>) && WritableHelper.IsWritable(t.GetGenericArguments()[0]) && t.GetGenericArguments()[0].IsSimpleType() == false && WritableHelper.IsWritable(t.GetGenericArguments()[1]) && t.GetGenericArguments()[1].IsSimpleType() == false)
            {
                return dictConverter;
            }
            if (this.GetObject(t) != null)
            {
                return this.GetObject(t);
            }

            // Reached only for Nullable<T> types with no registration of their own. The converter
            // registered for T is returned, or null if T has none either.
            if (t != null && t.IsGenericType && t.IsNullable())
            {
                Type innerType = Nullable.GetUnderlyingType(t);
                return this.GetObject(innerType);
            }


            return null;
        }
    }
}
