/*
 * Provides a flow step that writes an array of the generated record type for one CSV data
 * structure into a single file. The two-argument constructor copies the file type and separator
 * from the structure returned by GetCsvDataStructure. It also copies HasTitles into two fields: a
 * hidden HasFieldNames flag that only controls whether IncludeFieldNames is shown, and
 * IncludeFieldNames itself, which is the value actually used. Run resolves the AutoSelect file
 * type to the structure's own type and picks a fixed file name for that type. It then calls
 * CsvDataStructureHelper.SerializeToFile and returns the FileData on the "Done" path.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Properties;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.CoreSteps.CSV;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    [Writable]
    public class CsvSerializeStep : CsvStructureBaseStep, ISyncStep, IDataConsumer
    {
        /// <summary>
        /// Every editable setting uses this category, so the settings are grouped together in the
        /// property editor.
        /// </summary>
        private const string PROPERTIES_CATEGORY = "Settings";
        /// <summary>
        /// Run looks up its array under INPUT_DATA_NAME and returns the file under
        /// FILE_OUTPUT_NAME, so both keys must match InputData and OutcomeScenarios.
        /// </summary>
        private const string INPUT_DATA_NAME = "Input";
        private const string DONE_PATH = "Done";
        private const string FILE_OUTPUT_NAME = "Output File";

        [WritableValue]
        private CsvFileType fileType;

        [WritableValue]
        private CSVSeparator separator;

        /// <summary>
        /// Records whether the structure has a title row. Run never reads it; it only decides
        /// whether IncludeFieldNames is shown.
        /// </summary>
        [WritableValue]
        private bool hasFieldNames;

        /// <summary>
        /// The value Run passes to the serializer to decide whether field names are written.
        /// </summary>
        [WritableValue]
        private bool includeFieldNames;

        /// <summary>
        /// Leaves every setting at its default value; only the two-argument constructor copies them
        /// from the structure.
        /// </summary>
        public CsvSerializeStep()
            : base()
        {
        }

        public CsvSerializeStep(string csvStructureDataTypeFullName, bool dbStored)
            : base(csvStructureDataTypeFullName, dbStored)
        {
            var structure = GetCsvDataStructure();

            this.fileType = structure.FileType;
            this.separator = structure.Separator;
            // Both flags start from HasTitles, but only includeFieldNames is exposed for the user
            // to change.
            this.hasFieldNames = structure.HasTitles;
            this.includeFieldNames = structure.HasTitles;
        }

        #region Properties
        public override string StepName
        {
            get
            {
                // Rebuilt on every read, e.g. a DataTypeName of "Order" gives "Serialize Order To
                // CSV".
                return "Serialize " + GetCsvDataStructure().DataTypeName + " To CSV";
            }
        }

        [PropertyClassification(10, "File Type", PROPERTIES_CATEGORY)]
        public CsvFileType FileType
        {
            get
            {
                return this.fileType;
            }
            set
            {
                this.fileType = value;
                this.OnPropertyChanged("FileType");
            }
        }

        /// <summary>
        /// This attribute ties the separator's visibility to FileType being Csv.
        /// </summary>
        [PropertyClassification(20, "Separator", PROPERTIES_CATEGORY)]
        [PropertyHiddenByValue("FileType", CsvFileType.Csv, false)]
        public CSVSeparator Separator
        {
            get
            {
                return this.separator;
            }
            set
            {
                this.separator = value;
                this.OnPropertyChanged("Separator");
            }
        }

        /// <summary>
        /// Hidden from the editor and set only in the constructor or through code; it drives the
        /// BooleanPropertyHidden attribute on IncludeFieldNames.
        /// </summary>
        [PropertyHidden]
        public bool HasFieldNames
        {
            get
            {
                return this.hasFieldNames;
            }
            set
            {
                this.hasFieldNames = value;
                this.OnPropertyChanged("HasFieldNames");
            }
        }


        [PropertyClassification(30, "Include Field Names", PROPERTIES_CATEGORY)]
        [BooleanPropertyHidden("HasFieldNames", false)]
        public bool IncludeFieldNames
        {
            get
            {
                return this.includeFieldNames;
            }
            set
            {
                this.includeFieldNames = value;
                this.OnPropertyChanged("IncludeFieldNames");
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                // The input is typed with GetGeneratedCsvType, so only arrays of the generated
                // record type are mapped in.
                DataDescription dataInput = new DataDescription(GetGeneratedCsvType(), INPUT_DATA_NAME, true);
                return new DataDescription[] { dataInput };
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                OutcomeScenarioData outcome1 = new OutcomeScenarioData(DONE_PATH, new DataDescription(typeof(FileData), FILE_OUTPUT_NAME, false));
                return new OutcomeScenarioData[] { outcome1 };
            }
        }
        #endregion

        #region Runtime

        public ResultData Run(StepStartData data)
        {
            // Array covariance lets an array of any reference-type records pass this cast. An
            // array of value types, a missing value or a non-array all give null and hit the
            // exception below.
            var inputArray = data.Data[INPUT_DATA_NAME] as object[];
            if (inputArray == null)
            {
                throw new LoggedException("Input array is null");
            }

            ICsvDataStructure csvDataStructure = GetCsvDataStructure();
            // A local copy, so resolving AutoSelect does not overwrite the stored setting.
            var csvType = fileType;
            if(csvType == CsvFileType.AutoSelect)
            {
                // If the structure's own FileType is also AutoSelect, the switch below reaches its
                // default branch and throws.
                csvType = csvDataStructure.FileType;
            }
            string fileName;
            // The file name only reflects the format, e.g. Excel_xlsx gives "Data.xlsx"; every run
            // uses the same base name "Data".
            switch(csvType)
            {
                case CsvFileType.Csv:
                    fileName = "Data.csv";
                    break;
                case CsvFileType.Excel_xls:
                    fileName = "Data.xls";
                    break;
                case CsvFileType.Excel_xlsx:
                    fileName = "Data.xlsx";
                    break;
                default:
                    throw new LoggedException("Bad file type");
            }

            // Passes the resolved csvType, but the Separator and IncludeFieldNames property values
            // as they stand.
            var fileData = CsvDataStructureHelper.SerializeToFile(inputArray, GetCsvDataStructure(), fileName, csvType, this.Separator, this.IncludeFieldNames);

            // The FileData is returned under FILE_OUTPUT_NAME on the single DONE_PATH outcome.
            return new ResultData(DONE_PATH, new KeyValuePair<string, object>(FILE_OUTPUT_NAME, fileData));
        }
        #endregion
    }
}
