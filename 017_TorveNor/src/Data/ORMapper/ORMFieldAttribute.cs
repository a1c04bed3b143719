/*
 * Marks a property or field as a mapped database column and works out its column name, SQL type
 * and converter. Constructors check an explicit name against the current database driver's
 * identifier length limit and reserved keywords, and can build a converter from a given type up
 * front. GetFieldName, GetConverter and GetFieldSqlDataType resolve the rest lazily, caching on
 * the attribute or on the DataMemberAccessor. Of caches one attribute per member, so a cached name
 * is reused for every later lookup of that member. OldName and OldNameWasDefault describe a column
 * rename and are read through GetOldName and MustRename.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Reflection;

namespace TorveNor.Data.ORMapper
{
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple=false, Inherited=true)]
	public class ORMFieldAttribute : Attribute
	{
		private readonly string overrideFieldName;

		/// <summary>
		/// Protected so subclasses such as the primary key attribute can install a converter; when
		/// it is set it wins over every other converter source.
		/// </summary>
		protected IORMFieldConverter overrideConverter;

		private bool oldNameWasDefault;

		private Log log = new Log("ORM");

		private string oldName = "";

		/// <summary>
		/// Null means no size was given; GetFieldSqlDataType also ignores zero.
		/// </summary>
		private int? fieldSize = null;

		private bool readOnly;

        /// <summary>
        /// Set by the first GetFieldName call; later calls return it without looking at their
        /// argument.
        /// </summary>
        private string cachedFieldName;

		private static SyncDictionary<MemberInfo, ORMFieldAttribute> attrCache = new SyncDictionary<MemberInfo, ORMFieldAttribute>();

		public ORMFieldAttribute()
		{
		}

		/// <summary>
		/// Attribute constructors run when reflection materializes the attribute, so a bad name
		/// surfaces as an exception from Of, checked against whatever DynamicORM.DatabaseDriver is
		/// at that moment.
		/// </summary>
		public ORMFieldAttribute(string overrideFieldName)
		{
			if (String.IsNullOrEmpty(overrideFieldName))
				throw new ArgumentNullException(overrideFieldName);
			if (overrideFieldName.Length > DynamicORM.DatabaseDriver.MaxLengthIndetifier)
				throw new IdentifierIsTooLong($"Name of field {overrideFieldName} is too long");
			// Keywords are matched ignoring case, so a name that differs from a keyword only in
			// case is also rejected.
			if (Array.Exists(DynamicORM.DatabaseDriver.RESERVED_KEYWORDS, key => String.Equals(key, overrideFieldName, StringComparison.OrdinalIgnoreCase)))
				throw new IdentifierIsReservedWord($"Name of field {overrideFieldName} is sql reserved word");
			this.overrideFieldName = overrideFieldName;
		}

		/// <summary>
		/// The type must implement IORMFieldConverter, found by interface name, and have a public
		/// parameterless constructor; one converter is created here and shared by every call made
		/// on this attribute instance.
		/// </summary>
		public ORMFieldAttribute(Type overrideConverterType)
		{
			if (overrideConverterType == null)
				throw new ArgumentNullException("overrideConverterType");
			if (overrideConverterType.GetInterface(typeof(IORMFieldConverter).Name) == null)
				throw new ArgumentException(Translation.Translate("Argument must be of type IORMFieldConverter."), "overrideConverterType");
			IORMFieldConverter converter = overrideConverterType.GetConstructor(new Type[] { }).Invoke(new object[] { }) as IORMFieldConverter;
			if (converter == null)
				throw new ArgumentException(Translation.Translate("Argument must be of type IORMFieldConverter."), "overrideConverterType");
			this.overrideConverter = converter;
		}

		/// <summary>
		/// Runs the converter-type constructor first, then applies the same name checks as the
		/// single-name constructor.
		/// </summary>
		public ORMFieldAttribute(string overrideFieldName, Type overrideConverterType) : this(overrideConverterType)
		{
			if (String.IsNullOrEmpty(overrideFieldName))
				throw new ArgumentNullException(overrideFieldName);
			if (overrideFieldName.Length > DynamicORM.DatabaseDriver.MaxLengthIndetifier)
				throw new IdentifierIsTooLong($"Name of field {overrideFieldName} is too long");
			if (Array.Exists(DynamicORM.DatabaseDriver.RESERVED_KEYWORDS, key => String.Equals(key, overrideFieldName, StringComparison.OrdinalIgnoreCase)))
				throw new IdentifierIsReservedWord($"Name of field {overrideFieldName} is sql reserved word");
			this.overrideFieldName = overrideFieldName;
		}

		public ORMFieldAttribute(string overrideFieldName, int fieldSize, Type overrideConverterType) : this(overrideConverterType)
		{
			if (String.IsNullOrEmpty(overrideFieldName))
				throw new ArgumentNullException(overrideFieldName);
			if (overrideFieldName.Length > DynamicORM.DatabaseDriver.MaxLengthIndetifier)
				throw new IdentifierIsTooLong($"Name of field {overrideFieldName} is too long");
			if (Array.Exists(DynamicORM.DatabaseDriver.RESERVED_KEYWORDS, key => String.Equals(key, overrideFieldName, StringComparison.OrdinalIgnoreCase)))
				throw new IdentifierIsReservedWord($"Name of field {overrideFieldName} is sql reserved word");
			this.overrideFieldName = overrideFieldName;
			// The size affects only the SQL type of fixed-length string converters; see
			// GetFieldSqlDataType.
			this.fieldSize = new int?(fieldSize);
		}

		public ORMFieldAttribute(int fieldSize, Type overrideConverterType) : this(overrideConverterType)
		{
			this.fieldSize = new int?(fieldSize);
		}

		public ORMFieldAttribute(int fieldSize, Type overrideConverterType, bool readOnly) : this(fieldSize, overrideConverterType)
		{
			this.readOnly = readOnly;
		}



		/// <summary>
		/// Uses the override name when given, otherwise derives one from the member name, and
		/// checks the result against the driver limits again because a derived name never passed
		/// through a constructor check.
		/// </summary>
		public string GetFieldName(DataMemberAccessor info)
        {
            if(this.cachedFieldName != null)
				return this.cachedFieldName;
        
			string text;
            if(this.overrideFieldName != null)
            	text = this.overrideFieldName;
            else
            	text = GetFieldNameFromPropertyName(info.Name);
            	
			if(text.Length > DynamicORM.DatabaseDriver.MaxLengthIndetifier)
				throw new IdentifierIsTooLong($"Name of field {text} is too long");
			if(Array.Exists(DynamicORM.DatabaseDriver.RESERVED_KEYWORDS, key => String.Equals(key, text, StringComparison.OrdinalIgnoreCase)))
				throw new IdentifierIsReservedWord($"Name of field {text} is sql reserved word");
				
            this.cachedFieldName = text;

			return text;
		}

		public static string GetFieldNameFromPropertyName(string propertyName)
        {
			var fieldName = StringUtils.GetDataBaseFieldNameFromPropertyName(propertyName);
			
			if(fieldName.Length > DynamicORM.DatabaseDriver.MaxLengthIndetifier)
				throw new IdentifierIsTooLong($"Name of field {fieldName} is too long");
			if(Array.Exists(DynamicORM.DatabaseDriver.RESERVED_KEYWORDS, key => String.Equals(key, fieldName, StringComparison.OrdinalIgnoreCase)))
				throw new IdentifierIsReservedWord($"Name of field {fieldName} is sql reserved word");

			return fieldName;
		}

		public string GetFieldSqlDataType(DataMemberAccessor info)
		{
			IORMFieldConverter converter = GetConverter(info);
			// Only a FixedLengthStringFieldConverter takes the size, and SetSize changes that
			// converter instance before its SQL type is read; other converters ignore fieldSize.
			if(fieldSize != null && fieldSize != 0 && converter is FixedLengthStringFieldConverter fixedLengthStringFieldConverter)
				fixedLengthStringFieldConverter.SetSize(fieldSize);
			return converter.GetSqlDataType();
		}

		/// <summary>
		/// Order of precedence: the attribute's own converter, then one already cached on the
		/// accessor, then the driver's mapping for the member's data type, which is stored on the
		/// accessor for the next call.
		/// </summary>
		public IORMFieldConverter GetConverter(DataMemberAccessor info)
		{
			if (this.overrideConverter != null)
				return this.overrideConverter;
			if (info.FieldConverter != null)
				return info.FieldConverter;
			IORMFieldConverter res = DynamicORM.DatabaseDriver.GetMappingConverter(info.DataType);
			if (res == null)
				throw new InvalidFieldTypeException(Translation.Translate("could not find converter for") + String.Format(" Field:{0} Type:{1}", info.Name, info.DataType));
			info.FieldConverter = res;
			return res;
		}

		public static ORMFieldAttribute Of(MemberInfo i)
		{
			if (i == null)
				throw new ArgumentNullException("i");
			// Members without the attribute are cached as null, so reflection runs once per member
			// either way.
			if (attrCache.ContainsKey(i))
				return attrCache[i];
			object[] attrs = i.GetCustomAttributes(typeof(ORMFieldAttribute), true);
			ORMFieldAttribute a = (ORMFieldAttribute) (ArrayUtilities.IsEmpty(attrs) ? null : attrs[0]);
			attrCache[i] = a;
			return a;
		}

		/// <summary>
		/// The accessor remembers both outcomes, a found attribute in FieldAttribute and a miss in
		/// HasNoFieldAttribute, so later calls skip even the dictionary lookup.
		/// </summary>
		public static ORMFieldAttribute Of(DataMemberAccessor i)
		{
			if (i == null)
				throw new ArgumentNullException("i");
			if (i.HasNoFieldAttribute)
				return null;
			if (i.FieldAttribute != null)
				return i.FieldAttribute;
			i.FieldAttribute = Of(i.Target);
			if (i.FieldAttribute == null)
				i.HasNoFieldAttribute = true;
			return i.FieldAttribute;
		}

		public bool OldNameWasDefault
		{
			get => this.oldNameWasDefault;
			set => this.oldNameWasDefault = value;
		}

		public string OldName
		{
			get => this.oldName;
			set => this.oldName = value;
		}

		/// <summary>
		/// An explicit OldName wins; otherwise, with OldNameWasDefault set, the old name is the one
		/// derived from the member name, and with neither the result is an empty string.
		/// </summary>
		public string GetOldName(DataMemberAccessor info)
		{
			if (!String.IsNullOrEmpty(this.oldName))
				return this.oldName;
			if (this.oldNameWasDefault)
				return StringUtils.GetDataBaseFieldNameFromPropertyName(info.Name);
			return "";
		}

		/// <summary>
		/// True when GetOldName has a source for an old name: an explicit OldName or the default
		/// flag.
		/// </summary>
		public bool MustRename
		{
			get => this.oldNameWasDefault || !String.IsNullOrEmpty(this.oldName);
		}

		/// <summary>
		/// Only the constructor taking size, converter type and readOnly sets this; otherwise it is
		/// false.
		/// </summary>
		public bool IsReadOnly()
		{
			return this.readOnly;
		}

    }
}
