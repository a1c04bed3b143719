using Microsoft.CodeAnalysis.CSharp;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// A user-defined type: its members (Children), base class, storage and the code that is
    /// generated for it. Subclasses pick the default base class and the tree they show in.
    /// </summary>
    [DataContract]
    [Writable]
    [Exportable]
    [ORMEntity]
    public class DefinedDataStructure : AbstractDataType, INotifyPropertyChanged, IExportable
    {
        /// <summary>
        /// Set while a folder is deleted with its types, so the reference check is skipped.
        /// </summary>
        public static bool SkipDeleteCheck = false;

        /// <summary>
        /// Ids deleted together in one batch; references among them do not block a delete.
        /// </summary>
        private static readonly HashSet<string> entitiesBeingDeleted = new HashSet<string>();

        private static ORM<DefinedDataTypeDataMember> memberORM = new ORM<DefinedDataTypeDataMember>();

        [WritableValue]
        [ORMField]
        private string superClass;

        [WritableValue]
        [ORMField(typeof(EnumFieldConverter))]
        private StorageOption storageOption = StorageOption.DatabaseStored;

        [WritableValue]
        [ORMField]
        private bool canChangeStorageOption = true;

        [WritableValue]
        [ORMField]
        private bool generateEntityServiceFor = true;

        [WritableValue]
        [ORMField]
        private bool canChangeServiceGeneration = true;

        [WritableValue]
        [ORMField]
        private bool generateDataType = true;

        [WritableValue]
        [ORMField]
        private bool isLookupList;

        [WritableValue]
        [ORMField]
        private string lookupListCategory;

        [WritableValue]
        [ORMField]
        private string templateForType;

        [WritableValue]
        [ORMField]
        private string templateForService;

        [WritableValue]
        [ORMField]
        private bool canBeBaseType = true;

        [WritableValue]
        [ORMField]
        private bool enableBatchLoad;

        [WritableValue]
        [ORMField(typeof(KeyFieldConverter))]
        private string extensionFolderId;

        [WritableValue]
        [ORMField]
        private bool addAction = true;

        [WritableValue]
        [ORMField]
        private bool editAction = true;

        [WritableValue]
        [ORMField]
        private bool deleteAction = true;

        private ORMOneToManyRelationship<DefinedDataTypeDataMember> children = new ORMOneToManyRelationship<DefinedDataTypeDataMember>("defined_data_structure_id", false);

        [DataMember]
        [WritableValue]
        [PropertyClassification(2, "Members", "Type")]
        public DefinedDataTypeDataMember[] Children
        {
            get
            {
                if (!children.WasFetched())
                    children.Fetch();
                return children.Items;
            }
            set
            {
                children.Items = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The members as the editor shows them.
        /// </summary>
        [PropertyHidden]
        public DefinedMemberEditor[] Properties
        {
            get { return (Children ?? new DefinedDataTypeDataMember[0]).Select(member => new DefinedMemberEditor(member)).ToArray(); }
        }

        /// <summary>
        /// Full name of the base class; DefaultSuperClass when none is set.
        /// </summary>
        [DataMember]
        [WritableValue]
        [PropertyClassification(3, "Base Type", "Type")]
        public virtual string SuperClass
        {
            get { return string.IsNullOrEmpty(superClass) && DefaultSuperClass != null ? DefaultSuperClass.FullName : superClass; }
            set { superClass = value; }
        }

        [PropertyHidden]
        public virtual Type DefaultSuperClass
        {
            get { return StorageOption == StorageOption.DatabaseStored ? typeof(BaseORMEntity) : null; }
        }

        [PropertyHidden]
        public virtual string TreeName => "Data Structures";

        [DataMember]
        [WritableValue]
        [PropertyClassification(4, "Storage Option", "Storage")]
        public virtual StorageOption StorageOption
        {
            get { return storageOption; }
            set { storageOption = value; }
        }

        [DataMember]
        [PropertyHidden]
        public bool CanChangeStorageOption
        {
            get { return canChangeStorageOption; }
            set { canChangeStorageOption = value; }
        }

        /// <summary>
        /// The generated code carries ORM markups only for types stored in the database.
        /// </summary>
        [PropertyHidden]
        public bool IncludeDatabaseMarkups
        {
            get { return StorageOption == StorageOption.DatabaseStored; }
        }

        [DataMember]
        [PropertyClassification(5, "Generate Entity Service", "Storage")]
        public bool GenerateEntityServiceFor
        {
            get { return generateEntityServiceFor; }
            set { generateEntityServiceFor = value; }
        }

        [DataMember]
        [PropertyHidden]
        public bool CanChangeServiceGeneration
        {
            get { return canChangeServiceGeneration; }
            set { canChangeServiceGeneration = value; }
        }

        [DataMember]
        [PropertyHidden]
        public bool GenerateDataType
        {
            get { return generateDataType; }
            set { generateDataType = value; }
        }

        [DataMember]
        [PropertyClassification(6, "Is Lookup List", "Lookup")]
        public bool IsLookupList
        {
            get { return isLookupList; }
            set { isLookupList = value; }
        }

        [DataMember]
        [PropertyClassification(7, "Lookup List Category", "Lookup")]
        public string LookupListCategory
        {
            get { return lookupListCategory; }
            set { lookupListCategory = value; }
        }

        [DataMember]
        [PropertyHidden]
        public string TemplateForType
        {
            get { return templateForType; }
            set { templateForType = value; }
        }

        [DataMember]
        [PropertyHidden]
        public string TemplateForService
        {
            get { return templateForService; }
            set { templateForService = value; }
        }

        [DataMember]
        [PropertyHidden]
        public virtual bool CanBeBaseType
        {
            get { return canBeBaseType; }
            set { canBeBaseType = value; }
        }

        [DataMember]
        [PropertyClassification(8, "Enable Batch Load", "Storage")]
        public virtual bool EnableBatchLoad
        {
            get { return enableBatchLoad; }
            set { enableBatchLoad = value; }
        }

        /// <summary>
        /// The folder holding the type's configuration; null until CreateExtensionFolder runs.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public string ExtensionFolderId
        {
            get { return extensionFolderId; }
            set { extensionFolderId = value; }
        }

        /// <summary>
        /// Whether add, edit and delete actions are offered for instances of the type.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public bool AddAction
        {
            get { return addAction; }
            set { addAction = value; }
        }

        [DataMember]
        [PropertyHidden]
        public bool EditAction
        {
            get { return editAction; }
            set { editAction = value; }
        }

        [DataMember]
        [PropertyHidden]
        public bool DeleteAction
        {
            get { return deleteAction; }
            set { deleteAction = value; }
        }

        /// <summary>
        /// True when a class is generated for the structure and its code is not marked invalid.
        /// </summary>
        [PropertyHidden]
        public bool HasRealType
        {
            get { return GenerateDataType && State != INVALID; }
        }

        /// <summary>
        /// True while the structure is being created from an add action; not stored.
        /// </summary>
        [PropertyHidden]
        public bool IsAddMode { get; set; }

        internal virtual bool IsExternal()
        {
            return false;
        }

        /// <summary>
        /// Creates the "[name] Configuration" folder beside the type, once, under the preset
        /// ExtensionFolderId when there is one.
        /// </summary>
        internal virtual void CreateExtensionFolder(bool store = true)
        {
            Folder folder = string.IsNullOrEmpty(extensionFolderId) ? null : new ORM<Folder>().Fetch(extensionFolderId);
            if (folder != null)
                return;
            folder = new Folder();
            if (!string.IsNullOrEmpty(extensionFolderId))
                folder.FolderID = extensionFolderId;
            folder.EntityName = DataTypeName + " Configuration";
            folder.EntityFolderID = EntityFolderID;
            folder.Store();
            extensionFolderId = folder.FolderID;
            if (store)
                Store();
        }

        /// <summary>
        /// Sets the namespace from the folder when none is set.
        /// </summary>
        public void UpdateDefaultNamespace()
        {
            if (string.IsNullOrEmpty(DataTypeNameSpace))
                DataTypeNameSpace = string.IsNullOrEmpty(EntityFolderID) ? "Undefined" : CodeCompiler.BuildNameSpace(EntityFolderID);
        }

        public virtual ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (string.IsNullOrEmpty(DataTypeName))
                issues.Add(new ValidationIssue(this, "Name is required"));
            HashSet<string> names = new HashSet<string>();
            foreach (DefinedDataTypeDataMember member in Children ?? new DefinedDataTypeDataMember[0])
            {
                if (string.IsNullOrEmpty(member.RelationshipName))
                    issues.Add(new ValidationIssue(this, "A member has no name"));
                else if (!names.Add(member.RelationshipName))
                    issues.Add(new ValidationIssue(this, "Member " + member.RelationshipName + " has a duplicated field name"));
                if (string.IsNullOrEmpty(member.RelatedToDataType))
                    issues.Add(new ValidationIssue(this, "Member " + member.RelationshipName + " has no type"));
            }
            int maxLength = DynamicORM.DatabaseDriver.MaxLengthIndetifier;
            if (DataTypeFullName != null && DataTypeFullName.Length > maxLength)
                issues.Add(new ValidationIssue(this, string.Format("The combined Data Type name and Namespace name should not exceed {0} characters.", maxLength)));
            return issues.ToArray();
        }

        /// <summary>
        /// A copy under newFullName in newFolderId. The base class follows newTypeNames; members are
        /// left for the caller to copy once every copied type is stored.
        /// </summary>
        public DefinedDataStructure CreateCopy(string newFullName, string newFolderId, Dictionary<string, string> newTypeNames, string newExtensionFolderId = null)
        {
            DefinedDataStructure copy = WritableHelper.Clone(this, false);
            int dot = newFullName.LastIndexOf('.');
            copy.DataTypeNameSpace = dot < 0 ? null : newFullName.Substring(0, dot);
            copy.DataTypeName = dot < 0 ? newFullName : newFullName.Substring(dot + 1);
            copy.DataTypeFullName = newFullName;
            copy.EntityFolderID = newFolderId;
            copy.ExtensionFolderId = newExtensionFolderId;
            if (!string.IsNullOrEmpty(superClass) && newTypeNames != null && newTypeNames.ContainsKey(superClass))
                copy.SuperClass = newTypeNames[superClass];
            copy.Children = new DefinedDataTypeDataMember[0];
            return copy;
        }

        public static void AddEntitiesBeingDeleted(string[] ids)
        {
            lock (entitiesBeingDeleted)
            {
                foreach (string id in ids ?? new string[0])
                    entitiesBeingDeleted.Add(id);
            }
        }

        /// <summary>
        /// Throws a BusinessRuleException when a member of another type, not deleted in the same
        /// batch, is of this type.
        /// </summary>
        public void CheckIfDataStructureCanBeDeleted()
        {
            if (SkipDeleteCheck)
                return;
            DefinedDataTypeDataMember[] users = memberORM.Fetch(new FieldWhereCondition("related_to_data_type", QueryMatchType.Equals, DataTypeFullName));
            foreach (DefinedDataTypeDataMember member in users)
            {
                DefinedDataStructure parent = member.Parent;
                if (parent == null || parent.DataTypeFullName == DataTypeFullName)
                    continue;
                lock (entitiesBeingDeleted)
                {
                    if (entitiesBeingDeleted.Contains(parent.DataTypeFullName))
                        continue;
                }
                throw new BusinessRuleException(string.Format("{0} is used by {1}.{2}", DataTypeFullName, parent.DataTypeFullName, member.RelationshipName));
            }
        }

        public override void BeforeSave()
        {
            base.BeforeSave();
            foreach (DefinedDataTypeDataMember member in Children ?? new DefinedDataTypeDataMember[0])
            {
                // A member named as a C# keyword ("class", "int") gets a capital first letter, so its
                // property in the generated class has a name C# takes.
                if (!string.IsNullOrEmpty(member.RelationshipName) && SyntaxFacts.GetKeywordKind(member.RelationshipName) != SyntaxKind.None)
                    member.RelationshipName = char.ToUpperInvariant(member.RelationshipName[0]) + member.RelationshipName.Substring(1);
                member.SetParent(this);
            }
            // A structure stored with a fatal issue is marked invalid, so no class is generated for
            // it and it does not break the compile of the other structures' code; stored again
            // without one, its code is built again.
            if (GetValidationIssues().Any(v => v.Level == BreakLevel.Fatal))
                State = INVALID;
            else if (State == INVALID)
                State = null;
        }

        public override void BeforeDelete()
        {
            CheckIfDataStructureCanBeDeleted();
            base.BeforeDelete();
        }

        public override void AfterDelete()
        {
            base.AfterDelete();
            lock (entitiesBeingDeleted)
            {
                entitiesBeingDeleted.Remove(DataTypeFullName);
            }
        }

        /// <summary>
        /// Simple types are the primitives, enums, string, decimal, dates, time spans and guids.
        /// </summary>
        public static bool IsSimpleType(string fullName)
        {
            if (string.IsNullOrEmpty(fullName))
                return false;
            Type type = TypeUtilities.FindTypeByFullName(fullName, true);
            if (type == null)
                return false;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                type = Nullable.GetUnderlyingType(type);
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid);
        }

        /// <summary>
        /// True when typeName resolves to a loaded type.
        /// </summary>
        public static bool IsValidType(string typeName)
        {
            return !string.IsNullOrEmpty(typeName) && TypeUtilities.FindTypeByFullName(typeName, true) != null;
        }

        /// <summary>
        /// Exports the types the structure is built on with it: its base class and the types of
        /// its members, when they are data types not already exported.
        /// </summary>
        public virtual IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            List<IORMEntity> additionalEntities = new List<IORMEntity>();
            ProcessDataStructureNameForExport(entities, superClass, additionalEntities);
            foreach (DefinedDataTypeDataMember member in Children ?? new DefinedDataTypeDataMember[0])
                ProcessDataStructureNameForExport(entities, member.RelatedToDataType, additionalEntities);
            return additionalEntities.ToArray();
        }

        /// <summary>
        /// Adds the data type named dataStructureName to additionalEntities unless it is already
        /// among entities or additionalEntities.
        /// </summary>
        public static void ProcessDataStructureNameForExport(IORMEntity[] entities, string dataStructureName, List<IORMEntity> additionalEntities)
        {
            if (string.IsNullOrEmpty(dataStructureName))
                return;
            if ((entities ?? new IORMEntity[0]).Concat(additionalEntities).OfType<AbstractDataType>().Any(e => e.DataTypeFullName == dataStructureName))
                return;
            AbstractDataType dataType = DataStructureService.GetDataStructureByName(dataStructureName);
            if (dataType != null)
                additionalEntities.Add(dataType);
        }
    }
}
