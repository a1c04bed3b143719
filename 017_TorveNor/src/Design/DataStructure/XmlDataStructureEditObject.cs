using TorveNor.Data.DataTypes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// What the create dialog of a data structure from XML asks for: the structure name, the
    /// source (XML typed in, or an uploaded file when UseXmlFile is on) and the classes to generate
    /// factories for.
    /// </summary>
    [CategoryClassification(-1, "Data")]
    public class XmlDataStructureEditObject
    {
        private string entityFolderId;

        public XmlDataStructureEditObject(string entityFolderId)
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
        public bool UseXmlFile { get; set; }

        [BooleanPropertyHidden("UseXmlFile", false)]
        [PropertyClassification(new[] { "Data" }, 3)]
        public FileData XmlFile { get; set; }

        [BooleanPropertyHidden("UseXmlFile", true)]
        [PropertyClassification(new[] { "Data" }, 4)]
        public string XmlCode { get; set; }

        [PropertyClassification(new[] { "Data" }, 5)]
        public string[] ClassListForFactoryGeneration { get; set; }
    }
}
