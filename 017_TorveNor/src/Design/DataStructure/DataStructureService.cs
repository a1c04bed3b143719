using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.CodeBucket;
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

        /// <summary>
        /// The values of the value list stored under the namespace and name; null when there is none.
        /// </summary>
        public string[] GetEnumValuesByNamespaceAndName(AbstractUserContext userContext, string namespaceName, string name)
        {
            EnumDataType enumType = GetDataStructureByNamespaceAndName(userContext, namespaceName, name) as EnumDataType;
            return enumType == null ? null : enumType.EnumValues;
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
        /// Deletes (not only marks deleted, so the name can be used again) the data type stored under the namespace and name, if there is one, and rebuilds
        /// the data types' code.
        /// </summary>
        public void RemoveDataStructureByNamespaceAndName(AbstractUserContext user, string namespaceName, string name)
        {
            AbstractDataType dataType = GetDataStructureByNamespaceAndName(user, namespaceName, name);
            if (dataType == null)
                return;
            new DynamicORM().Delete(dataType, true);
            UpdateDataStructureCodeBuckets();
        }

        /// <summary>
        /// As RemoveDataStructureByNamespaceAndName, for the type's full name (namespace and name).
        /// </summary>
        public void RemoveDataStructureByName(AbstractUserContext user, string fullname)
        {
            RemoveDataStructureByNamespaceAndName(user, null, fullname);
        }

        #region Edit sessions

        /// <summary>
        /// Starts an edit session for a new structure of the given kind (the full name of a
        /// DefinedDataStructure class) in the folder.
        /// </summary>
        public DataStructureSessionValue CreateDefinedDataStructure(AbstractUserContext user, string folderId, string dataStructureTypeName)
        {
            Type type = string.IsNullOrEmpty(dataStructureTypeName) ? typeof(DefinedDataStructure) : TypeUtilities.FindTypeByFullName(dataStructureTypeName, false);
            if (type == null || !typeof(DefinedDataStructure).IsAssignableFrom(type))
                throw new BusinessRuleException(string.Format("{0} is not a kind of data structure", dataStructureTypeName));
            DefinedDataStructure structure = (DefinedDataStructure)Activator.CreateInstance(type);
            structure.EntityFolderID = folderId;
            structure.IsAddMode = true;
            structure.UpdateDefaultNamespace();
            return DataStructureEditSession.Start(structure, true).GetValue();
        }

        /// <summary>
        /// Starts an edit session on a working copy of the stored structure with this full name.
        /// </summary>
        public DataStructureSessionValue EditDefinedDataStructureByName(AbstractUserContext user, string id, string entityType)
        {
            DefinedDataStructure stored = GetDataStructureByName(id) as DefinedDataStructure;
            if (stored == null)
                throw new BusinessRuleException(string.Format("Data structure {0} was not found", id));
            return DataStructureEditSession.Start(WritableHelper.Clone(stored, false), false).GetValue();
        }

        public string GetDataStructureEditorId(AbstractUserContext user, string sessionId)
        {
            return DataStructureEditSession.Get(sessionId).GetStructureEditorId();
        }

        public string GetEditorIdForMember(AbstractUserContext user, string sessionId, string id)
        {
            return DataStructureEditSession.Get(sessionId).GetMemberEditorId(id);
        }

        /// <summary>
        /// An editor for adding several members at once; the returned id names it.
        /// </summary>
        public string GetEditContextForQuickAdd(AbstractUserContext user, bool isEnumDataType)
        {
            return ContextProviderRegistration.RegisterContext(new ReflectionContextProvider(new DataMemberQuickAdd { IsEnumDataType = isEnumDataType }));
        }

        public DataMemberSessionValue SetDataMemberName(AbstractUserContext user, string sessionId, string id, string name)
        {
            DataStructureEditSession session = DataStructureEditSession.Get(sessionId);
            DefinedMemberEditor member = session.GetMember(id);
            member.RelationshipName = name;
            return member.GetDataMemberSessionValue(session.GetMemberEditorId(id));
        }

        /// <summary>
        /// Sets a simple type: a DefinedFieldType name, or the full name of a type.
        /// </summary>
        public DataMemberSessionValue SetDataMemberType(AbstractUserContext user, string sessionId, string id, string value)
        {
            DataStructureEditSession session = DataStructureEditSession.Get(sessionId);
            DefinedMemberEditor member = session.GetMember(id);
            DefinedFieldType fieldType;
            if (Enum.TryParse(value, out fieldType))
            {
                member.Advanced.IsList = fieldType == DefinedFieldType.StringList;
                member.RelatedToDataType = GetFieldTypeFullName(fieldType) ?? member.RelatedToDataType;
            }
            else
            {
                member.RelatedToDataType = value;
            }
            return member.GetDataMemberSessionValue(session.GetMemberEditorId(id));
        }

        private static string GetFieldTypeFullName(DefinedFieldType fieldType)
        {
            switch (fieldType)
            {
                case DefinedFieldType.Text:
                case DefinedFieldType.LongText:
                case DefinedFieldType.RichText:
                case DefinedFieldType.Password:
                case DefinedFieldType.StringList:
                    return typeof(string).FullName;
                case DefinedFieldType.Logical:
                    return typeof(bool).FullName;
                case DefinedFieldType.IntNumber:
                    return typeof(int).FullName;
                case DefinedFieldType.DecimalNumber:
                    return typeof(decimal).FullName;
                case DefinedFieldType.DateTime:
                    return typeof(DateTime).FullName;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Sets a data structure (its full name) as the member's type.
        /// </summary>
        public DataMemberSessionValue SetDataMemberComplexType(AbstractUserContext user, string sessionId, string id, string value)
        {
            DataStructureEditSession session = DataStructureEditSession.Get(sessionId);
            DefinedMemberEditor member = session.GetMember(id);
            member.RelatedToDataType = value;
            return member.GetDataMemberSessionValue(session.GetMemberEditorId(id));
        }

        public DataMemberSessionValue SetDataMemberIsList(AbstractUserContext user, string sessionId, string id, bool isList)
        {
            DataStructureEditSession session = DataStructureEditSession.Get(sessionId);
            DefinedMemberEditor member = session.GetMember(id);
            member.Advanced.IsList = isList;
            return member.GetDataMemberSessionValue(session.GetMemberEditorId(id));
        }

        public DataStructureSessionInfo CheckDataStructureValidationIssues(AbstractUserContext user, string sessionId)
        {
            ValidationIssue[] issues = DataStructureEditSession.Get(sessionId).GetValidationIssues();
            return new DataStructureSessionInfo { Issues = issues, HasValidationIssues = issues.Any(v => v.Level == BreakLevel.Fatal) };
        }

        public DataStructureSessionInfo CheckDataMemberValidationIssues(AbstractUserContext user, string sessionId, string id)
        {
            ValidationIssue[] issues = DataStructureEditSession.Get(sessionId).GetMember(id).GetValidationIssues();
            return new DataStructureSessionInfo { Issues = issues, HasValidationIssues = issues.Any(v => v.Level == BreakLevel.Fatal) };
        }

        /// <summary>
        /// Stores the session's structure (new or changed) and ends the session. A structure with
        /// fatal issues is refused and the session stays open.
        /// </summary>
        public void CommitDataStructureEditSession(AbstractUserContext context, string sessionId)
        {
            DataStructureEditSession session = DataStructureEditSession.Get(sessionId);
            ValidationIssue fatal = session.GetValidationIssues().FirstOrDefault(v => v.Level == BreakLevel.Fatal);
            if (fatal != null)
                throw new BusinessRuleException(string.Format("Data structure {0} cannot be saved: {1}", session.Structure.DataTypeName, fatal.Reason));
            session.ApplyMembers();
            session.Structure.IsAddMode = false;
            if (session.IsNew)
                AddDataStructure(context, session.Structure);
            else
                UpdateDataStructure(context, session.Structure);
            DataStructureEditSession.End(sessionId);
        }

        #endregion

        /// <summary>
        /// Stores a new value list; one that already exists under the same full name is refused.
        /// </summary>
        public void AddEnumStructureObj(AbstractUserContext userContext, EnumDataType data)
        {
            CheckEnumValues(data);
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
            CheckEnumValues(enumType);
            enumType.Store();
            UpdateDataStructureCodeBuckets();
            return new ORM<EnumDataType>().Fetch(enumType.DataTypeFullName);
        }

        public void SaveEnumStructure(AbstractUserContext user, EnumDataType enumType)
        {
            SaveAndGetEnumStructure(user, enumType);
        }

        /// <summary>
        /// Registers the loaded .NET type namespaceName.name as a native data type kept in the folder.
        /// </summary>
        public void RegisterNativeType(AbstractUserContext user, string namespaceName, string name, string folderID)
        {
            Type type = TypeUtilities.FindTypeByFullName(namespaceName + "." + name, true);
            if (type == null)
                throw new BusinessRuleException(string.Format("Type {0}.{1} was not found", namespaceName, name));
            TypeUtilities.RegisterNativeType(type);
            ORM<NativeDataType> orm = new ORM<NativeDataType>();
            NativeDataType nativeType = orm.Fetch(type.FullName);
            if (nativeType != null && nativeType.EntityFolderID != folderID)
            {
                nativeType.EntityFolderID = folderID;
                orm.Store(nativeType);
            }
        }

        private static void CheckEnumValues(EnumDataType enumType)
        {
            if (enumType.EnumValues == null || enumType.EnumValues.Length == 0)
                throw new BusinessRuleException(string.Format("Value list {0} must have at least one list value", enumType.DataTypeFullName));
            if (enumType.EnumValues.Distinct().Count() < enumType.EnumValues.Length)
                throw new BusinessRuleException(string.Format("Value List can not have duplicates: {0}", enumType.DataTypeFullName));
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
        /// The code bucket that holds the generated classes (and data services) of the defined data
        /// structures.
        /// </summary>
        public const string CODE_BUCKET_NAME = "DataStructures";

        /// <summary>
        /// Regenerates the code of every value list and every defined data structure that has a class
        /// of its own into its code bucket, and compiles all code buckets.
        /// </summary>
        public static void UpdateDataStructureCodeBuckets()
        {
            log.Debug("rebuilding data structure code buckets");
            StoreDataStructureCodeBucket();
            try
            {
                CodeBucketHelper.BuildAndCompileAllCodeBuckets();
            }
            catch (BusinessRuleException)
            {
                // The failed compile marked the structures whose code did not compile invalid: their
                // code leaves the bucket, so that the next compile of any bucket does not fail on it.
                StoreDataStructureCodeBucket();
                throw;
            }
        }

        private static void StoreDataStructureCodeBucket()
        {
            DataStructureCodeGenerator generator = new DataStructureCodeGenerator();
            List<FileData> files = new List<FileData>();
            List<AbstractAssemblyReference> references = new List<AbstractAssemblyReference>();
            foreach (EnumDataType enumType in new ORM<EnumDataType>().Fetch())
                files.Add(generator.GenerateCodeFromEnumDataType(enumType));
            DynamicORM orm = new DynamicORM();
            foreach (DefinedDataStructure structure in GetDataTypeClasses().Where(t => typeof(DefinedDataStructure).IsAssignableFrom(t))
                .SelectMany(t => orm.Fetch(t).OfType<DefinedDataStructure>()).Where(s => s.HasRealType))
            {
                files.AddRange(generator.GenerateCodeFromDefinedDataStructure(structure));
                references.AddRange(generator.GetReferencedAssembliesFromDefinedDataStructure(structure).Where(r => !references.Contains(r)));
            }
            CodeBucketService.UpdateCodeBucketData(CODE_BUCKET_NAME, files.ToArray(), references.ToArray(), BucketUpdateType.Override, true);
        }
    }
}
