using TorveNor.Data.DataTypes;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// What the create dialog of a data structure from JSON asks for: the structure name, the
    /// source (JSON typed in, or an uploaded file when UseJsonFile is on) and the classes to generate
    /// factories for.
    /// </summary>
    [CategoryClassification(-1, "Data")]
    public class JsonDataStructureEditObject : IValidationSource
    {
        private string entityFolderId;

        public JsonDataStructureEditObject()
        {
        }

        public JsonDataStructureEditObject(string entityFolderId)
        {
            this.entityFolderId = entityFolderId;
        }

        public ValidationIssue[] GetValidationIssues()
        {
            return GetNameIssues(this, "Json Structure", StructureName, DataTypeNameSpace);
        }

        /// <summary>
        /// The dialog's checks of a name and namespace: the name is none of the namespace's parts, and
        /// each part is a C# identifier.
        /// </summary>
        internal static ValidationIssue[] GetNameIssues(object source, string kind, string name, string nameSpace)
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            string[] parts = (nameSpace ?? string.Empty).Split('.');
            if (!string.IsNullOrEmpty(name) && parts.Contains(name))
                issues.Add(new ValidationIssue(source, "The " + kind + " Name is not valid. It cannot match any part of the Namespace"));
            if (!string.IsNullOrEmpty(nameSpace) && !parts.All(p => Regex.IsMatch(p, "^[A-Za-z_][A-Za-z0-9_]*$")))
                issues.Add(new ValidationIssue(source, "Namespace is not valid. It cannot contain spaces or special characters or start with a number"));
            return issues.ToArray();
        }

        [PropertyHidden]
        public string EntityFolderID
        {
            get { return entityFolderId; }
            set { entityFolderId = value; }
        }

        [EmptyStringRule("Name is required")]
        [PropertyClassification(new[] { "Data" }, 0)]
        public string StructureName { get; set; }

        [PropertyClassification(new[] { "Data" }, 1)]
        public string DataTypeNameSpace { get; set; }

        [PropertyClassification(new[] { "Data" }, 6)]
        public bool AllowNullableValues { get; set; }

        [PropertyClassification(new[] { "Data" }, 2)]
        public bool UseJsonFile { get; set; }

        [BooleanPropertyHidden("UseJsonFile", false)]
        [PropertyClassification(new[] { "Data" }, 3)]
        public FileData JsonFile { get; set; }

        [BooleanPropertyHidden("UseJsonFile", true)]
        [PropertyClassification(new[] { "Data" }, 4)]
        public string JsonCode { get; set; }

        [PropertyClassification(new[] { "Data" }, 5)]
        public string[] ClassListForFactoryGeneration { get; set; }
    }
}
