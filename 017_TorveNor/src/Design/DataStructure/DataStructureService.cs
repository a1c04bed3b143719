using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.CodeGeneration.CodeBucket;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// Adds, changes and looks up data structures and value lists. The types are stored through
    /// the ORM, keyed by their full names; every change rebuilds the code buckets so that the
    /// generated classes follow.
    /// </summary>
    public class DataStructureService
    {
        private static Log log = new Log("Data Structures");

        private static DataStructureService instance;

        public static DataStructureService Instance
        {
            get
            {
                if (instance == null)
                    instance = new DataStructureService();
                return instance;
            }
        }

        /// <summary>
        /// The concrete data type classes; each is kept in its own table.
        /// </summary>
        private static IEnumerable<Type> GetDataTypeClasses()
        {
            return TypeUtilities.FindAllPublicTypes(typeof(AbstractDataType)).Where(t => !t.IsAbstract);
        }

        /// <summary>
        /// The data type stored under fullName, of whichever kind; null when there is none.
        /// </summary>
        public static AbstractDataType GetDataStructureByName(string fullName)
        {
            if (string.IsNullOrEmpty(fullName))
                return null;
            DynamicORM orm = new DynamicORM();
            foreach (Type type in GetDataTypeClasses())
            {
                AbstractDataType found = orm.Fetch(type, fullName, false) as AbstractDataType;
                if (found != null)
                    return found;
            }
            return null;
        }

        public AbstractDataType GetDataStructureByName(AbstractUserContext user, string fullName)
        {
            return GetDataStructureByName(fullName);
        }

        public AbstractDataType GetDataStructureByNamespaceAndName(AbstractUserContext user, string namespaceName, string name)
        {
            return GetDataStructureByName(string.IsNullOrEmpty(namespaceName) ? name : namespaceName + "." + name);
        }

        public bool Exists(AbstractUserContext user, string fullName)
        {
            return GetDataStructureByName(fullName) != null;
        }

        /// <summary>
        /// The base classes of the structure fullName, nearest first, through defined structures
        /// and then the .NET base types, and its members; null when fullName is not a structure.
        /// </summary>
        public DefinedTypeInfo GetDefinedDataStructureInfo(AbstractUserContext user, string fullName)
        {
            DefinedDataStructure structure = GetDataStructureByName(fullName) as DefinedDataStructure;
            if (structure == null)
                return null;

            List<string> baseClasses = new List<string>();
            string superClass = structure.SuperClass;
            while (!string.IsNullOrEmpty(superClass) && !baseClasses.Contains(superClass))
            {
                baseClasses.Add(superClass);
                DefinedDataStructure superStructure = GetDataStructureByName(superClass) as DefinedDataStructure;
                if (superStructure != null)
                {
                    superClass = superStructure.SuperClass;
                    continue;
                }
                Type superType = TypeUtilities.FindTypeByFullName(superClass, true);
                for (Type t = superType?.BaseType; t != null; t = t.BaseType)
                    baseClasses.Add(t.FullName);
                break;
            }

            List<DataDescription> properties = new List<DataDescription>();
            foreach (DefinedDataTypeDataMember member in structure.Children ?? new DefinedDataTypeDataMember[0])
            {
                DecisionsType memberType = GetDecisionsTypeByFullName(member.RelatedToDataType);
                if (memberType != null)
                    properties.Add(new DataDescription(memberType, member.RelationshipName, member.IsList, member.AllowNull, member.IsIntegratedField));
            }

            return new DefinedTypeInfo { BaseClasses = baseClasses.ToArray(), Properties = properties.ToArray() };
        }

        /// <summary>
        /// Full names of the user-defined folder entity types.
        /// </summary>
        public string[] GetAllFolderEntityTypes(AbstractUserContext userContext)
        {
            return EntityCache<FolderEntityDataStructure>.GetCache().AllEntities.Select(ds => ds.DataTypeFullName).ToArray();
        }

        /// <summary>
        /// A defined type for user-defined structures and value lists, the native type otherwise;
        /// null when fullName names nothing known.
        /// </summary>
        public static DecisionsType GetDecisionsTypeByFullName(string fullName)
        {
            AbstractDataType dataType = GetDataStructureByName(fullName);
            if (dataType is EnumDataType)
                return new DecisionsEnumType { Name = dataType.DataTypeName, DefinitionId = dataType.DataTypeFullName };
            if (dataType is DefinedDataStructure)
                return new DecisionsDefinedType { Name = dataType.DataTypeName, DefinitionId = dataType.DataTypeFullName };
            Type type = TypeUtilities.FindTypeByFullName(fullName, true);
            return type == null ? null : QuameVex.Create(type);
        }

        public DecisionsType GetDecisionsTypeByFullName(AbstractUserContext user, string fullName)
        {
            return GetDecisionsTypeByFullName(fullName);
        }

        public string GetDecisionsTypeFullName(AbstractUserContext user, DecisionsType type)
        {
            if (type is DecisionsDefinedType)
                return ((DecisionsDefinedType)type).DefinitionId;
            if (type is QuameVex)
                return ((QuameVex)type).FullName;
            return type?.GetTypeName();
        }

        /// <summary>
        /// Stores a new structure; one that already exists under the same full name is refused.
        /// </summary>
        public void AddDataStructure(AbstractUserContext user, DefinedDataStructure data)
        {
            data.UpdateDefaultNamespace();
            if (GetDataStructureByName(data.DataTypeFullName) != null)
                throw new BusinessRuleException(string.Format("Data structure {0} already exists", data.DataTypeFullName));
            data.Store();
            UpdateDataStructureCodeBuckets();
        }

        /// <summary>
        /// Stores the changes of an existing structure.
        /// </summary>
        public void UpdateDataStructure(AbstractUserContext user, DefinedDataStructure data)
        {
            if (GetDataStructureByName(data.DataTypeFullName) == null)
                throw new BusinessRuleException(string.Format("Data structure {0} was not found", data.DataTypeFullName));
            data.Store();
            UpdateDataStructureCodeBuckets();
        }

        public void SaveDataStructure(AbstractUserContext user, DefinedDataStructure data)
        {
            AddOrUpdateDataStructure(data);
        }

        /// <summary>
        /// Adds the structure when no type has its full name yet, otherwise updates it.
        /// </summary>
        public static void AddOrUpdateDataStructure(DefinedDataStructure data)
        {
            data.UpdateDefaultNamespace();
            if (GetDataStructureByName(data.DataTypeFullName) == null)
                Instance.AddDataStructure(new SystemUserContext(), data);
            else
                Instance.UpdateDataStructure(new SystemUserContext(), data);
        }

        /// <summary>
        /// Stores a new value list; one that already exists under the same full name is refused.
        /// </summary>
        public void AddEnumStructureObj(AbstractUserContext userContext, EnumDataType data)
        {
            if (GetDataStructureByName(data.DataTypeFullName) != null)
                throw new BusinessRuleException(string.Format("Value list {0} already exists", data.DataTypeFullName));
            data.Store();
            UpdateDataStructureCodeBuckets();
        }

        /// <summary>
        /// Stores the value list, new or changed, and returns it as stored.
        /// </summary>
        public EnumDataType SaveAndGetEnumStructure(AbstractUserContext user, EnumDataType enumType)
        {
            enumType.Store();
            UpdateDataStructureCodeBuckets();
            return new ORM<EnumDataType>().Fetch(enumType.DataTypeFullName);
        }

        /// <summary>
        /// False for the structure kinds that are never stored in the database.
        /// </summary>
        public static bool IsDatabaseStorableDataStructure(string typeName)
        {
            return !ServiceLayer.Constants.NEVER_DATABASE_STRUCTURES.Contains(typeName);
        }

        /// <summary>
        /// The types whose code failed to build: their class name and full type name.
        /// </summary>
        public static Tuple<string, string>[] GetInvalidDataStructures()
        {
            List<Tuple<string, string>> invalid = new List<Tuple<string, string>>();
            DynamicORM orm = new DynamicORM();
            foreach (Type type in GetDataTypeClasses())
            {
                foreach (AbstractDataType dataType in orm.Fetch(type, new WhereCondition[] { new FieldWhereCondition("state", QueryMatchType.Equals, AbstractDataType.INVALID) }).OfType<AbstractDataType>())
                    invalid.Add(new Tuple<string, string>(type.FullName, dataType.DataTypeFullName));
            }
            return invalid.ToArray();
        }

        /// <summary>
        /// Regenerates and compiles the code of all data types.
        /// </summary>
        public static void UpdateDataStructureCodeBuckets()
        {
            log.Debug("rebuilding data structure code buckets");
            CodeBucketHelper.BuildAndCompileAllCodeBuckets();
        }
    }
}
