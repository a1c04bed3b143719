using TorveNor.Data.DataTypes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// What the create dialog of a data structure from a JSON schema asks for: the structure name
    /// and namespace, and the schema (typed in, or an uploaded file when UseJsonFile is on).
    /// </summary>
    [CategoryClassification(-1, "Data")]
    public class JsonSchemaDataStructureEditObject : IValidationSource
    {
        private string entityFolderId;

        public JsonSchemaDataStructureEditObject()
        {
        }

        public JsonSchemaDataStructureEditObject(string entityFolderId)
        {
            this.entityFolderId = entityFolderId;
        }

        public ValidationIssue[] GetValidationIssues()
        {
            return JsonDataStructureEditObject.GetNameIssues(this, "Json Schema", StructureName, DataTypeNameSpace);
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

        [PropertyClassification(new[] { "Data" }, 2)]
        public bool UseJsonFile { get; set; }

        [BooleanPropertyHidden("UseJsonFile", false)]
        [PropertyClassification(new[] { "Data" }, 3)]
        public FileData JsonFile { get; set; }

        [BooleanPropertyHidden("UseJsonFile", true)]
        [PropertyClassification(new[] { "Data" }, 4)]
        public string JsonCode { get; set; }
    }
}
