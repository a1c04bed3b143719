/*
 * Each database driver gets a per-field-type lookup of objects that build SQL condition fragments.
 * A derived factory registers its overrides in its constructor, and GetFieldOperations returns the
 * registered object for a type. Any type with no registration gets a fresh GeneralFieldOperations.
 * Each derived class exposes one shared instance through GetInstance, which creates it on first
 * call under a lock on the class's Type object. Registering a type a second time replaces the
 * earlier entry.
 */
namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	public abstract class BaseFieldOperationterFactory
	{
        /// <summary>
        /// Filled by derived constructors through RegisterFieldOperations and read by
        /// GetFieldOperations; each factory instance has its own map.
        /// </summary>
        System.Collections.Generic.Dictionary<DataBaseFieldType, IFieldConditionOperations> fieldOperationsMap = new System.Collections.Generic.Dictionary<DataBaseFieldType, IFieldConditionOperations>();
        public BaseFieldOperationterFactory()
		{
		}

        /// <summary>
        /// An unregistered type returns a new GeneralFieldOperations on every call, not a cached
        /// one. For example, the MSSQL factory registers nothing for t_bool, so t_bool gets plain
        /// "=", "like" and similar conditions.
        /// </summary>
        public IFieldConditionOperations GetFieldOperations(DataBaseFieldType type)
        {
            if(!fieldOperationsMap.ContainsKey(type))
                return new GeneralFieldOperations();
            return (IFieldConditionOperations)fieldOperationsMap[type];
        }

        /// <summary>
        /// Adding and then assigning means a duplicate registration does not throw; the later call
        /// wins.
        /// </summary>
        protected void RegisterFieldOperations(DataBaseFieldType type, IFieldConditionOperations fOperations)
        {
            if(!fieldOperationsMap.ContainsKey(type))
                fieldOperationsMap.Add(type, fOperations);
            fieldOperationsMap[type] = fOperations;
        }
	}

	#region MSSQLFieldOperationterFactory
	public class MSSQLFieldOperationterFactory : BaseFieldOperationterFactory
	{
		/// <summary>
		/// Shared instance returned by GetInstance; created on first request.
		/// </summary>
		private static MSSQLFieldOperationterFactory factory;
		public MSSQLFieldOperationterFactory()
		{
			// Primary keys, strings and text all use SimpleStringOperations, so only their
			// case-insensitive variants differ from the defaults; XML columns get CONVERT-based
			// conditions.
			RegisterFieldOperations(DataBaseFieldType.t_PK_Field, new SimpleStringOperations());
			RegisterFieldOperations(DataBaseFieldType.t_String, new SimpleStringOperations());
			RegisterFieldOperations(DataBaseFieldType.t_Text, new SimpleStringOperations());
			RegisterFieldOperations(DataBaseFieldType.t_XML, new SQLXMLOperations());
		}
		/// <summary>
		/// The second null check inside the lock stops two threads that both saw null from each
		/// building an instance; the first one in creates it and the other returns it.
		/// </summary>
		public static MSSQLFieldOperationterFactory GetInstance()
		{
			if(factory == null)
			{
				lock(typeof(MSSQLFieldOperationterFactory))
				{
					if(factory == null)
						factory = new MSSQLFieldOperationterFactory();
				}
			}
			return factory;
		}
	}
	#endregion
	#region OracleFieldOperationterFactory
	public class OracleFieldOperationterFactory : BaseFieldOperationterFactory
	{
		private static OracleFieldOperationterFactory factory;
		public OracleFieldOperationterFactory()
		{
			RegisterFieldOperations(DataBaseFieldType.t_PK_Field, new SimpleStringOperations());
			RegisterFieldOperations(DataBaseFieldType.t_String, new SimpleStringOperations());
			// Oracle text columns use the DBMS_LOB-based conditions, while strings and keys keep
			// the upper()/like forms.
			RegisterFieldOperations(DataBaseFieldType.t_Text, new OracleSimpleTextOperations());
		}
		public static OracleFieldOperationterFactory GetInstance()
		{
			if(factory == null)
			{
				lock(typeof(OracleFieldOperationterFactory))
				{
					if(factory == null)
						factory = new OracleFieldOperationterFactory();
				}
			}
			return factory;
		}
	}
	#endregion
	#region PGSqlFieldOperationterFactory
	public class PGSqlFieldOperationterFactory : BaseFieldOperationterFactory
	{
		private static PGSqlFieldOperationterFactory factory;
		public PGSqlFieldOperationterFactory()
		{
			// Text and string both get the ILIKE operations; primary keys are not registered here,
			// so they fall back to GeneralFieldOperations.
			RegisterFieldOperations(DataBaseFieldType.t_Text, new PGSqlSimpleTextOperations());
			RegisterFieldOperations(DataBaseFieldType.t_String, new PGSqlSimpleTextOperations());
			RegisterFieldOperations(DataBaseFieldType.t_bool, new PGSqlBoolOperations());
		}
		public static PGSqlFieldOperationterFactory GetInstance()
		{
			if(factory == null)
			{
				lock(typeof(PGSqlFieldOperationterFactory))
				{
					if(factory == null)
						factory = new PGSqlFieldOperationterFactory();
				}
			}
			return factory;
		}
	}
	#endregion
}
