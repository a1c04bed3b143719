/*
 * Variant of the CSV data structure built on DefinedDataStructure and set to database storage in
 * its constructor. It keeps the same CSV settings fields and properties as CsvDataStructure. It
 * reuses CsvDataStructure.GetEditObjectAction through ICsvDataStructure; because that method
 * checks the runtime type, the dialog opens with DatabaseStored set for this class. Validation
 * again rejects child members that share a display order.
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
using TorveNor.ServiceLayer.Utilities;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using System.Xml.Serialization;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using System.Data.Common;
using TorveNor.Design.Flow.CoreSteps.CSV;

namespace TorveNor.Design.DataStructure
{
    [ORMEntity]
    [DataContract]
    [Writable]
    [Exportable]
    [CategoryInDialog("Settings", Collapsed = true, InDialog = false)]
    public class CsvDatabaseStoredDataStructure : DefinedDataStructure, ICsvDataStructure
    {
        /// <summary>
        /// New instances are database stored unless StorageOption is changed afterwards.
        /// </summary>
        public CsvDatabaseStoredDataStructure()
        {
            StorageOption = StorageOption.DatabaseStored;
        }

        /// <summary>
        /// Raw CSV or file bytes; for FileType Empty, the shared edit dialog decodes them as UTF-8
        /// text.
        /// </summary>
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
        /// The explicit null matches the default and means no worksheet index is set.
        /// </summary>
        [ORMField]
        [WritableValue]
        private int? worksheetIndex  = null;

        [ORMField]
        [WritableValue]
        private bool hasTitles;

        /// <summary>
        /// Persisted through ORMXmlSerializedFieldConverter instead of the default field mapping.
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
        /// Only HasTitles, OriginalFieldNames and IgnoreEmptyRows notify listeners on set.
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
        /// Swaps the inherited "Edit Defined Data Structure" action for the shared CSV edit action,
        /// so this type is edited in the CSV dialog with DatabaseStored set.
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

            // Same rule as CsvDataStructure: members X and Y that both have display order 3
            // produce one fatal issue ending in "[X,Y]". The check runs after the base issues are
            // gathered.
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
