/*
 * Static helpers used around database definitions, all working as the system user. They ensure
 * that folders for table, query and procedure definition types exist under the DataStructures
 * system folder. They also reuse or prepare DefinedDataStructure objects and look up
 * DatabaseDefinitionType records by definition id, which links a definition to a data structure
 * through DefinitionTypeFullName. The remaining helpers list the entities that use a type, check
 * values against range-aware converters and build maps between FieldNameAttribute column names and
 * property names.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using WelnoNoLayer = TorveNor.ServiceLayer;


namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
    public static class DatabaseDefinitionsHelper
    {
        
        /*Types Retrieval */
        public const string TABLE_DEFINITION_TYPES_FOLDER_ID     = "TABLE_DEFINITION_TYPES_FOLDER_ID";
        public const string QUERY_DEFINITION_TYPES_FOLDER_ID     = "QUERY_DEFINITION_TYPES_FOLDER_ID";
        public const string PROCEDURE_DEFINITION_TYPES_FOLDER_ID = "PROCEDURE_DEFINITION_TYPES_FOLDER_ID";
        
        public const string TABLE_DEFINITION_TYPES_FOLDER_NAME     = "TableDefinition Types";
        public const string QUERY_DEFINITION_TYPES_FOLDER_NAME     = "QueryDefinition Types";
        public const string PROCEDURE_DEFINITION_TYPES_FOLDER_NAME = "ProcedureDefinition Types";

        /// <summary>
        /// Looks up the folder by name under the DataStructures system folder. Only when that
        /// lookup fails does it create a subfolder with the fixed id and read it back by that id. A
        /// folder found by name may therefore have an id other than folderId.
        /// </summary>
        private static WelnoNoLayer.Services.Folder.Folder GetTypesFolder(string folderName, string folderId)
        {
            AbstractUserContext systemUser = new SystemUserContext();
            //check that root folders of type exist, if not - create it
            string dataTypesFolderId = FolderService.Instance.GetSystemFolderID(systemUser, WelnoNoLayer.Services.Folder.SystemFolder.DataStructures);
            WelnoNoLayer.Services.Folder.Folder definitionTypesFolder = FolderService.Instance.GetFolderByParentIDAndName(systemUser, dataTypesFolderId, folderName);
            
            if (definitionTypesFolder == null)
            {
                WelnoNoLayer.Services.Folder.FolderService.Instance.CreateSubFolder(systemUser, folderId, folderName, null, dataTypesFolderId);
                definitionTypesFolder = WelnoNoLayer.Services.Folder.FolderService.Instance.GetByID(systemUser, folderId);
            }

            return definitionTypesFolder;
        }

        /// <summary>
        /// A server on the connection of the database folder with the given id.
        /// </summary>
        internal static IDatabaseServer GetServer(string databaseId)
        {
            // Connection data and driver are fetched through two separate calls, and each call
            // uses its own system user context.
            DatabaseData data = DatabaseDataService.Instance.GetDataBaseData(new SystemUserContext(), databaseId);
            return new ExternalDatabaseServer(DatabaseDataService.Instance.GetDriver(new SystemUserContext(), databaseId), data.ConnectionString);
        }

        internal static WelnoNoLayer.Services.Folder.Folder GetTableDefinitionTypesFolder()
        {
            return GetTypesFolder(TABLE_DEFINITION_TYPES_FOLDER_NAME, TABLE_DEFINITION_TYPES_FOLDER_ID);
        }

        internal static WelnoNoLayer.Services.Folder.Folder GetProcedureDefinitionTypesFolder()
        {
            return GetTypesFolder(PROCEDURE_DEFINITION_TYPES_FOLDER_NAME, PROCEDURE_DEFINITION_TYPES_FOLDER_ID);
        }

        internal static WelnoNoLayer.Services.Folder.Folder GetQueryDefinitionTypesFolder()
        {
            return GetTypesFolder(QUERY_DEFINITION_TYPES_FOLDER_NAME, QUERY_DEFINITION_TYPES_FOLDER_ID);
        }

        /* Types Retrieval */

        /* Defined Types */
        internal static TorveNor.Design.DataStructure.DefinedDataStructure CreateDefinedDataStructure(
            string dataTypeNameSpace, string typeName, string parentFolderId)
        {
            // Returns the existing structure as is when the namespace and name already match a
            // DefinedDataStructure, so parentFolderId is ignored in that case. Any other structure
            // kind under the same name is rejected.
            AbstractUserContext systemUser = new SystemUserContext();

            var existingStructure = TorveNor.Design.DataStructure.DataStructureService.Instance.GetDataStructureByNamespaceAndName(systemUser, dataTypeNameSpace, typeName);

            if (existingStructure != null && !(existingStructure is TorveNor.Design.DataStructure.DefinedDataStructure))
            {
                throw new InvalidOperationException(string.Format("Type '{0}.{1}' is not a defined data structure.", dataTypeNameSpace, typeName));
            }

            var dds = existingStructure as TorveNor.Design.DataStructure.DefinedDataStructure;

            // This is true exactly when nothing was found, because the non-defined case has
            // already thrown above.
            if (!(existingStructure is TorveNor.Design.DataStructure.DefinedDataStructure))
            {
                // The new instance is only filled in here; this method does not store it.
                dds = new TorveNor.Design.DataStructure.DefinedDataStructure();
                dds.EntityFolderID = parentFolderId;
                dds.EntityName = typeName;
                dds.DataTypeName = typeName;
                dds.DataTypeNameSpace = dataTypeNameSpace;
                dds.GenerateEntityServiceFor = false;
                dds.CanChangeServiceGeneration = false;
                // Structures made here do not get a generated entity service, cannot have that
                // setting changed, and are not database stored.
                dds.StorageOption = TorveNor.Design.DataStructure.StorageOption.NotDatabaseStored;
            }

            return dds;
        }

        /// <summary>
        /// Resolves in two hops: the definition id leads to its DatabaseDefinitionType record, and
        /// that record's DefinitionTypeFullName is used to fetch the structure. When
        /// throwErrorIfNotFound is false, a miss at either hop returns null.
        /// </summary>
        internal static TorveNor.Design.DataStructure.DefinedDataStructure GetDefinedDataStructureById(string id, bool throwErrorIfNotFound = true, bool includeDeleted = false)
        {
            DatabaseDefinitionType defType = GetDefitionType(id, includeDeleted);
            if (defType == null) 
            {
                if (throwErrorIfNotFound)
                {
                    throw new LoggedException(string.Format("Dynamic type for {0} does not exist", id));
                }
                return null;
            }

            ORM<TorveNor.Design.DataStructure.DefinedDataStructure> orm = new ORM<TorveNor.Design.DataStructure.DefinedDataStructure>();
            // includeDeleted is passed on here too, so a deleted structure can be returned when
            // the caller asks for deleted records.
            TorveNor.Design.DataStructure.DefinedDataStructure type = orm.Fetch(defType.DefinitionTypeFullName, includeDeleted, false);
            if (throwErrorIfNotFound && type == null)
            {
                throw new LoggedException(string.Format("Defined Data Structure type for {0} type does not exist", defType.DefinitionTypeFullName));
            }

            return type;
        }
        /* Defined Types */



        internal static bool IsDynamicTypeExist(string definitionId)
        {
            // Deleted type records are not counted, because includeDeleted is fixed to false.
            ORM<DatabaseDefinitionType> orm = new ORM<DatabaseDefinitionType>();
            DatabaseDefinitionType[] types = orm.Fetch(new WhereCondition[] {
                    new FieldWhereCondition("definition_id", QueryMatchType.Equals, definitionId)
                    {
                        // KeyFieldConverter is applied to definitionId before it is compared with
                        // definition_id.
                        FieldConverter = new KeyFieldConverter()
                    }
                }, false, false);
            return types != null && types.Length > 0;
        }

        /// <summary>
        /// Same query as IsDynamicTypeExist, but it returns the record and can include deleted
        /// ones.
        /// </summary>
        internal static DatabaseDefinitionType GetDefitionType(string definitionId, bool includeDeleted = false)
        {
            ORM<DatabaseDefinitionType> orm = new ORM<DatabaseDefinitionType>();
            DatabaseDefinitionType[] types = orm.Fetch(new WhereCondition[] {
                    new FieldWhereCondition("definition_id", QueryMatchType.Equals, definitionId)
                    {
                        FieldConverter = new KeyFieldConverter()
                    }
                }, includeDeleted, false);

            if (types != null && types.Length > 0)
            {
                // When several records share the definition id, only the first one returned by the
                // fetch is used.
                return types[0];
            }
            return null;
        }

        /// <summary>
        /// Finds the definitions whose type record names typeName as their full type name. It
        /// returns (entity id, entity name) pairs and returns an empty array when none match.
        /// </summary>
        internal static KeyValuePair<string, string>[] DBObjectNamesUseDynamicType(string typeName)
        {
            ORM<DatabaseDefinitionType> orm = new ORM<DatabaseDefinitionType>();

            DatabaseDefinitionType[] types = orm.Fetch(new WhereCondition[] {
                    new FieldWhereCondition("definition_type_full_name", QueryMatchType.Equals, typeName)
                }, false, false);

            DynamicORM dOrm = new DynamicORM();

            if (ArrayUtilities.IsEmpty(types))
            {
                return new KeyValuePair<string, string>[0];
            }

            List<KeyValuePair<string, string>> keyValues = new List<KeyValuePair<string, string>>();

            // Only definitions that still exist are included.
            foreach (DatabaseDefinitionType databaseDefinitionType in types.Where(tt => dOrm.Exists(tt.DefinitionId, false, false)))
            {
                // Only the header is read, which gives the entity id and display name for the
                // result pair.
                EntityHeaderData entityHeaderData = dOrm.Fetch(typeof(EntityHeaderData), databaseDefinitionType.DefinitionId, false, false) as EntityHeaderData;

                if (entityHeaderData != null)
                {
                    keyValues.Add(new KeyValuePair<string, string>(entityHeaderData.Id, entityHeaderData.EntityName));
                }
            }

            return keyValues.ToArray();
        }


        /// <summary>
        /// A null value always passes. Otherwise only converters that implement IRangingConverter
        /// are checked, and any other converter lets every value through.
        /// </summary>
        internal static void CheckPropertyValue(object value, IORMFieldConverter converter, string name, TorveNor.Data.ORMapper.DatabaseDrivers.IORMDatabaseInterface driver)
        {
            if (value == null)
            {
                return;
            }

            // check the value range if the converter supports it
            if (converter is IRangingConverter)
            {
                IRangingConverter rangingConverter = converter as IRangingConverter;
                if (rangingConverter != null && !rangingConverter.IsValueRanging(value))
                {
                    // The error message reports the bounds taken from the converter, for example
                    // an out-of-range value for name "Age" shows the converter's minimum and
                    // maximum.
                    throw new LoggedException(string.Format("The provided value of '{0}' is not valid. Value must be beetween {1} and {2}", name, rangingConverter.GetMinValue(), rangingConverter.GetMaxValue()));
                }
            }
        }
        /// <summary>
        /// Cache of column-name-to-property-name maps, one per item type, filled by
        /// GetTypeToDatabaseFieldMappingDictionary.
        /// </summary>
        private static ConcurrentDictionary<Type, Dictionary<string, string>> typeToFieldMapping = new ConcurrentDictionary<Type, Dictionary<string, string>>();

        private static Log log = new Log("Database");

        /// <summary>
        /// Returns the cached map if there is one. Otherwise it builds the map and stores it. Two
        /// threads that miss at the same time both build a map, and the later assignment is the one
        /// that remains cached.
        /// </summary>
        internal static Dictionary<string, string> GetTypeToDatabaseFieldMappingDictionary(Type itemType)
        {
            Dictionary<string, string> map = null;

            if (typeToFieldMapping.TryGetValue(itemType, out map))
            {
                return map;
            }

            Dictionary<string, string> typeToFieldNames = new Dictionary<string, string>();

            Type t = itemType;
            // Only public properties are scanned, and only the first FieldNameAttribute on each
            // one counts. For example, property CustomerName with FieldName("customer_name") adds
            // "customer_name" → "CustomerName".
            foreach (PropertyInfo pi in t.GetProperties())
            {
                object[] attributesForProperty = pi.GetCustomAttributes(typeof(FieldNameAttribute), false);

                if (attributesForProperty != null && attributesForProperty.Length > 0)
                {
                    FieldNameAttribute attribute = attributesForProperty[0] as FieldNameAttribute;
                    // If two properties declare the same column name, Add throws ArgumentException
                    // and nothing is cached for the type.
                    typeToFieldNames.Add(attribute.FieldName, pi.Name);
                }
            }

            typeToFieldMapping[itemType] = typeToFieldNames;

            return typeToFieldNames;
        }

        /// <summary>
        /// Builds the reverse map, property name → column name, such as "CustomerName" →
        /// "customer_name". It is rebuilt on every call and is never cached.
        /// </summary>
        internal static Dictionary<string, string> GetDatabaseToTypeFieldMappingDictionary(Type itemType)
        {
            Dictionary<string, string> returnVal = new Dictionary<string, string>();

            Type t = itemType;
            foreach (PropertyInfo pi in t.GetProperties())
            {
                object[] attributesForProperty = pi.GetCustomAttributes(typeof(FieldNameAttribute), false);

                if (attributesForProperty != null && attributesForProperty.Length > 0)
                {
                    FieldNameAttribute attribute = attributesForProperty[0] as FieldNameAttribute;
                    returnVal.Add(pi.Name, attribute.FieldName);
                }
            }

            return returnVal;
        }

    }
}
