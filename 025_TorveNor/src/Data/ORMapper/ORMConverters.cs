using TorveNor.Data.ORMapper.DatabaseDrivers;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// Base class that holds common logic for the ORM converters
    /// </summary>
    [DataContract]
    public class BaseConverter : IORMFieldConverter
    {
        protected DataBaseFieldType fieldType;

        protected byte? precision;
        protected byte? scale;
        protected int? size;
        protected bool isNullable;

        [DataMember]
        protected IORMDatabaseInterface driver;
        protected bool canBeUsedInQuery = false;
        /// <summary>
        /// Throws for a field type that is not a defined DataBaseFieldType value.
        /// </summary>
        public BaseConverter(IORMDatabaseInterface driver, DataBaseFieldType fieldType, bool canBeUsedInQuery, byte? precision, byte? scale, int? size, bool isNullable)
        {
            this.driver = driver;

            if (!Enum.IsDefined(typeof(DataBaseFieldType), fieldType))
                throw new Exception(string.Format("Type {0} is not supported.", fieldType));

            this.fieldType = fieldType;
            this.canBeUsedInQuery = canBeUsedInQuery;
            this.precision = precision;
            this.scale = scale;
            this.size = size;
            this.isNullable = isNullable;
        }
        /// <summary>
        /// Works out nullability from the driver's .NET type for the field: reference types and
        /// Nullable&lt;T&gt; are nullable, plain value types are not.
        /// </summary>
        public BaseConverter(IORMDatabaseInterface driver, DataBaseFieldType fieldType, bool canBeUsedInQuery, byte? precision, byte? scale, int? size)
            : this(driver, fieldType,canBeUsedInQuery, precision, scale, size, true)
        {
            Type objectType = driver.GetTypeMatching(fieldType).ObjectType;
            this.isNullable = !objectType.IsValueType || Nullable.GetUnderlyingType(objectType) != null;
        }
        public BaseConverter(IORMDatabaseInterface driver, DataBaseFieldType fieldType, bool canBeUsedInQuery)
            : this(driver, fieldType, canBeUsedInQuery, null, null, null)
        {
        }
        /// <summary>
        /// Builds the column type text. With size 50 on a varchar-type column this gives
        /// "varchar(50)". A negative size adds no suffix. Precision 18 with scale 2 gives "(18,2)".
        /// </summary>
        public string GetSqlDataType()
        {
            string strRet = driver.GetTypeMatching(this.fieldType).DataBaseType;
            if (this.size != null && this.size >= 0)
                strRet = string.Format("{0}({1})", strRet, this.size.Value);
            // When size and precision are both set, both suffixes are appended one after the
            // other.
            if (this.precision != null && this.scale != null)
                strRet = string.Format("{0}({1},{2})", strRet, this.precision.Value, this.scale.Value);
            return strRet;
        }

        public bool CanBeUsedInQuery()
        {
            return this.canBeUsedInQuery;
        }

        public virtual void SetupParameterType(IDataParameter parameter)
        {
            driver.SetupParameterType(parameter, fieldType, precision, scale, size, isNullable);
        }

        public virtual IFieldConditionOperations GetFieldOperations()
        {
            return driver.GetFieldOperations(fieldType);
        }

        public virtual object ConvertParameterValue(object currentValue)
        {
            return currentValue;
        }
    }

    /// <summary>
    /// Converter for DateTimes in the various database management systems
    /// </summary>
    [DataContract]
    public class BaseDateTimeConverter : BaseConverter,IRangingConverter
    {
        protected DateTime minValue;
        protected DateTime maxValue;
        /// <summary>
        /// The bounds are inclusive and are checked by IsValueRanging before values are written.
        /// </summary>
        public BaseDateTimeConverter(IORMDatabaseInterface driver, DateTime minValue, DateTime maxValue)
            : base(driver, DataBaseFieldType.t_DateTime, true)
        {
            Type objectType = driver.GetTypeMatching(this.fieldType).ObjectType;
            this.isNullable = !objectType.IsValueType || Nullable.GetUnderlyingType(objectType) != null;
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        public virtual object GetMaxValue()
        {
            return maxValue;
        }

        public virtual object GetMinValue()
        {
            return minValue;
        }

        /// <summary>
        /// Null passes the check; any value that is not a DateTime fails it.
        /// </summary>
        public virtual bool IsValueRanging(object value)
        {
            if (value == null)
                // Nullables are always allowed, if the db allows
                return true;
            
            if (value is DateTime)
            {
                DateTime dt = (DateTime)  value;
                return dt <= this.maxValue && dt >= this.minValue;
            }
            return false;
        }
    }

    /// <summary>
    /// Converter for Date fields in the various database management systems
    /// </summary>
    [DataContract]
    public class BaseDateConverter : BaseDateTimeConverter
    {
        public BaseDateConverter(IORMDatabaseInterface driver, DateTime minValue, DateTime maxValue)
            : base(driver, minValue, maxValue)
        {
            // The field type is replaced after the base constructor has run, so nullability was
            // worked out from t_DateTime and not from t_Date.
            fieldType = DataBaseFieldType.t_Date;
        }
        /// <summary>
        /// Only calendar days are compared, so any time on the last allowed day still passes.
        /// </summary>
        public override bool IsValueRanging(object value)
        {
            if (value == null)
                // Nullables are always allowed, if the db allows
                return true;

            if (value is DateTime)
            {
                DateTime dt = ((DateTime)value).Date;
                return dt <= this.maxValue.Date && dt >= this.minValue.Date;
            }
            return false;
        }
    }

    /// <summary>
    /// Converter for DateTimes in the various database management systems
    /// </summary>
    [DataContract]
    public class MYSQLDateTimeRelationalMappingFieldConverter : BaseDateTimeConverter
    {
        public MYSQLDateTimeRelationalMappingFieldConverter()
            : base(MYSQLDatabaseInterface.GetInstance(), DateTime.MinValue, DateTime.MaxValue)
        {
        }
    }

    /// <summary>
    /// Converter for a TimeSpan field value
    /// </summary>
    [DataContract]
    public class TimeSpanRelationalMappingFieldConverter : BaseConverter
    {
        public TimeSpanRelationalMappingFieldConverter(IORMDatabaseInterface driver) 
            : base(driver, DataBaseFieldType.t_TimeSpan, true)
        {
        }
    }
    /// <summary>
    /// Converter for a TimeSpan field value
    /// </summary>
    [DataContract]
    public class NullableTimeSpanRelationalMappingFieldConverter : BaseConverter
    {
        public NullableTimeSpanRelationalMappingFieldConverter(IORMDatabaseInterface driver)
            : base(driver, DataBaseFieldType.t_Nullable_TimeSpan, true)
        {
        }
    }
    /// <summary>
    /// Converter for an enum where we store the value
    /// </summary>
    [DataContract]
    public class EnumFieldConverter : BaseConverter
    {
        /// <summary>
        /// Enum values are stored as strings of up to 254 characters.
        /// </summary>
        public EnumFieldConverter(IORMDatabaseInterface driver) : base(driver, DataBaseFieldType.t_String, true,null,null, 254) { }
    }
    /// <summary>
    /// Converter for a text field
    /// </summary>
    [DataContract]
    public class TextFieldConverter : BaseConverter
    {
        bool canSort = true;
        public TextFieldConverter(IORMDatabaseInterface driver, bool canSort = true)
            : base(driver, DataBaseFieldType.t_Text, true)
        {
            // On SQL Server and Azure, size -1 leaves the type unsized, because GetSqlDataType
            // appends no suffix for negative sizes.
            if (driver is MSSQLDatabaseInterface || driver is AzureDatabaseInterface)
                size = -1;
            this.canSort = canSort;
        }
    }

    /// <summary>
    /// Converter for a fixed size text field, specifically for storing the GUID values
    /// </summary>
    [DataContract]
    public class FixedLengthStringFieldConverter : BaseConverter
    {
        public FixedLengthStringFieldConverter(IORMDatabaseInterface driver) : base(driver, DataBaseFieldType.t_String, true) {}
        /// <summary>
        /// A null size leaves the column type without a length suffix.
        /// </summary>
        public void SetSize(int? size)
        {
            this.size = size;
        }
    }
    /// <summary>
    /// Converter for a fixed size text field, specifically for storing the GUID values
    /// </summary>
    [DataContract]
    public class FixedLengthNonUnicodeStringFieldConverter : BaseConverter
    {
        public FixedLengthNonUnicodeStringFieldConverter(IORMDatabaseInterface driver)
            : base(driver, DataBaseFieldType.t_NonUnicode_String, true) { }
        /// <summary>
        /// A null size leaves the column type without a length suffix.
        /// </summary>
        public void SetSize(int? size)
        {
            this.size = size;
        }
    }
    /// <summary>
    /// Converter for an XML serialized text field
    /// Note: Not used in queries
    /// </summary>
    [DataContract]
    public class ORMXmlSerializedFieldConverter : BaseConverter
    {
        public ORMXmlSerializedFieldConverter(IORMDatabaseInterface driver)
            : base(driver, DataBaseFieldType.t_Text, false)
        { }
    }

    /// <summary>
    /// Converter for boolean fields in Oracle
    /// </summary>
    [DataContract]
    public class OracleBooleanConverter : BaseConverter
    {
        public OracleBooleanConverter() : base(OracleDatabaseInterface.GetInstance(), DataBaseFieldType.t_bool, true) {}
    }
    /// <summary>
    /// Sugar to indicate that a string size is 500 chars
    /// Note: Oracle may specify that BigVarchar should be converted to CLOB
    /// </summary>
    [DataContract]
    public class BigVarchar : BaseConverter
    {
        public BigVarchar(IORMDatabaseInterface driver) : base(driver, DataBaseFieldType.t_String, true, null, null, 500) { }
    }
    /// <summary>
    /// Sugar to build a varchar of 2000 chars
    /// </summary>
    [DataContract]
    public class String2000 : BaseConverter
    {
        public String2000(IORMDatabaseInterface driver) : base(driver, DataBaseFieldType.t_String, true, null, null, 2000) { }
    }
    /// <summary>
    /// Converter for a Key field
    /// </summary>
    [DataContract]
    public class KeyFieldConverter : BaseConverter
    {
        public KeyFieldConverter(IORMDatabaseInterface driver) : base(driver, DataBaseFieldType.t_PK_Field, true, null, null, 254) { }
    }
    /// <summary>
    /// Converter for encrypted fields
    /// NOTE: We CANNOT use the query in this class since the data values are encrypted
    /// </summary>
    [DataContract]
    public class EncryptedConverter : BaseConverter
    {
        /// <summary>
        /// Encrypted bytes cannot be matched against plain values, so this field is marked as not
        /// usable in queries.
        /// </summary>
        public EncryptedConverter(IORMDatabaseInterface driver)
            : base(driver, DataBaseFieldType.t_binary, false) // this field cannot be used in hte query
        { }
    }

    /// <summary>
    /// Special in-out cursor converter for Oracle only
    /// </summary>
    public class OracleSysRefCursor : IORMFieldConverter
    {
        /// <summary>
        /// Set up a parameter from .NET to use the cursor to get data back from Oracle
        /// </summary>
        /// <param name="parameter"></param>
        public void SetupParameterType(IDataParameter parameter)
        {
            // Only Oracle parameters can carry the RefCursor type.
            if (!(parameter is OracleParameter))
                throw new Exception("Unknown parameter type.");
            OracleParameter oracleParameter = parameter as OracleParameter;
            oracleParameter.OracleDbType = OracleDbType.RefCursor;
        }
        public string GetSqlDataType()
        {
            return "sys_refcursor";
        }
        /// <summary>
        /// A cursor can never be used in a sql statement
        /// </summary>
        /// <returns></returns>
        public bool CanBeUsedInQuery()
        {
            return false;
        }
        public IFieldConditionOperations GetFieldOperations()
        {
            return null;
        }

        public object ConvertParameterValue(object currentValue)
        {
            return currentValue;
        }
    }

    /// <summary>
    /// Xml SQL Converter
    /// </summary>
    [DataContract]
    public class XMLSqLConvertor : BaseConverter
    {
        public XMLSqLConvertor(IORMDatabaseInterface driver) : base(driver, DataBaseFieldType.t_XML, true) { }
    }

    /// <summary>
    /// Converter for a TimeSpan field value
    /// </summary>
    [DataContract]
    public class TimeFieldConverter : BaseConverter,IRangingConverter
    {
        /// <summary>
        /// The allowed range covers one day, from zero up to 23:59:59 inclusive; fractions of a
        /// second past that fail.
        /// </summary>
        TimeSpan maxValue = new TimeSpan(0,23,59,59);
        TimeSpan minValue = new TimeSpan(0,0,0,0);

        public TimeFieldConverter(IORMDatabaseInterface driver)
            : base(driver, DataBaseFieldType.t_Time,true)
        {
        }

        public virtual object GetMaxValue()
        {
            return maxValue;
        }

        public virtual object GetMinValue()
        {
            return minValue;
        }

        /// <summary>
        /// Null passes the check; any value that is not a TimeSpan fails it.
        /// </summary>
        public virtual bool IsValueRanging(object value)
        {
            if (value == null)
                // Nullables are always allowed, if the db allows
                return true;
            
            if (value is TimeSpan)
            {
                TimeSpan dt = (TimeSpan) value;
                return dt <= this.maxValue && dt >= this.minValue;
            }
            return false;
        }
    }
}
