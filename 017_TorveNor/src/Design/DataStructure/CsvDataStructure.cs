/*
 * Describes a data structure whose content comes from CSV or spreadsheet data. The raw bytes, file
 * type, separator, worksheet index, title-row flag, empty-row flag and output-name overrides are
 * each both an ORM field and a writable value, so they persist and export together. Its edit
 * action replaces the inherited "Edit Defined Data Structure" entry with a dialog seeded from
 * these settings and saved through DataStructuresFolder.SaveCsvDataStructure. GetEditObjectAction
 * is static and takes ICsvDataStructure, so the database-stored variant can share it. Validation
 * adds a fatal issue when child members share a display order.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using System.Xml.Serialization;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using System.Data.Common;
using System.Text;
using TorveNor.Design.Flow.CoreSteps.CSV;

namespace TorveNor.Design.DataStructure
{
    [ORMEntity]
    [DataContract]
    [Writable]
    [Exportable]
    [CategoryInDialog("Settings", Collapsed = true, InDialog = false)]
    public class CsvDataStructure : SimpleFlowStructure, ICsvDataStructure
    {
        [ORMField]
        [WritableValue]
        private byte[] csvData;

        [ORMField]
        [WritableValue]
        private CsvFileType fileType;

        [ORMField]
        [WritableValue]
        private CSVSeparator separator;

        /// <summary>
        /// Nullable: null means no worksheet index has been set.
        /// </summary>
        [ORMField]
        [WritableValue]
        private int? worksheetIndex;
        [ORMField]
        [WritableValue]
        private bool hasTitles;

        /// <summary>
        /// The array is persisted through ORMXmlSerializedFieldConverter rather than the default
        /// field mapping.
        /// </summary>
        [ORMField(typeof(ORMXmlSerializedFieldConverter))]
        [WritableValue]
        private OriginalNamePair[] originalNames;

        [ORMField]
        [WritableValue]
        private bool ignoreEmptyRows;

        [DataMember]
        [PropertyHidden]
        public byte[] CsvData
        {
            get
            {
                return csvData;
            }
            set
            {
                csvData = value;
            }
        }

        [DataMember]
        [PropertyHidden]
        public CsvFileType FileType
        {
            get
            {
                return fileType;
            }
            set
            {
                fileType = value;
            }
        }

        [DataMember]
        [PropertyHidden]
        public CSVSeparator Separator
        {
            get
            {
                return separator;
            }
            set
            {
                separator = value;
            }
        }

        [DataMember]
        [PropertyHidden]
        public int? WorksheetIndex
        {
            get
            {
                return worksheetIndex;
            }
            set
            {
                worksheetIndex = value;
            }
        }

        /// <summary>
        /// HasTitles, OriginalFieldNames and IgnoreEmptyRows raise OnPropertyChanged on set.
        /// CsvData, FileType, Separator and WorksheetIndex do not, so listeners see changes to the
        /// first three only.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public bool HasTitles
        {
            get
            {
                return this.hasTitles;
            }
            set
            {
                this.hasTitles = value;
                this.OnPropertyChanged("HasTitles");
            }
        }

        [DataMember]
        [PropertyClassification(0, "Override Output Mapping Names", new[] { "Settings" })]
        public OriginalNamePair[] OriginalFieldNames
        {
            get
            {
                return this.originalNames;
            }
            set
            {
                this.originalNames = value;
                this.OnPropertyChanged("OriginalFieldNames");
            }
        }

        [DataMember]
        [PropertyHidden]
        public bool IgnoreEmptyRows
        {
            get
            {
                return this.ignoreEmptyRows;
            }
            set
            {
                this.ignoreEmptyRows = value;
                this.OnPropertyChanged("IgnoreEmptyRows");
            }
        }

        /// <summary>
        /// Builds the edit dialog action from the structure's current settings. DatabaseStored
        /// comes from the runtime type, so only CsvDatabaseStoredDataStructure opens with it set.
        /// Pasted text is shown only for FileType Empty, where CsvData is decoded as UTF-8. For any
        /// other file type, UseCsvFile is true and Csv is left empty. SAVE commits through
        /// DataStructuresFolder.SaveCsvDataStructure, and no cancel action name is given.
        /// </summary>
        internal static EditObjectAction GetEditObjectAction(ICsvDataStructure dataStructure)
        {
            return new EditObjectAction(typeof(CsvDataStructureEditObject), "Edit CSV Data Structure", "Edit CSV Data Structure", null, "Edit CSV Data Structure",
                 new CsvDataStructureEditObject(dataStructure.EntityFolderID)
                {
                    IsCreateAction = false,
                    DatabaseStored = dataStructure is CsvDatabaseStoredDataStructure,
                    OriginalFullName = dataStructure.DataTypeFullName,
                    StructureName = dataStructure.DataTypeName,
                    DataTypeNameSpace = dataStructure.DataTypeNameSpace,
                    FileType = dataStructure.FileType,
                    UseCsvFile = dataStructure.FileType != CsvFileType.Empty,
                    Csv = (dataStructure.FileType == CsvFileType.Empty) ? Encoding.UTF8.GetString(dataStructure.CsvData) : "",
                    WorksheetIndex = dataStructure.WorksheetIndex,
                    FirstRowIsFieldNames = dataStructure.HasTitles,
                    Separator = dataStructure.Separator,
                    IgnoreEmptyRows = dataStructure.IgnoreEmptyRows
                }, DataStructuresFolder.SaveCsvDataStructure) { OkActionName = "SAVE", CancelActionName = null };
        }

        /// <summary>
        /// Removes every inherited action named "Edit Defined Data Structure" and appends the CSV
        /// edit action, so the generic editor is not offered for this type.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            var actions = base.GetActions(userContext, types).ToList<BaseActionType>();
            actions.RemoveAll(action => action.Name == "Edit Defined Data Structure");
            actions.Add(CsvDataStructure.GetEditObjectAction(this));
            return actions.ToArray();
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            var ret = base.GetValidationIssues().ToList();

            // Groups children by DisplayOrder. For orders 1, 2, 2 on members A, B, C, the message
            // reads "Data members must have unique order: [B,C]", and further groups are separated
            // by spaces. The issue is Fatal and is added after the base issues.
            var duplicates = Children.GroupBy(dm => dm.DisplayOrder).Where(group => group.Count() > 1).ToList();
            if (duplicates.Count > 0)
            {
                var duplicateNames = duplicates.Select(group => "[" + string.Join(",", group.Select(dm => dm.RelationshipName)) + "]").ToArray();
                ret.Add(new ValidationIssue("Data members must have unique order: " + String.Join(" ", duplicateNames), "", BreakLevel.Fatal));
            }
            return ret.ToArray();
        }

    }
}
