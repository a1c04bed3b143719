/*
 * Adds headers and footers to an Excel or CSV file inside a flow and returns the new file contents
 * under the input's file name. In single mode the one configured workbook setting is applied. When
 * DifferentForAllSheets is on, a per-worksheet array comes from the flow input and is validated
 * against the document's worksheet count, and only entries for existing worksheets are applied.
 * Each validation problem is handled by its ErrorHandling setting: it is dropped, collected into
 * errorsList for the Done With Errors path, or thrown so that Run's catch returns the Failed path.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Text;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps.Excel
{
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|type_xls.svg")]
    [ValidationRules]
    [AutoRegisterStep("Add Headers/Footers to Excel Document", new string[] { "Data", "Excel & CSV" })]
    public class ExcelAddHeaderFooterStep : BaseFlowAwareStep, ISyncStep, IStep, IDataProducer, IFlowEntity, IDataConsumer, INotifyPropertyChanged, IMergeDataProviderStep
    {
        // Keys shared by InputData, OutcomeScenarios and Run; a key changed in one place must
        // match in the others, or Run reads null or writes an output that no path declares.
        private const string INPUT_DOC_FILE = "Input File";
        private const string INPUT_FILE_TYPE = "Input File Type";
        private const string OUTPUT_DOC_FILE = "Output File";
        private const string ERROR_LIST = "Errors";
        private const string PATH_DONE_WITH_ERRORS = "Done With Errors";

        // Messages gathered during one Run for the Done With Errors path; Run replaces the list
        // before validating, so nothing from an earlier run carries over.
        private List<string> errorsList;

        [WritableValue]
        bool differentForAllSheets = false;

        [WritableValue]
        ExcelWorkbookHeadersFooters workbookHeaderFooter = null;

        [WritableValue]
        ErrorHandling tooFewWorksheets = ErrorHandling.IgnoreWithMessage;

        [WritableValue]
        ErrorHandling extraWorksheetsAdded = ErrorHandling.IgnoreWithMessage;

        [WritableValue]
        ErrorHandling duplicateWorksheets = ErrorHandling.IgnoreWithMessage;

        // Name of the per-worksheet array input, declared by InputData and read by Run only when
        // DifferentForAllSheets is on.
        private string WORKBOOK_LABEL = "Workbook Headers/Footers";

        [PropertyClassification(new string[] { "Inputs" }, "Different For Each Worksheet", 0)]
        public bool DifferentForAllSheets
        {
            get { return this.differentForAllSheets; }
            // Both InputData and OutcomeScenarios branch on this flag, so they are announced as
            // changed too, letting the designer add or drop the per-worksheet input and the Done
            // With Errors path.
            set
            {
                this.differentForAllSheets = value;
                OnPropertyChanged("DifferentForAllSheets");
                OnPropertyChanged("InputData");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(new string[] { "Inputs", "Workbook Header/Footer" }, "Headers/Footers For Entire Workbook", 1)]
        [PropertyHiddenByValue("DifferentForAllSheets", true, true)]
        [EmbeddedEditor ]
        public ExcelWorkbookHeadersFooters WorkbookHeaderFooter
        {
            get { return this.workbookHeaderFooter; }
            // No notification is raised here because neither InputData nor OutcomeScenarios
            // depends on this value; Run reads it only when DifferentForAllSheets is off.
            set { this.workbookHeaderFooter = value; }
        }

        [PropertyClassification(new string[] { "Error Handling" }, "Too Few Worksheets Entered", 0)]
        [PropertyHiddenByValue("DifferentForAllSheets", true, false)]
        public ErrorHandling TooFewWorksheets
        {
            get
            {
                return this.tooFewWorksheets;
            }
            set
            {
                // Returning early on an unchanged value avoids a needless refresh;
                // OutcomeScenarios is refreshed because this choice decides whether the Done With
                // Errors path exists.
                if (this.tooFewWorksheets == value)
                {
                    return;
                }
                this.tooFewWorksheets = value;
                this.OnPropertyChanged("TooFewWorksheets");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(new string[] { "Error Handling" }, "Extra Worksheets Entered", 1)]
        [PropertyHiddenByValue("DifferentForAllSheets", true, false)]
        public ErrorHandling ExtraWorksheetsAdded
        {
            get
            {
                return this.extraWorksheetsAdded;
            }
            set
            {
                if (this.extraWorksheetsAdded == value)
                {
                    return;
                }
                this.extraWorksheetsAdded = value;
                this.OnPropertyChanged("ExtraWorksheetsAdded");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(new string[] { "Error Handling" }, "Duplicate Worksheets", 2)]
        [PropertyHiddenByValue("DifferentForAllSheets", true, false)]
        public ErrorHandling DuplicateWorksheets
        {
            get
            {
                return this.duplicateWorksheets;
            }
            set
            {
                if (this.duplicateWorksheets == value)
                {
                    return;
                }
                this.duplicateWorksheets = value;
                this.OnPropertyChanged("DuplicateWorksheets");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        public DataDescription[] GetMergeData()
        {
            // Delegates to ExcelUtility for the merge field descriptions this step offers; no
            // instance state is involved.
            return ExcelUtility.GetAsposeFieldsMergeData();
        }

        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> dataDescriptions = new List<DataDescription>();
                // File and file type are always declared inputs, at sort positions 0 and 1; the
                // per-worksheet array is added only in per-sheet mode.
                dataDescriptions.Add(new DataDescription(new QuameVex(typeof(FileData)), INPUT_DOC_FILE, false, false, false) { SortIndex = 0 });
                dataDescriptions.Add(new DataDescription(new QuameVex(typeof(CsvFileType)), INPUT_FILE_TYPE, false, false, false) { SortIndex = 1 });

                if (this.DifferentForAllSheets)
                {
                    dataDescriptions.Add(new DataDescription(typeof(ExcelWorksheetHeadersFooters), WORKBOOK_LABEL, true));
                }

                return dataDescriptions.ToArray();
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> scenarios = new List<OutcomeScenarioData>();
                scenarios.Add(new OutcomeScenarioData("Done", new DataDescription[] { new DataDescription(typeof(FileData), OUTPUT_DOC_FILE, false, false, false) }));
                scenarios.Add(new OutcomeScenarioData("Failed", new DataDescription[] { new DataDescription(typeof(string), "Error", false, false, false) }));
                if (this.DifferentForAllSheets)
                {
                    // The extra path appears only when at least one check is set to
                    // IgnoreWithMessage, the one handling that adds to errorsList; with all three
                    // set to IgnoreNoMessage or ThrowException, Run can never take it.
                    if (this.TooFewWorksheets == ErrorHandling.IgnoreWithMessage || this.ExtraWorksheetsAdded == ErrorHandling.IgnoreWithMessage || this.DuplicateWorksheets == ErrorHandling.IgnoreWithMessage)
                    {
                        scenarios.Add(new OutcomeScenarioData(PATH_DONE_WITH_ERRORS, new DataDescription[]
                        { new DataDescription(typeof(FileData), OUTPUT_DOC_FILE, false, false, false),
                        new DataDescription(typeof(string), ERROR_LIST, true, false, false)
                        }));
                    }
                }
                return scenarios.ToArray();
            }
        }

        public ResultData Run(StepStartData data)
        {
            try
            {
                FileData documentFile = data[INPUT_DOC_FILE] as FileData;
                // Falls back to AutoSelect when the input is null or its text does not parse as a
                // CsvFileType; Enum.TryParse also accepts a numeric string.
                CsvFileType csvFileType = CsvFileType.AutoSelect;
                CsvFileType csvFileTypeTemp;
                if (Enum.TryParse<CsvFileType>(data[INPUT_FILE_TYPE]?.ToString(), out csvFileTypeTemp))
                    csvFileType = csvFileTypeTemp;

                // The exception thrown here is caught below, and Run returns it as the Failed path
                // with this message.
                if (documentFile == null)
                {
                    throw new Exception("Input File cannot be null.");
                }
                errorsList = new List<string>();
                byte[] addHeaderFooter;
                // Obtained before branching, so both AddHeaderFooterToExcel calls receive the same
                // flow data.
                IDictionary<string, object> flowData = GetFlowStepData(data);
                if (this.DifferentForAllSheets)
                {
                    // Validation compares entry indexes with this count, so a document with 3
                    // worksheets accepts indexes 0 to 2.
                    int worksheetCount = TorveNor.Utilities.Data.ExcelUtility.GetWorksheetCount(documentFile, CsvFileType.AutoSelect);
                    List<ExcelWorksheetHeadersFooters> worksheetHeadersFooters = ((data.Data[WORKBOOK_LABEL] as ExcelWorksheetHeadersFooters[]).ToList());
                    ValidateWorksheetDataForErrors(worksheetCount, worksheetHeadersFooters);
                    // Entries at or beyond the worksheet count are dropped here even when
                    // ExtraWorksheetsAdded ignores them, so an index of 5 on a 3-sheet workbook is
                    // never applied. Negative indexes never reach this line because validation
                    // throws first.
                    ExcelWorksheetHeadersFooters[] entriesToInsert = worksheetHeadersFooters.Where(entry => entry.WorksheetIndex < worksheetCount).ToArray();
                    addHeaderFooter = ExcelUtility.AddHeaderFooterToExcel(documentFile, csvFileType, entriesToInsert, flowData);
                }
                else
                {
                    addHeaderFooter = ExcelUtility.AddHeaderFooterToExcel(documentFile, csvFileType, this.workbookHeaderFooter, flowData);
                }

                // The output keeps the input's file name with the new contents.
                string filename = documentFile.FileName;

                Dictionary<string, object> resultDictionary = new Dictionary<string, object>()
                    {
                        { OUTPUT_DOC_FILE, new FileData(filename, addHeaderFooter) }
                    };
                // Any collected message switches the result from Done to Done With Errors, which
                // carries the same output file plus the messages.
                if (errorsList.Any())
                {
                    resultDictionary.Add(ERROR_LIST, errorsList.ToArray());
                    return new ResultData(PATH_DONE_WITH_ERRORS, resultDictionary);
                }

                return new ResultData("Done", resultDictionary);
            }
            catch(Exception e)
            {
                // Every exception, including the null-file check and validation issues set to
                // ThrowException, ends here and is reported by its message on the Failed path
                // instead of leaving the step.
                return new ResultData("Failed", new Dictionary<string, object>()
                {
                    { "Error", e.Message }
                });
            }
        }

        /// <summary>
        /// Validates the worksheets inputted from document
        /// </summary>
        /// <param name="documentWorksheetCount">Number of worksheets from the inputted Excel document</param>
        private void ValidateWorksheetDataForErrors(int documentWorksheetCount, List<ExcelWorksheetHeadersFooters> worksheets)
        {
            // Checks if worksheet index is negative number
            if (worksheets.Any(entry => entry.WorksheetIndex < 0))
            {
                // Negative indexes are rejected whatever the three ErrorHandling settings are.
                throw new Exception("Worksheet Number cannot be less than 0");
            }

            // Duplicates are checked on the raw list, and the two count checks then use distinct
            // indexes, so a duplicated index is not also reported as missing or extra. Each check
            // may throw, so a ThrowException result stops the later checks.
            ValidateForDuplicateWorksheets(worksheets);

            List<int> worksheetIndexs = worksheets.Select(entry => entry.WorksheetIndex).Distinct().ToList();

            ValidateForTooFewWorksheets(documentWorksheetCount, worksheetIndexs);

            ValidateForTooManyWorksheets(documentWorksheetCount, worksheetIndexs);
        }

        private void ValidateForDuplicateWorksheets(List<ExcelWorksheetHeadersFooters> worksheets)
        {
            // With IgnoreNoMessage the grouping is skipped entirely. Example: entries with indexes
            // 1, 1 and 2 produce a message listing 1.
            if (DuplicateWorksheets != ErrorHandling.IgnoreNoMessage)
            {
                // Checks for duplicate entries by grouping by worksheet number
                List<int> duplicateWorksheets = worksheets.GroupBy(entry => entry.WorksheetIndex).Where(entry => entry.Count() > 1).Select(entry => entry.Key).ToList();
                if (duplicateWorksheets.Any())
                {
                    string message = "Duplicate Worksheet Data Found. Worksheet Number(s) Duplicated: " + string.Join(", ", duplicateWorksheets);
                    HandleWorksheetValidationIssue(DuplicateWorksheets, message);
                }
            }
        }

        private void ValidateForTooFewWorksheets(int documentWorksheetCount, List<int> WorksheetIndexs)
        {
            if (TooFewWorksheets != ErrorHandling.IgnoreNoMessage)
            {
                // Only indexes inside the document are counted, so an out-of-range index cannot
                // stand in for a missing one.
                IEnumerable<int> documentInsertWorksheets = WorksheetIndexs.Where(entry => entry < documentWorksheetCount).Distinct();
                List<int> missingValueIndexes = new List<int>();
                // Example: with 3 worksheets and entries for 0 and 2, index 1 is missing, giving
                // "Missing entries with worksheet index of: 1". A document with 0 worksheets
                // reports nothing.
                for (int currentIndex = 0; currentIndex < documentWorksheetCount; currentIndex++)
                {
                    if (!documentInsertWorksheets.Contains(currentIndex))
                    {
                        missingValueIndexes.Add(currentIndex);
                    }
                }
                if (missingValueIndexes.Any())
                {
                    string message = "Missing entries with worksheet index of: " + string.Join(",", missingValueIndexes);
                    HandleWorksheetValidationIssue(TooFewWorksheets, message);
                }
            }
        }

        private void ValidateForTooManyWorksheets(int documentWorksheetCount, List<int> WorksheetIndexs)
        {
            if (ExtraWorksheetsAdded != ErrorHandling.IgnoreNoMessage)
            {
                // Example: with 3 worksheets and indexes 0 and 5, the message reads "Worksheet(s)
                // 5 invalid. Valid Worksheet Indexes are 0 to 2."
                IEnumerable<int> invalidWorksheetNumbers = WorksheetIndexs.Where(entry => entry >= documentWorksheetCount);
                if (invalidWorksheetNumbers.Any())
                {
                    string message = string.Format("Worksheet(s) {0} invalid. Valid Worksheet Indexes are 0 to {1}.", string.Join(",", invalidWorksheetNumbers), documentWorksheetCount - 1);
                    HandleWorksheetValidationIssue(ExtraWorksheetsAdded, message);
                }
            }
        }

        // Turns a validation message into the configured outcome: dropped, added to errorsList, or
        // thrown for Run to report as Failed. The null check lets this work even if errorsList has
        // not been created yet.
        private void HandleWorksheetValidationIssue(ErrorHandling handling, string message)
        {
            switch (handling)
            {
                case ErrorHandling.IgnoreNoMessage:
                    return;
                case ErrorHandling.IgnoreWithMessage:
                    if (this.errorsList == null)
                    {
                        this.errorsList = new List<string>();
                    }
                    this.errorsList.Add(message);
                    break;
                case ErrorHandling.ThrowException:
                    throw new Exception(message);
            }
        }

        private static IDictionary<string, object> GetFlowStepData(StepStartData data)
        {
            // Prefers the flow data captured when this step started, and falls back to the flow's
            // current state when there is no run record or no snapshot.
            AbstractFlowTrackingData flowTrackingData = FlowEngine.GetFlowTrackingData(data.FlowTrackingID);
            IDictionary<string, object> result = null;
            RunningStepData runData = flowTrackingData.GetFlowStepRunData(data.StepTrackingID, false);
            if (runData != null && runData.FlowDataAtStepStart != null)
            {
                result = runData.FlowDataAtStepStart;
            }
            else
            {
                result = flowTrackingData.GetFlowStateData();
            }
            return result;
        }
    }
}
