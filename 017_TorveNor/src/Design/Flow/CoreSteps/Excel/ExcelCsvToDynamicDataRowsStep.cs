/*
 * Turns an Excel or CSV file from a flow into an array of DynamicDataRow objects on the Done path,
 * or an error message on the Failed path. The configured DataFormat, with AutoSelect resolved from
 * the file's own type, picks the branch: CSV text is split and paired with column keys here, while
 * Excel rows are built by DynamicDataRow from the file, worksheet and row index. The worksheet
 * comes either from the WorksheetIndex setting or from a flow input. The property setters notify
 * InputData so the designer shows that input only when it is needed.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.CoreSteps.CSV;
using TorveNor.Design.Flow.CoreSteps.Data.Import;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorveNor.Design.Flow.CoreSteps.Excel
{
    [AutoRegisterStep("Convert Excel Or CSV To Dynamic Data Rows", "Input File", typeof (FileData), false, new string[] {"Data", "Excel & CSV"})]
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|type_xls.svg")]
    public class ExcelCsvToDynamicDataRowsStep : BaseFlowAwareStep, ISyncStep, IStep, IDataProducer, IFlowEntity, IDataConsumer, IValidationSource, ICloneDataStep
    {
        private const string INPUT_FILE_DATA_NAME = "Input File";
        private const string INPUT_WORKSHEET_NUMBER = "Worksheet Number";
        private const string OUTPUT_DATA_NAME = "Results";
        // Public so that other code can name the success path; Run and OutcomeScenarios both use
        // it.
        public static string DONE_PATH = "Done";
        [WritableValue]
        private CsvFileType dataFormat = CsvFileType.Excel_xls;
        [WritableValue]
        private bool ignoreFirstRow;
        [WritableValue]
        private CSVSeparator delimiter;
        [WritableValue]
        private int worksheetIndex;
        [WritableValue]
        private bool getWorksheetFromFlow;

        [PropertyClassification(new string[] {"Input Data"}, "Input File Type", 0)]
        public CsvFileType DataFormat
        {
            get => this.dataFormat;
            set
            {
                // InputData depends on DataFormat because CSV takes no worksheet number input.
                this.dataFormat = value;
                this.OnPropertyChanged(nameof (DataFormat));
                  this.OnPropertyChanged("InputData");
            }
        }

        [PropertyClassification(new string[] {"Input Data"}, "Ignore First Row", 1)]
        public bool IgnoreFirstRow
        {
            get => this.ignoreFirstRow;
            set
            {
                this.ignoreFirstRow = value;
                this.OnPropertyChanged(nameof (IgnoreFirstRow));
            }
        }

        // Used to split CSV lines in Run and also passed to the Excel row helpers; hidden in the
        // designer for both Excel formats.
        [PropertyClassification(new string[] {"Input Data"}, "CSV Delimiter", 3)]
        [PropertyHiddenByValue("DataFormat", CsvFileType.Excel_xls, true)]
        [PropertyHiddenByValue("DataFormat", CsvFileType.Excel_xlsx, true)]
        public CSVSeparator Delimiter
        {
            get => this.delimiter;
            set
            {
                this.delimiter = value;
                this.OnPropertyChanged(nameof (Delimiter));
            }
        }

        [PropertyClassification(new string[] {"Input Data"}, "Get Worksheet From Flow", 3)]
        [PropertyHiddenByValue("DataFormat", CsvFileType.Csv, true)]
        public bool GetWorksheetFromFlow
        {
            get => this.getWorksheetFromFlow;
            set
            {
                // Switching the source changes both whether WorksheetIndex is shown and whether
                // InputData declares the Worksheet Number input, which is why those extra
                // notifications are raised.
                this.getWorksheetFromFlow = value;
                this.OnPropertyChanged(nameof (GetWorksheetFromFlow));
                this.OnPropertyChanged("WorksheetIndex");
                 this.OnPropertyChanged("InputData");
            }
        }

        [PropertyClassification(new string[] {"Input Data"}, "Worksheet Number", 4)]
        [PropertyHiddenByValue("DataFormat", CsvFileType.Csv, true)]
        [PropertyHiddenByValue("GetWorksheetFromFlow", true, true)]
        public int WorksheetIndex
        {
            get => this.worksheetIndex;
            set
            {
                this.worksheetIndex = value;
                this.OnPropertyChanged(nameof (WorksheetIndex));
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> outcomeScenarioDataList = new List<OutcomeScenarioData>();
                outcomeScenarioDataList.Add(new OutcomeScenarioData(ExcelCsvToDynamicDataRowsStep.DONE_PATH, new DataDescription[1]
                {
                    new DataDescription((DecisionsType) new QuameVex(typeof (DynamicDataRow)), "Results", true)
                }));
                outcomeScenarioDataList.Add(new OutcomeScenarioData("Failed", new DataDescription[1]
                {
                    new DataDescription((DecisionsType) new QuameVex(typeof (string)), "Results")
                }));
                return outcomeScenarioDataList.ToArray();
            }
        }

        public ResultData Run(StepStartData data)
        {
            try
            {
                FileData fileData = data.Data["Input File"] as FileData;
                // The worksheet is either the fixed WorksheetIndex or, when taken from the flow,
                // the Worksheet Number input, with null meaning 0; a value that is not an int
                // makes the cast throw, and the step returns Failed.
                int? nullable = !this.GetWorksheetFromFlow ? new int?(this.worksheetIndex) : new int?(data.Data["Worksheet Number"] != null ? (int) data.Data["Worksheet Number"] : 0);
                CsvFileType csvFileType = this.dataFormat;
                // AutoSelect is resolved from the file's own type before branching, so the checks
                // below only see a concrete format.
                if (this.DataFormat == CsvFileType.AutoSelect)
                    csvFileType = ExcelUtility.ResolveCsvFileTypeAutoSelect(fileData.FileType);
                List<DynamicDataRow> dynamicDataRowList = new List<DynamicDataRow>();
                if (csvFileType == CsvFileType.Csv)
                {
                    // Decodes the bytes as UTF-8 and removes a leading byte order mark before
                    // splitting, so the first key or value does not begin with that character.
                    string[] strArray = CSVParser.SplitLines(Encoding.UTF8.GetString(fileData.Contents).TrimStart('\uFEFF'), '"', false);
                    // An empty file yields no rows and still takes the Done path.
                    if (strArray.Length != 0)
                    {
                        List<string> stringList = new List<string>();
                        string[] collection = ExcelUtility.SplitCsvRow(((IEnumerable<string>) strArray).First<string>(), this.delimiter);
                        // With IgnoreFirstRow the first line supplies the column keys and is not
                        // output; otherwise the keys are column numbers as text and the first line
                        // becomes row 0. Example: a first line "a,b" gives keys "a" and "b", or
                        // else keys "0" and "1" plus a row pairing 0 with a and 1 with b.
                        if (this.ignoreFirstRow)
                        {
                            stringList = ((IEnumerable<string>) collection).ToList<string>();
                        }
                        else
                        {
                            List<DataPair> dataPairList = new List<DataPair>();
                            for (int index = 0; index < collection.Length; ++index)
                            {
                                stringList.Add(index.ToString());
                                dataPairList.Add(new DataPair(index.ToString(), collection[index]));
                            }
                            dynamicDataRowList.Add(new DynamicDataRow(dataPairList.ToArray())
                            {
                                Row = 0
                            });
                        }
                        // Later lines keep their line number as Row whichever way the first line
                        // is handled. A line with more fields than the first line throws on the
                        // key lookup, and Run returns Failed.
                        for (int index = 1; index < strArray.Length; ++index)
                        {
                            string[] strArray1 = ExcelUtility.SplitCsvRow(strArray[index], this.delimiter);
                            List<DataPair> dataPairList = new List<DataPair>();
                            for (int index1 = 0; index1 < strArray1.Length; ++index1)
                                dataPairList.Add(new DataPair(stringList[index1], strArray1[index1]));
                            dynamicDataRowList.Add(new DynamicDataRow(dataPairList.ToArray())
                            {
                                Row = index
                            });
                        }
                    }
                }
                else
                {
                    // For Excel, the row count and row contents come from ExcelUtility and
                    // DynamicDataRow; starting at 1 skips the first row when IgnoreFirstRow is
                    // set.
                    int lineCount = ExcelUtility.GetLineCount(fileData, csvFileType, false, nullable, this.delimiter);
                    for (int index = this.ignoreFirstRow ? 1 : 0; index < lineCount; ++index)
                        dynamicDataRowList.Add(new DynamicDataRow(fileData, csvFileType, index, this.delimiter, this.ignoreFirstRow, nullable));
                }
                return new ResultData(ExcelCsvToDynamicDataRowsStep.DONE_PATH, (IDictionary<string, object>) new Dictionary<string, object>()
                {
                    {
                        "Results",
                        (object) dynamicDataRowList.ToArray()
                    }
                });
            }
            catch (Exception ex)
            {
                // Any failure, including a missing input file, is returned as its message under
                // the same Results key used on success.
                return new ResultData("Failed", (IDictionary<string, object>) new Dictionary<string, object>()
                {
                    {
                        "Results",
                        (object) ex.Message
                    }
                });
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> dataDescriptionList = new List<DataDescription>();
                dataDescriptionList.Add(new DataDescription((DecisionsType) new QuameVex(typeof (FileData)), "Input File"));
                // AutoSelect counts as not CSV here, so the Worksheet Number input is declared
                // whenever the flag is on and the format is not fixed to CSV.
                if (this.DataFormat != CsvFileType.Csv && this.GetWorksheetFromFlow)
                    dataDescriptionList.Add(new DataDescription((DecisionsType) new QuameVex(typeof (int)), "Worksheet Number"));
                return dataDescriptionList.ToArray();
            }
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> validationIssueList = new List<ValidationIssue>();
            // Only a fixed index is checked; a worksheet number that comes from the flow is not
            // validated at design time.
            if (!this.getWorksheetFromFlow && this.WorksheetIndex < 0)
                validationIssueList.Add(new ValidationIssue((object) "WorksheetIndex", "Worksheet Number cannot be a negative number.", "Worksheet Number cannot be a negative number.", BreakLevel.Fatal));
            return validationIssueList.ToArray();
        }
    }
}
