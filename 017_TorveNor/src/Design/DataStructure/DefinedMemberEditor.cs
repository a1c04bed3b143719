/*
 * Lets the designer edit one structure member through a wrapper. Name and type are pass-through
 * properties onto the member held in Advanced, so every edit lands on that member directly.
 * FieldType sorts the member's type name into a small set of field kinds. GetValidationIssues
 * reports a missing name or type as fatal.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// The editor's view of one member of a structure: its name and field type up front, the
    /// stored member itself under Advanced.
    /// </summary>
    [DataContract]
    [Writable]
    public class DefinedMemberEditor
    {
        /// <summary>
        /// Starts with a fresh member so the pass-through properties never read through a null
        /// Advanced.
        /// </summary>
        public DefinedMemberEditor()
        {
            Advanced = new DefinedDataTypeDataMember();
        }

        /// <summary>
        /// Wraps the given member itself, not a copy. Passing null makes every pass-through
        /// property throw on use.
        /// </summary>
        public DefinedMemberEditor(DefinedDataTypeDataMember member)
        {
            Advanced = member;
        }

        [DataMember]
        [WritableValue]
        [PropertyHidden]
        public DefinedDataTypeDataMember Advanced { get; set; }

        [DataMember]
        [PropertyClassification(0, "Name", "Member")]
        public string RelationshipName
        {
            get { return Advanced.RelationshipName; }
            set { Advanced.RelationshipName = value; }
        }

        [DataMember]
        [PropertyClassification(1, "Type", "Member")]
        public string RelatedToDataType
        {
            get { return Advanced.RelatedToDataType; }
            set { Advanced.RelatedToDataType = value; }
        }

        /// <summary>
        /// The field type the member's type stands for: string lists, text, yes/no, whole and
        /// decimal numbers and dates; Other for any other type.
        /// </summary>
        [PropertyHidden]
        public DefinedFieldType FieldType
        {
            get
            {
                // Compares full type names, e.g. System.Int32. The string test comes before the
                // list test so that a string list keeps its own kind.
                string typeName = Advanced.RelatedToDataType;
                if (typeName == typeof(string).FullName)
                    return Advanced.IsList ? DefinedFieldType.StringList : DefinedFieldType.Text;
                // Every other list is Other: a list of System.Int32 stops here and never reaches
                // IntNumber.
                if (Advanced.IsList)
                    return DefinedFieldType.Other;
                if (typeName == typeof(bool).FullName)
                    return DefinedFieldType.Logical;
                if (typeName == typeof(int).FullName || typeName == typeof(long).FullName || typeName == typeof(short).FullName)
                    return DefinedFieldType.IntNumber;
                if (typeName == typeof(decimal).FullName || typeName == typeof(double).FullName || typeName == typeof(float).FullName)
                    return DefinedFieldType.DecimalNumber;
                if (typeName == typeof(DateTime).FullName)
                    return DefinedFieldType.DateTime;
                // Type names not matched above, such as System.Byte or System.Guid, land here.
                return DefinedFieldType.Other;
            }
        }

        public ValidationIssue[] GetValidationIssues()
        {
            // Null and empty both count as missing. With both set the result is an empty array,
            // and each issue points back at this editor.
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (string.IsNullOrEmpty(Advanced.RelationshipName))
                issues.Add(new ValidationIssue(this, "Name is required", "", BreakLevel.Fatal));
            if (string.IsNullOrEmpty(Advanced.RelatedToDataType))
                issues.Add(new ValidationIssue(this, "Type is required", "", BreakLevel.Fatal));
            return issues.ToArray();
        }
    }
}
