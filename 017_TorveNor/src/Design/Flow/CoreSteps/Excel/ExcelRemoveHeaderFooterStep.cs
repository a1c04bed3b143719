/*
 * Removes headers and footers from an Excel or CSV input file as a flow step, either from the
 * whole workbook or from a chosen set of zero-based worksheet indexes. The settings are stored in
 * WritableValue fields and exposed through properties whose setters raise change notices, so the
 * designer refreshes the inputs and outcome paths that depend on them. GetValidationIssues checks
 * the index list at design time. Run reads the file and file type, checks the indexes against the
 * real worksheet count as ExtraWorksheetsAdded directs, and hands the work to ExcelUtility. It
 * then returns the Done, Done With Errors or Failed path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.Excel;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation;

namespace TorveNor.Design.Flow.CoreSteps.Excel
{
    [Writable]
    [ValidationRules]
    [ShapeImageAndColorProvider( null, "flow step images|type_xls.svg")]
    [AutoRegisterStep("Remove Headers/Footers From Excel Document", new string[] {"Data", "Excel & CSV"})]
    public class ExcelRemoveHeaderFooterStep : BaseFlowAwareStep, ISyncStep, IDataConsumer
    {
        // Run reads its inputs and writes its outputs under these names, and InputData and
        // OutcomeScenarios advertise the same constants, so the published keys and the runtime
        // lookups stay in step.
        private const string INPUT_DOC_FILE = "Input File";
        private const string INPUT_FILE_TYPE = "Input File Type";
        private const string OUTPUT_DOC_FILE = "Output File";
        private const string WORKSHEET_NUMBERS = "Worksheet Numbers";
        private const string PATH_DONE_WITH_ERRORS = "Done With Errors";
        private const string ERROR_LIST = "Errors";

        // Defaults to true, so a new step clears every sheet until specific indexes are chosen.
        [WritableValue]
        private bool entireWorkbook = true;
        [WritableValue]
        private ExistingHeaderFooterHandling clearExisting;
        [WritableValue]
        private int[] worksheetNumbers;
        [WritableValue]
        private ErrorHandling extraWorksheetsAdded;

        [PropertyClassification(new []{"Inputs"}, "Header/Footer Handling", 0 )]
        public ExistingHeaderFooterHandling ClearExisting
        {
            get { return clearExisting; }
            set
            {
                clearExisting = value;
                this.OnPropertyChanged("ClearExisting");
            }
        }
        
        [PropertyClassification(new []{"Inputs"}, "From Entire Workbook", 1 )]
        public bool EntireWorkbook
        {
            get { return entireWorkbook; }
            set
            {
                entireWorkbook = value;
                this.OnPropertyChanged("EntireWorkbook");
                // Also signals InputData, so the designer reads the step's input list again.
                this.OnPropertyChanged(nameof(InputData));
            }
        }
        
        [BooleanPropertyHidden("EntireWorkbook", true )]
        [PropertyClassification(new []{"Inputs"}, "Worksheet Indexes", 2 )]
        public int[] WorksheetNumbers
        {
            get { return worksheetNumbers; }
            set
            {
                worksheetNumbers = value;
                this.OnPropertyChanged("WorksheetNumbers");
            }
        }
        
        [BooleanPropertyHidden("EntireWorkbook", true )]
        [PropertyClassification(new []{"Error Handling"}, "Worksheet Number Doesn't Exist", 1 )]
        public ErrorHandling ExtraWorksheetsAdded
        {
            get { return extraWorksheetsAdded; }
            set
            {
                // The early return skips notices when nothing changed; OutcomeScenarios is
                // signalled because its extra path depends on this value.
                if (extraWorksheetsAdded == value) return;
                extraWorksheetsAdded = value;
                this.OnPropertyChanged("ExtraWorksheetsAdded");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        // The "Done With Errors" path exists only when specific sheets are chosen and handling
        // records messages, so flows never see an outcome that setting cannot produce.
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> ret = new List<OutcomeScenarioData>();
                ret.Add(new OutcomeScenarioData("Done", new DataDescription(new QuameVex(typeof(FileData)), ExcelRemoveHeaderFooterStep.OUTPUT_DOC_FILE)));
                ret.Add(new OutcomeScenarioData("Failed", new DataDescription(new QuameVex(typeof(string)), "Error")));
                // With ThrowException an invalid index ends on Failed, and with IgnoreNoMessage no
                // check runs at all, so neither setting can ever produce the error path.
                if (!EntireWorkbook && ExtraWorksheetsAdded != ErrorHandling.IgnoreNoMessage && ExtraWorksheetsAdded != ErrorHandling.ThrowException)
                {
                    ret.Add(new OutcomeScenarioData(PATH_DONE_WITH_ERRORS, new DataDescription(new QuameVex(typeof(FileData)), ExcelRemoveHeaderFooterStep.OUTPUT_DOC_FILE),
                        new DataDescription(new QuameVex(typeof(string)), ERROR_LIST, true)));
                }
                return ret.ToArray();
            }
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            // Only the lower bound can be checked here: the worksheet count is known only once Run
            // opens the file.
            if (EntireWorkbook == false)
            {
                if (WorksheetNumbers == null || WorksheetNumbers.Length == 0)
                {
                    issues.Add(new ValidationIssue(this, "No worksheet numbers specified", "", BreakLevel.Fatal));
                }
                else if (WorksheetNumbers.Any(entry => entry < 0))
                {
                    issues.Add(new ValidationIssue(this, "Worksheet Indexes cannot be less than 0", "", BreakLevel.Fatal));
                }
            }

            return issues.ToArray();
        }

        public ResultData Run(StepStartData data)
        {
            var errors = new List<string>();
            try
            {
                FileData inFile = data[INPUT_DOC_FILE] as FileData;
                // Falls back to AutoSelect when the input is missing or not a CsvFileType name,
                // because a null string makes Enum.TryParse return false.
                CsvFileType fileType = CsvFileType.AutoSelect;

                if (Enum.TryParse(data[INPUT_FILE_TYPE]?.ToString(), out CsvFileType enumResult))
                {
                    fileType = enumResult;
                }

                byte[] outData;

                if (entireWorkbook)
                {
                    outData = ExcelUtility.RemoveHeadersFootersFromWorkbook(inFile, fileType, clearExisting);
                }
                else
                {
                    // Under IgnoreNoMessage the worksheets are not counted, so out-of-range
                    // indexes go straight to ExcelUtility.
                    if (extraWorksheetsAdded != ErrorHandling.IgnoreNoMessage)
                    {
                        var worksheetCount = ExcelUtility.GetWorksheetCount(inFile, fileType);
                        // Indexes are zero-based: with 3 worksheets and indexes {0,4,7},
                        // errorCells is {4,7} and the message reads "Worksheet(s) 4,7 invalid.
                        // Valid Worksheet Indexes are 0 to 2."
                        var errorCells = worksheetNumbers.Where(entry => entry >= worksheetCount).ToList();
                        if (errorCells.Any())
                        {
                            var errorMessage = $"Worksheet(s) {string.Join(",", errorCells)} invalid. Valid Worksheet Indexes are 0 to {worksheetCount-1}.";
                            if (this.extraWorksheetsAdded == ErrorHandling.ThrowException)
                            {
                                // The catch block below turns this into the Failed path, carrying
                                // the message as its Error value.
                                throw new Exception(errorMessage);
                            }
                            else
                            {
                                errors.Add(errorMessage);
                            }
                        }
                    }

                    // The full index list, invalid entries included, is still passed on after
                    // errors are recorded.
                    outData = ExcelUtility.RemoveHeadersFootersFromWorkbook(inFile, fileType, worksheetNumbers, clearExisting);
                }

                // The output keeps the input file's name; only its content is replaced.
                var outFilePath = inFile.FileName;
                var outputDict = new Dictionary<string, object>();
                outputDict.Add(OUTPUT_DOC_FILE, new FileData(outFilePath, outData));
                // Any recorded message selects Done With Errors, which returns both the processed
                // file and the messages.
                if (errors.Any())
                {
                    outputDict.Add(ERROR_LIST, errors.ToArray());

                    return new ResultData(PATH_DONE_WITH_ERRORS, outputDict);
                }

                return new ResultData("Done", outputDict);
            }
            catch (Exception ex)
            {
                // Every exception raised in the try block, whether from input handling or from
                // ExcelUtility, ends here with only its message text.
                return new ResultData("Failed", new Dictionary<string, object>
                {
                    {"Error", ex.Message}
                });
            }
        }

        // A new array is built on each read; SortIndex puts the file before its type.
        public DataDescription[] InputData => new List<DataDescription>
        {
            new DataDescription(new QuameVex(typeof(FileData)), INPUT_DOC_FILE){SortIndex = 0},
            new DataDescription(new QuameVex(typeof(CsvFileType)), INPUT_FILE_TYPE){SortIndex = 1}
        }.ToArray();
    }
}
