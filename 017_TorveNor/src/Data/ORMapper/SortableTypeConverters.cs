/*
 * Provides field converters that move values between entity members and database columns.
 * BaseConverter holds a driver and a DataBaseFieldType, builds the column's SQL type text, and
 * sets up command parameters through the driver. On reads it converts the stored value to the .NET
 * type the driver matches to the field type. The TimeSpan converters store a duration as its tick
 * count. TextFieldConverter sets its size to -1 for MSSQLDatabaseInterface and
 * AzureDatabaseInterface drivers and can turn sorting off.
 */
using System.Data;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Utilities.Data;
using System;
using System.Runtime.Serialization;
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper
{
	[DataContract]
	public class BaseConverter : IORMFieldConverter, ISortableTypeConverter
	{
		public virtual void SetValue(IORMEntity owner, Type childPropertyType, bool isChildArray, string fieldName, object value, DataMemberAccessor accessor)
		{
			// Three cases: null into a reference type stays null, and a value already of the
			// target type is stored unchanged. Anything else, including null for a value type,
			// goes through ChangeTypeWithMessage, whose message names the field, entity type,
			// target type and value.
			var valueAccessor = accessor;
			Type type = this.driver.GetTypeMatching(this.fieldType).ObjectType;
			object final = null;
			if (value == null && !type.IsValueType && !type.IsPrimitive)
				final = null;
			else if (value != null && value.GetType() == type)
				final = value;
			else
				final = TypeUtilities.ChangeTypeWithMessage(value, type, "Could not change value {0} on {1} to type {2} : {3}", new object[] { fieldName, owner.GetType().Name, type.Name, value ?? "null" });
			valueAccessor.SetValue(owner, final);
		}

		public virtual object GetValue(IORMEntity owner, Type childPropertyType, bool isChildArray, string fieldName, DataMemberAccessor accessor)
		{
			return accessor.GetValue(owner);
		}

        public virtual bool CanSort()
        {
            return true;
        }

		#region Constructors
		public BaseConverter(IORMDatabaseInterface driver, DataBaseFieldType fieldType, bool canBeUsedInQuery,
			byte? precision, byte? scale, int? size, bool isNullable)
		{
			this.driver = driver;
			// Rejects numbers outside the DataBaseFieldType enum, since such a number can still be
			// cast to the enum without error.
			if (!Enum.IsDefined(typeof(DataBaseFieldType), fieldType))
				throw new LoggedException(string.Format("Type {0} is not supported.", fieldType));
			this.fieldType = fieldType;
			this.canBeUsedInQuery = canBeUsedInQuery;
			this.precision = precision;
			this.scale = scale;
			this.size = size;
			this.isNullable = isNullable;
		}

		/// <summary>
		/// Starts with isNullable true, then recomputes it from the matched .NET type: a reference
		/// type or Nullable&lt;T&gt; is nullable, so a match of int gives false and int? gives
		/// true.
		/// </summary>
		public BaseConverter(IORMDatabaseInterface driver, DataBaseFieldType fieldType, bool canBeUsedInQuery = true,
			byte? precision = null, byte? scale = null, int? size = null)
			: this(driver, fieldType, canBeUsedInQuery, precision, scale, size, true)
		{
			Type t = driver.GetTypeMatching(fieldType).ObjectType;
			isNullable = !t.IsValueType || Nullable.GetUnderlyingType(t) != null;
		}

		public BaseConverter(IORMDatabaseInterface driver, DataBaseFieldType fieldType, bool canBeUsedInQuery)
			: this(driver, fieldType, canBeUsedInQuery, null, null, null)
		{
		}

		/// <summary>
		/// The size is appended when it is zero or more, so a base type X with size 50 gives
		/// "X(50)", while -1 or null leaves it bare; precision and scale are appended only when
		/// both are set, so 18 and 2 give "X(18,2)".
		/// </summary>
		public string GetSqlDataType()
		{
			string dbType = driver.GetTypeMatching(this.fieldType).DataBaseType;
			if (this.size != null && this.size >= 0)
				dbType = string.Format("{0}({1})", dbType, this.size.Value);
			if (this.precision != null && this.scale != null)
				dbType = string.Format("{0}({1},{2})", dbType, this.precision.Value, this.scale.Value);
			return dbType;
		}

		
		#endregion
		#region IConverter Members

		public bool CanBeUsedInQuery()
		{
			return this.canBeUsedInQuery;
		}

		/// <summary>
		/// Hands every stored setting, including a size of -1, to the driver, which decides how to
		/// apply them.
		/// </summary>
		public virtual void SetupParameterType(IDataParameter parameter)
		{
			driver.SetupParameterType(parameter, fieldType, precision, scale, size, isNullable);
		}
		#endregion

		#region Protected
		[DataMember]
		protected IORMDatabaseInterface driver;
		protected DataBaseFieldType fieldType;
		protected bool canBeUsedInQuery;
		protected byte? precision;
		protected byte? scale;
		protected int? size;
		protected bool isNullable;
		#endregion


		public virtual IFieldConditionOperations GetFieldOperations() {
			return driver.GetFieldOperations(fieldType);
		}

		/// <summary>
		/// The base passes query parameter values through unchanged; subclasses override this to
		/// match their stored form.
		/// </summary>
		public virtual object ConvertParameterValue(object currentValue)
		{
			return currentValue;
		}
	}
	[DataContract]
	public class TimeSpanRelationalMappingFieldConverter : BaseConverter
	{
		public TimeSpanRelationalMappingFieldConverter() : this(DynamicORM.DatabaseDriver)
		{
		}

		public override void SetValue(IORMEntity owner, Type t, bool array, string fieldName, object value, DataMemberAccessor accessor)
		{
			// The column value is converted to long and read as ticks, so 600000000 becomes a
			// TimeSpan of one minute.
			accessor.SetValue(owner, new TimeSpan((long)Convert.ChangeType(value, typeof(long))));
		}

		public override object GetValue(IORMEntity owner, Type t, bool array, string fieldName, DataMemberAccessor accessor)
		{
			// Reads the member as a TimeSpan and returns its Ticks, the same form SetValue expects
			// back.
			return ((TimeSpan)accessor.GetValue(owner)).Ticks;
		}
		
		public override object ConvertParameterValue(object currentValue)
		{
			// Lets a TimeSpan used in a query condition compare against the stored tick count;
			// other values pass through.
			if(currentValue!=null && currentValue is TimeSpan ts)
				return ts.Ticks;
			return currentValue;
		}
		
		public TimeSpanRelationalMappingFieldConverter(IORMDatabaseInterface driver) : base(driver, DataBaseFieldType.t_TimeSpan, true)
		{
		}
	}
	[DataContract]
	public class NullableTimeSpanRelationalMappingFieldConverter : BaseConverter
	{
		public NullableTimeSpanRelationalMappingFieldConverter() : this(DynamicORM.DatabaseDriver)
		{
		}
		
		/// <summary>
		/// Null round-trips as null in both directions; other values use the same tick conversion
		/// as the non-nullable converter.
		/// </summary>
		public override void SetValue(IORMEntity owner, Type t, bool array, string fieldName, object value, DataMemberAccessor accessor)
		{
			var va = accessor;
			if(value == null)
			{
				va.SetValue(owner, null);
				return;
			}
			else
				va.SetValue(owner, new TimeSpan((long)Convert.ChangeType(value, typeof(long))));
		}
		
		
		public override object GetValue(IORMEntity owner, Type t, bool array, string fieldName, DataMemberAccessor accessor)
		{
			var val = (TimeSpan?)accessor.GetValue(owner);
			if(val != null && val.HasValue)
				return val.Value.Ticks;
			else
				return null;
		}
		
		public override object ConvertParameterValue(object currentValue)
		{
			if(currentValue!=null && currentValue is TimeSpan ts)
				return ts.Ticks;
			return currentValue;
		}
		
		public NullableTimeSpanRelationalMappingFieldConverter(IORMDatabaseInterface driver) : base(driver, DataBaseFieldType.t_Nullable_TimeSpan, true)
		{
		}
	}
	
    [DataContract]
    public class TextFieldConverter : BaseConverter
    {
        public TextFieldConverter() : base(DynamicORM.DatabaseDriver, DataBaseFieldType.t_Text, true)
        {
            // -1 fails the size >= 0 test in GetSqlDataType, so the SQL type gets no length
            // suffix, while SetupParameterType still hands -1 to the driver.
            if (DynamicORM.DatabaseDriver is MSSQLDatabaseInterface sql)
                this.size = -1;
            if(DynamicORM.DatabaseDriver is AzureDatabaseInterface az)
                this.size = -1;
        }
    
        /// <summary>
        /// Defaults to true, so the parameterless constructor always allows sorting; only the
        /// driver constructor can turn it off.
        /// </summary>
        bool canSort = true;
        public override bool CanSort()
        {
            return canSort;
        }

        public TextFieldConverter(IORMDatabaseInterface driver, bool canSort = true) : base(driver, DataBaseFieldType.t_Text, true)
        {
            if (driver is MSSQLDatabaseInterface sql)
                this.size = -1;
            if (driver is AzureDatabaseInterface az)
                this.size = -1;
                
            this.canSort = canSort;
        }
    }
}
