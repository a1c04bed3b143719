/*
 * Provides a flow step that reads an uploaded file and turns its rows into an array of the
 * generated record type for one CSV data structure. The two-argument constructor copies the file
 * type, separator, worksheet index and title flag from the structure returned by
 * GetCsvDataStructure into persisted fields. From then on those fields are independent, editable
 * settings. InputData declares a single FileData input, and OutcomeScenarios declares a single
 * "Done" outcome that carries the typed array. Run checks that the file has bytes, then hands the
 * structure and the current setting values to CsvDataStructureHelper.DeserializeFromFile and
 * returns its array on the "Done" path.
 */
using System;
using System.Data.SqlTypes;
using System.Collections.Generic;
using System.Linq.Expressions;
using TorveNor.Data.Messaging;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.CSV;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Data.DataTypes;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    [Writable]
    public class CsvDeserializeStep : CsvStructureBaseStep, ISyncStep, IDataConsumer, IDataProducer
    {

        #region Fields
        /// <summary>
        /// Every setting's PropertyClassification uses this category, so the settings are grouped
        /// together; the numbers 10 to 50 in those attributes set their order.
        /// </summary>
        private const string PROPERTIES_CATEGORY = "Settings";

        /// <summary>
        /// Run reads the file from StepStartData.Data under this key, so it must match the name
        /// given in InputData.
        /// </summary>
        private const string FILE_INPUT_NAME = "Input File";
        /// <summary>
        /// The path name and output key must match between OutcomeScenarios and the ResultData
        /// built in Run.
        /// </summary>
        private const string DONE_PATH = "Done";
        private const string OUTPUT_DATA_NAME = "Output";

        [WritableValue]
        private CsvFileType fileType;

        [WritableValue]
        private CSVSeparator separator;

        /// <summary>
        /// Nullable; Run passes a null value through to the helper unchanged.
        /// </summary>
        [WritableValue]
        private int? worksheetIndex;

        [WritableValue]
        private bool skipFirstRow;

        /// <summary>
        /// The structure-based constructor does not set this field, so it starts as false.
        /// </summary>
        [WritableValue]
        private bool ignoreEmptyRows;
        #endregion

        /// <summary>
        /// Leaves every setting at its default value; only the two-argument constructor copies them
        /// from the structure.
        /// </summary>
        public CsvDeserializeStep()
            : base()
        {
        }

        public CsvDeserializeStep(string csvStructureDataTypeFullName, bool dbStored)
            : base(csvStructureDataTypeFullName, dbStored)
        {
            // The structure is read once here, so later edits to these properties do not change
            // the structure itself.
            var structure = GetCsvDataStructure();

            fileType = structure.FileType;
            separator = structure.Separator;
            worksheetIndex = structure.WorksheetIndex;
            // The title flag becomes the skip default: a structure with HasTitles true starts with
            // its first row skipped.
            skipFirstRow = structure.HasTitles;
        }

        #region Properties
        public override string StepName
        {
            get
            {
                // Rebuilt on every read from the structure, e.g. a DataTypeName of "Order" gives
                // "Deserialize Order From CSV".
                return "Deserialize " + GetCsvDataStructure().DataTypeName + " From CSV";
            }
        }

        [PropertyClassification(10, "File Type", PROPERTIES_CATEGORY)]
        public CsvFileType FileType
        {
            get
            {
                return fileType;
            }
            set
            {
                fileType = value;
                OnPropertyChanged("FileType");
            }
        }

        /// <summary>
        /// This attribute ties Separator's visibility to FileType being Csv. WorksheetIndex uses
        /// the same value with the opposite flag, so the two are tied to FileType in opposite ways.
        /// </summary>
        [PropertyClassification(20, "Separator", PROPERTIES_CATEGORY)]
        [PropertyHiddenByValue("FileType", CsvFileType.Csv, false)]
        public CSVSeparator Separator
        {
            get
            {
                return separator;
            }
            set
            {
                separator = value;
                OnPropertyChanged("Separator");
            }
        }

        [PropertyClassification(30, "Worksheet Index", PROPERTIES_CATEGORY)]
        [PropertyHiddenByValue("FileType", CsvFileType.Csv, true)]
        public int? WorksheetIndex
        {
            get
            {
                return worksheetIndex;
            }
            set
            {
                worksheetIndex = value;
                OnPropertyChanged("WorksheetIndex");
            }
        }

        [PropertyClassification(40, "Skip First Row", PROPERTIES_CATEGORY)]
        public bool SkipFirstRow
        {
            get
            {
                return skipFirstRow;
            }
            set
            {
                skipFirstRow = value;
                OnPropertyChanged("SkipFirstRow");
            }
        }

        [PropertyClassification(50, "Ignore Empty Rows", PROPERTIES_CATEGORY)]
        public bool IgnoreEmptyRows
        {
            get
            {
                return ignoreEmptyRows;
            }
            set
            {
                ignoreEmptyRows = value;
                OnPropertyChanged("IgnoreEmptyRows");
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                // A new array is built on each read; the step has one input, a FileData named by
                // FILE_INPUT_NAME.
                DataDescription fileInput = new DataDescription(typeof(FileData), FILE_INPUT_NAME, false);
                return new DataDescription[] {fileInput};
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // The output is typed with GetGeneratedCsvType, so later steps see the generated
                // record type and not a plain array.
                OutcomeScenarioData outcome1 = new OutcomeScenarioData(DONE_PATH, new DataDescription(GetGeneratedCsvType(), OUTPUT_DATA_NAME, true));
                return new OutcomeScenarioData[] { outcome1 };
            }
        }
        #endregion

        #region Runtime
        public ResultData Run(StepStartData data)
        {
            // The as-cast yields null when the entry is not a FileData, and the check below then
            // reports that case.
            FileData fileData = data.Data[FILE_INPUT_NAME] as FileData;

            // The null-conditional access sends a null FileData and null Contents to the same
            // error as a zero-length array.
            byte[] byteArray = fileData?.Contents;
            if (byteArray == null || byteArray.Length == 0)
            {
                throw new LoggedException("FileData missing or empty");
            }

            // Uses the property values, not the structure's, so settings edited in the designer
            // take effect; the file entry is looked up and cast again here.
            Array objects = CsvDataStructureHelper.DeserializeFromFile(GetCsvDataStructure(), data.Data[FILE_INPUT_NAME] as FileData, this.FileType, this.SkipFirstRow, this.IgnoreEmptyRows, this.Separator, this.WorksheetIndex);

            // Returns the array under OUTPUT_DATA_NAME on the DONE_PATH outcome declared in
            // OutcomeScenarios.
            return new ResultData(DONE_PATH, new KeyValuePair<string, object>(OUTPUT_DATA_NAME, objects));
        } 
        #endregion
    }
}
