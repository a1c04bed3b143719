using TorveNor.Data.DataTypes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// What the create dialog of a data structure from XSD asks for: the structure name, the
    /// source (XSD typed in, or an uploaded file when UseXSDFile is on) and the classes to generate
    /// factories for.
    /// </summary>
    [CategoryClassification(-1, "Data")]
    public class XSDDataStructureEditObject
    {
        private string entityFolderId;

        public XSDDataStructureEditObject(string entityFolderId)
        {
            this.entityFolderId = entityFolderId;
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

        [PropertyClassification(new[] { "Data" }, 2)]
        public bool UseXSDFile { get; set; }

        [BooleanPropertyHidden("UseXSDFile", false)]
        [PropertyClassification(new[] { "Data" }, 3)]
        public FileData[] XSDFiles { get; set; }

        [BooleanPropertyHidden("UseXSDFile", true)]
        [PropertyClassification(new[] { "Data" }, 4)]
        public string XSDCode { get; set; }

        [PropertyClassification(new[] { "Data" }, 5)]
        public string[] ClassListForFactoryGeneration { get; set; }
    }
}
