using Microsoft.CodeAnalysis.CSharp;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// One member of a defined data structure: its name, its type and how it is stored. Kept in
    /// its own table; the structure's full name is kept with it for Parent.
    /// </summary>
    [DataContract]
    [Writable]
    [ORMEntity]
    public class DefinedDataTypeDataMember : BaseORMEntity
    {
        [WritableValue]
        [ORMPrimaryKeyField]
        private string id;

        [ORMField]
        private string parentDataTypeFullName;

        [WritableValue]
        [ORMField]
        private string relationshipName;

        [WritableValue]
        [ORMField("related_to_data_type")]
        private string relatedToDataType;

        [WritableValue]
        [ORMField]
        private bool isList;

        [WritableValue]
        [ORMField]
        private bool allowNull;

        [WritableValue]
        [ORMField]
        private string databaseFieldNameOverride;

        [WritableValue]
        [ORMField]
        private bool isOverrideDatabaseFieldName;

        [WritableValue]
        [ORMField]
        private bool isIntegratedField;

        [WritableValue]
        [ORMField]
        private bool isOverrideDisplayInformation;

        [WritableValue]
        [ORMField]
        private int displayOrder;

        [WritableValue]
        [ORMField]
        private bool useJoinTable;

        [WritableValue]
        [ORMField]
        private bool isLookupKeyField;

        [WritableValue]
        [ORMField]
        private bool useBinarySerializerForNonORM;

        [WritableValue]
        [ORMField(typeof(StringArrayFieldConverter))]
        private string[] classificationCategories;

        [WritableValue]
        [ORMField(typeof(ORMWritableFieldConverter))]
        private CustomAttributeDefinition[] customAttributes;

        [DataMember]
        [PropertyHidden]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [DataMember]
        [PropertyClassification(0, "Name", "Member")]
        public string RelationshipName
        {
            get { return relationshipName; }
            set { relationshipName = value; }
        }

        /// <summary>
        /// Full name of the member's type (the element type when IsList).
        /// </summary>
        [DataMember]
        [PropertyClassification(1, "Type", "Member")]
        public string RelatedToDataType
        {
            get { return relatedToDataType; }
            set
            {
                // A C# type keyword ("string", "int") is kept as the type's full name.
                Type aliased = !string.IsNullOrEmpty(value) && SyntaxFacts.GetKeywordKind(value) != SyntaxKind.None ? TypeUtilities.FindTypeByFullName(value, false) : null;
                relatedToDataType = aliased != null ? aliased.FullName : value;
            }
        }

        [DataMember]
        [PropertyClassification(2, "Is List", "Member")]
        public bool IsList
        {
            get { return isList; }
            set { isList = value; }
        }

        [DataMember]
        [PropertyClassification(3, "Allow Null", "Member")]
        public bool AllowNull
        {
            get { return allowNull; }
            set { allowNull = value; }
        }

        [DataMember]
        [PropertyClassification(4, "Database Field Name", "Storage")]
        public string DatabaseFieldNameOverride
        {
            get { return databaseFieldNameOverride; }
            set { databaseFieldNameOverride = value; }
        }

        [DataMember]
        [PropertyClassification(5, "Override Database Field Name", "Storage")]
        public bool IsOverrideDatabaseFieldName
        {
            get { return isOverrideDatabaseFieldName; }
            set { isOverrideDatabaseFieldName = value; }
        }

        /// <summary>
        /// Members read from an integrated database; they cannot be edited.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public bool IsIntegratedField
        {
            get { return isIntegratedField; }
            set { isIntegratedField = value; }
        }

        [DataMember]
        [PropertyClassification(6, "Override Display Information", "Display")]
        public bool IsOverrideDisplayInformation
        {
            get { return isOverrideDisplayInformation; }
            set { isOverrideDisplayInformation = value; }
        }

        [DataMember]
        [PropertyClassification(8, "Display Order", "Display")]
        public int DisplayOrder
        {
            get { return displayOrder; }
            set { displayOrder = value; }
        }

        /// <summary>
        /// A list member stored through a join table rather than in the member's own table.
        /// </summary>
        [DataMember]
        [PropertyClassification(9, "Use Join Table", "Storage")]
        public bool UseJoinTable
        {
            get { return useJoinTable; }
            set { useJoinTable = value; }
        }

        /// <summary>
        /// A list of simple values stored in one binary column of the structure's table.
        /// </summary>
        [DataMember]
        [PropertyClassification(10, "Use Binary Serializer", "Storage")]
        public bool UseBinarySerializerForNonORM
        {
            get { return useBinarySerializerForNonORM; }
            set { useBinarySerializerForNonORM = value; }
        }

        /// <summary>
        /// The member whose value keys the entries of a lookup list.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public bool IsLookupKeyField
        {
            get { return isLookupKeyField; }
            set { isLookupKeyField = value; }
        }

        [DataMember]
        [PropertyClassification(7, "Categories", "Display")]
        public string[] ClassificationCategories
        {
            get { return classificationCategories; }
            set { classificationCategories = value; }
        }

        [DataMember]
        [PropertyHidden]
        public CustomAttributeDefinition[] CustomAttributes
        {
            get { return customAttributes; }
            set { customAttributes = value; }
        }

        /// <summary>
        /// True when the member's type is a simple type (see DefinedDataStructure.IsSimpleType).
        /// </summary>
        [PropertyHidden]
        public bool IsSimpleType
        {
            get { return DefinedDataStructure.IsSimpleType(relatedToDataType); }
        }

        /// <summary>
        /// The structure this member belongs to, read from the database; null for a member not
        /// yet stored with one.
        /// </summary>
        [PropertyHidden]
        public DefinedDataStructure Parent
        {
            get { return string.IsNullOrEmpty(parentDataTypeFullName) ? null : DataStructureService.GetDataStructureByName(parentDataTypeFullName) as DefinedDataStructure; }
        }

        /// <summary>
        /// A member whose name an earlier member of its stored structure already has is reported as a
        /// duplicated field name.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            DefinedDataStructure parent = Parent;
            DefinedDataTypeDataMember[] members = parent == null ? null : parent.Children;
            int index = members == null ? -1 : Array.FindIndex(members, m => m.Id == id);
            if (index > 0 && members.Take(index).Any(m => m.RelationshipName == relationshipName))
                return new ValidationIssue[] { new ValidationIssue(this, "Member " + relationshipName + " has a duplicated field name") };
            return new ValidationIssue[0];
        }

        internal void SetParent(DefinedDataStructure parent)
        {
            parentDataTypeFullName = parent.DataTypeFullName;
        }
    }
}
