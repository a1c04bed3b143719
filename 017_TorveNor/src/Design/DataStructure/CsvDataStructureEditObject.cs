using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.CoreSteps.CSV;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// What the create and edit dialogs of a CSV data structure ask for: the structure name, the
    /// source (an uploaded file, or CSV text typed in when UseCsvFile is off) and the parse
    /// settings. The hidden fields tell the save whether it creates or replaces a structure.
    /// </summary>
    [CategoryClassification(-1, "Data")]
    public class CsvDataStructureEditObject
    {
        private string entityFolderId;

        public CsvDataStructureEditObject(string entityFolderId)
        {
            this.entityFolderId = entityFolderId;
        }

        [PropertyHidden]
        public string EntityFolderID
        {
            get { return entityFolderId; }
            set { entityFolderId = value; }
        }

        [PropertyHidden]
        public bool IsCreateAction { get; set; }

        [PropertyHidden]
        public bool DatabaseStored { get; set; }

        [PropertyHidden]
        public string OriginalFullName { get; set; }

        [EmptyStringRule("Name is required")]
        [PropertyClassification(new[] { "Data" }, 0)]
        public string StructureName { get; set; }

        [PropertyClassification(new[] { "Data" }, 1)]
        public string DataTypeNameSpace { get; set; }

        [PropertyClassification(new[] { "Data" }, 2)]
        public bool UseCsvFile { get; set; }

        [BooleanPropertyHidden("UseCsvFile", false)]
        [PropertyClassification(new[] { "Data" }, 3)]
        public FileData CsvFile { get; set; }

        [BooleanPropertyHidden("UseCsvFile", false)]
        [PropertyClassification(new[] { "Data" }, 4)]
        public CsvFileType FileType { get; set; }

        [BooleanPropertyHidden("UseCsvFile", true)]
        [PropertyClassification(new[] { "Data" }, 5)]
        public string Csv { get; set; }

        [PropertyClassification(new[] { "Data" }, 6)]
        public int? WorksheetIndex { get; set; }

        [PropertyClassification(new[] { "Data" }, 7)]
        public bool FirstRowIsFieldNames { get; set; }

        [PropertyClassification(new[] { "Data" }, 8)]
        public CSVSeparator Separator { get; set; }

        [PropertyClassification(new[] { "Data" }, 9)]
        public bool IgnoreEmptyRows { get; set; }
    }
}
