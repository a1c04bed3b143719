/*
 * Builds the per-CLR-type table of field converters that the mapper uses when it needs a converter
 * for a .NET type. The constructor fills the table with default converters, each bound to the
 * given database driver and a DataBaseFieldType. The two public methods are thin wrappers over
 * RegistrationBase that store and fetch converters by Type. Derived factories run this constructor
 * first, so anything they register afterwards goes into the same table.
 */
using System;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// Abstract, so only driver-specific factories are instantiated, and each one inherits the
    /// default registrations below.
    /// </summary>
    public abstract class BaseConverterFactory : RegistrationBase<IORMFieldConverter>
    {
        /// <summary>
        /// Every converter receives the same driver, so the SQL type each one reports is resolved
        /// by that driver rather than fixed here.
        /// </summary>
        protected BaseConverterFactory(IORMDatabaseInterface driver)
        {
            RegisterTypeConverter(typeof(bool), new BaseConverter(driver, DataBaseFieldType.t_bool));
            RegisterTypeConverter(typeof(byte), new BaseConverter(driver, DataBaseFieldType.t_byte));
            // The char converters (here and for char?) pass 1 in the same trailing positional
            // argument where the string converter passes 254.
            RegisterTypeConverter(typeof(char), new BaseConverter(driver, DataBaseFieldType.t_char, true, null, null, 1)); 
            // Decimal maps to precision 38 with scale 9, which leaves 29 digits before the decimal
            // point; the nullable decimal uses the same pair.
            RegisterTypeConverter(typeof(decimal), new BaseConverter(driver, DataBaseFieldType.t_decimal, precision: 38, scale: 9));                                                                      
            RegisterTypeConverter(typeof(double), new BaseConverter(driver, DataBaseFieldType.t_double));
            RegisterTypeConverter(typeof(short), new BaseConverter(driver, DataBaseFieldType.t_Int16));
            RegisterTypeConverter(typeof(int), new BaseConverter(driver, DataBaseFieldType.t_Int32));
            RegisterTypeConverter(typeof(long), new BaseConverter(driver, DataBaseFieldType.t_Int64));            
            RegisterTypeConverter(typeof(sbyte), new BaseConverter(driver, DataBaseFieldType.t_SByte));
            RegisterTypeConverter(typeof(float), new BaseConverter(driver, DataBaseFieldType.t_Single));
            RegisterTypeConverter(typeof(string), new BaseConverter(driver, DataBaseFieldType.t_String, true, null, null, 254));
            RegisterTypeConverter(typeof(Enum), new EnumFieldConverter(driver));
            RegisterTypeConverter(typeof(ushort), new BaseConverter(driver, DataBaseFieldType.t_UInt16));
            RegisterTypeConverter(typeof(uint), new BaseConverter(driver, DataBaseFieldType.t_UInt32));
            // ulong gets precision 38 and scale 0: its largest value, 18446744073709551615, has 20
            // digits, so it fits in a whole-number column of that size.
            RegisterTypeConverter(typeof(ulong), new BaseConverter(driver, DataBaseFieldType.t_UInt64, precision: 38, scale: 0));
            RegisterTypeConverter(typeof(Guid), new BaseConverter(driver, DataBaseFieldType.t_Guid));
            // byte[] is registered twice under the same key, with t_binary and then t_byteArray;
            // which one GetTypeConverter returns is decided by RegistrationBase.
            RegisterTypeConverter(typeof(byte[]), new BaseConverter(driver, DataBaseFieldType.t_binary));
            RegisterTypeConverter(typeof(byte[]), new BaseConverter(driver, DataBaseFieldType.t_byteArray));
            // TimeSpan and TimeSpan? use dedicated converter classes rather than a BaseConverter
            // with a field type.
            RegisterTypeConverter(typeof(TimeSpan), new TimeSpanRelationalMappingFieldConverter(driver));
            RegisterTypeConverter(typeof(TimeSpan?), new NullableTimeSpanRelationalMappingFieldConverter(driver));
            // Nullable value types are distinct Type objects (typeof(int?) is not typeof(int)), so
            // each needs its own entry with the matching t_Nullable_ field type.
            RegisterTypeConverter(typeof(bool?), new BaseConverter(driver, DataBaseFieldType.t_Nullable_bool));
            RegisterTypeConverter(typeof(byte?), new BaseConverter(driver, DataBaseFieldType.t_Nullable_byte));
            RegisterTypeConverter(typeof(char?), new BaseConverter(driver, DataBaseFieldType.t_Nullable_char, true, null, null, 1));
            RegisterTypeConverter(typeof(DateTime?), new BaseConverter(driver, DataBaseFieldType.t_Nullable_DateTime));
            RegisterTypeConverter(typeof(decimal?), new BaseConverter(driver, DataBaseFieldType.t_Nullable_decimal, precision: 38, scale: 9));
            RegisterTypeConverter(typeof(double?), new BaseConverter(driver, DataBaseFieldType.t_Nullable_double));
            RegisterTypeConverter(typeof(short?), new BaseConverter(driver, DataBaseFieldType.t_Nullable_Int16));
            RegisterTypeConverter(typeof(int?), new BaseConverter(driver, DataBaseFieldType.t_Nullable_Int32));
            RegisterTypeConverter(typeof(long?), new BaseConverter(driver, DataBaseFieldType.t_Nullable_Int64));
            RegisterTypeConverter(typeof(sbyte?), new BaseConverter(driver, DataBaseFieldType.t_Nullable_SByte));
            RegisterTypeConverter(typeof(float?), new BaseConverter(driver, DataBaseFieldType.t_Nullable_Single));
            RegisterTypeConverter(typeof(ushort?), new BaseConverter(driver, DataBaseFieldType.t_Nullable_UInt16));
            RegisterTypeConverter(typeof(uint?), new BaseConverter(driver, DataBaseFieldType.t_Nullable_UInt32));
            RegisterTypeConverter(typeof(ulong?), new BaseConverter(driver, DataBaseFieldType.t_Nullable_UInt64, precision: 38, scale: 0));
            RegisterTypeConverter(typeof(Guid?), new BaseConverter(driver, DataBaseFieldType.t_Nullable_Guid));                                    
        }

        /// <summary>
        /// Stores the converter under the type through RegistrationBase; derived factories can call
        /// it after this constructor to add converters for further types.
        /// </summary>
        public void RegisterTypeConverter(Type type, IORMFieldConverter converter)
        {
            RegisterObjectForType(type, converter);
        }

        /// <summary>
        /// Looks the type up through RegistrationBase.GetObject; what comes back for an
        /// unregistered type is decided there.
        /// </summary>
        public IORMFieldConverter GetTypeConverter(Type type)
        {
            return GetObject(type);
        }
    }
}
