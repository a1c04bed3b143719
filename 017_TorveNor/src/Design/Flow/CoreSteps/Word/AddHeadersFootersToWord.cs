/*
 * Builds a list of header and footer contents for a Word document from the step's settings and
 * optional per-section input, then hands that list, the existing-content choices and the flow's
 * data to WordUtility.AddHeaderFooterToWordDoc and returns the new file. The flag properties
 * decide both which inputs InputData offers and which entries Run collects. First-page entries are
 * collected only when a different first page is set, taken either from the two first-page
 * properties or from WordSectionData items, plus either odd/even or default primary entries.
 * Section items are checked by ValidateSectionDataForErrors, whose helpers throw, record a message
 * in errorsList, or stay silent according to the three ErrorHandling properties. Any exception in
 * Run ends on the "Failed" path, and recorded messages send the result down "Done With Errors"
 * instead of "Done".
 */
using Aspose.Words;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.Word;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Text;
using TorveNor.Utilities.Data;
using NVelocity;
using System;
using System.Collections.Generic;
using System.Linq;
using static TorveNor.Utilities.Data.WordUtility;

namespace TorveNor.Design.Flow.CoreSteps.Word
{
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|type_doc.svg")]
    [AutoRegisterStep("Add Headers and Footers To Word Document", "Data", "MS Word")]
    [CategoryClassification(0, new string[] { "Inputs", "First Page" })]
    [CategoryClassification(1, new string[] { "Inputs", "Default" })]
    [CategoryClassification(2, new string[] { "Inputs", "Odd Pages" })]
    [CategoryClassification(3, new string[] { "Inputs", "Even Pages" })]
    [CategoryClassification(4, new string[] { "Inputs", "Sections" })]
    public class AddHeadersFootersToWord : BaseFlowAwareStep, ISyncStep, IDataConsumer, IMergeDataProviderStep, IDataConsumerMetadataProvider
    {
        // Messages gathered by HandleSectionValidationIssue during one Run. Run replaces it with
        // an empty list at start, so messages from an earlier run are not carried over, and a
        // non-empty list selects the Done With Errors path.
        private List<string> errorsList = null;

        private const string INPUT_DOC_FILE = "Input File";
        // Name of the list input holding WordSectionData items; InputData declares it only when
        // both first-page flags are on, and Run reads it by this key.
        private string SECTION_LABEL = "Section First Page Headers/Footers";
        private const string OUTPUT_DOC_FILE = "Output File";
        private const string ERROR_LIST = "Errors";
        private const string PATH_DONE_WITH_ERRORS = "Done With Errors";

        [PropertyClassification(new string[] { "Inputs" }, "Existing Headers/Footers", 1)]
        public WordUtility.ExistingHeaderFooterHandling ClearExisting
        {
            get
            {
                return this.clearExisting;
            }
            set
            {
                this.clearExisting = value;
                this.OnPropertyChanged("ClearExisting");
            }
        }

        [PropertyClassification(new string[] { "Inputs" }, "Append New Headers/Footers", 2)]
        [PropertyHiddenByValue("ClearExisting", WordUtility.ExistingHeaderFooterHandling.ClearAll, true)]
        public WordUtility.AppendHeaderFooterType AppendType
        {
            get
            {
                return this.appendType;
            }
            set
            {
                this.appendType = value;
            }
        }

        [PropertyClassification(new string[] { "Inputs" }, "Different First Page", 3)]
        public bool HasDifferentFirstPage
        {
            get
            {
                return this.hasDifferentFirstPage;
            }
            set
            {
                this.hasDifferentFirstPage = value;
                this.OnPropertyChanged("HasDifferentFirstPage");
                // InputData is raised as changed because the section list input appears or
                // disappears with this flag.
                this.OnPropertyChanged("InputData");
            }
        }

        [PropertyClassification(new string[] { "Inputs" }, "Different First Page By Section", 4)]
        [PropertyHiddenByValue("HasDifferentFirstPage", true, false)]
        public bool HasDifferentSectionFirstPage
        {
            get
            {
                return this.hasDifferentSectionFirstPage;
            }
            set
            {
                this.hasDifferentSectionFirstPage = value;
                this.OnPropertyChanged("HasDifferentSectionFirstPage");
                this.OnPropertyChanged("InputData");
            }
        }

        [PropertyClassification(new string[] { "Error Handling" }, "Too Few Sections Entered", 0)]
        [PropertyHiddenByValue("HasDifferentSectionFirstPage", true, false)]
        public ErrorHandling TooFewSections
        {
            get
            {
                return tooFewSections;
            }
            set
            {
                // Returns early on an unchanged value so no change events fire. Otherwise
                // OutcomeScenarios is also raised, because whether the Done With Errors path
                // exists depends on this setting.
                if (tooFewSections == value)
                {
                    return;
                }

                tooFewSections = value;
                OnPropertyChanged("TooFewSections");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(new string[] { "Error Handling" }, "Extra Sections Entered", 1)]
        [PropertyHiddenByValue("HasDifferentSectionFirstPage", true, false)]
        public ErrorHandling ExtraSectionsAdded
        {
            get
            {
                return extraSectionsAdded;
            }
            set
            {
                if (extraSectionsAdded == value)
                {
                    return;
                }

                extraSectionsAdded = value;
                OnPropertyChanged("ExtraSectionsAdded");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(new string[] { "Error Handling" }, "Duplicate Sections", 2)]
        [PropertyHiddenByValue("HasDifferentSectionFirstPage", true, false)]
        public ErrorHandling DuplicateSections
        {
            get
            {
                return duplicateSections;
            }
            set
            {
                if (duplicateSections == value)
                {
                    return;
                }

                duplicateSections = value;
                OnPropertyChanged("DuplicateSections");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(new string[] { "Inputs" }, "Different on Even/Odd Pages", 5)]
        public bool HasDifferentOnOddPages
        {
            get
            {
                return this.hasDifferentOnOddPages;
            }
            set
            {
                this.hasDifferentOnOddPages = value;
                this.OnPropertyChanged("HasDifferentOnOddPages");
                this.OnPropertyChanged("InputData");
            }
        }

        [PropertyClassification(new string[] { "Inputs", "First Page" }, "Header", 1)]
        [PropertyHiddenByValue("HasDifferentFirstPage", true, false)]
        [PropertyHiddenByValue("HasDifferentSectionFirstPage", true, true)]
        [FlowTextMergeEditorAttribute(true)]
        public string FirstPageHeader
        {
            get
            {
                return this.firstPageHeader;
            }
            set
            {
                this.firstPageHeader = value;
                this.OnPropertyChanged("FirstPageHeader");
            }
        }

        [PropertyClassification(new string[] { "Inputs", "First Page" }, "Footer", 2)]
        [PropertyHiddenByValue("HasDifferentFirstPage", true, false)]
        [PropertyHiddenByValue("HasDifferentSectionFirstPage", true, true)]
        [FlowTextMergeEditorAttribute(true)]
        public string FirstPageFooter
        {
            get
            {
                return this.firstPageFooter;
            }
            set
            {
                this.firstPageFooter = value;
                this.OnPropertyChanged("FirstPageFooter");
            }
        }

        [PropertyClassification(new string[] { "Inputs", "Default" }, "Header", 0)]
        [PropertyHiddenByValue("HasDifferentOnOddPages", true, true)]
        [FlowTextMergeEditorAttribute(true)]
        public string DefaultHeader
        {
            get
            {
                return this.defaultHeader;
            }
            set
            {
                this.defaultHeader = value;
                this.OnPropertyChanged("DefaultHeader");
            }
        }

        [PropertyClassification(new string[] { "Inputs", "Default" }, "Footer", 2)]
        [PropertyHiddenByValue("HasDifferentOnOddPages", true, true)]
        [FlowTextMergeEditorAttribute(true)]
        public string DefaultFooter
        {
            get
            {
                return this.defaultFooter;
            }
            set
            {
                this.defaultFooter = value;
                this.OnPropertyChanged("DefaultFooter");
            }
        }

        [PropertyClassification(new string[] { "Inputs", "Odd Pages" }, "Header", 1)]
        [PropertyHiddenByValue("HasDifferentOnOddPages", true, false)]
        [FlowTextMergeEditorAttribute(true)]
        public string OddPagesHeader
        {
            get
            {
                return this.oddPagesHeader;
            }
            set
            {
                this.oddPagesHeader = value;
                this.OnPropertyChanged("OddPagesHeader");
            }
        }

        [PropertyClassification(new string[] { "Inputs", "Odd Pages" }, "Footer", 2)]
        [PropertyHiddenByValue("HasDifferentOnOddPages", true, false)]
        [FlowTextMergeEditorAttribute(true)]
        public string OddPagesFooter
        {
            get
            {
                return this.oddPagesFooter;
            }
            set
            {
                this.oddPagesFooter = value;
                this.OnPropertyChanged("OddPagesFooter");
            }
        }

        [PropertyClassification(new string[] { "Inputs", "Even Pages" }, "Header", 1)]
        [PropertyHiddenByValue("HasDifferentOnOddPages", true, false)]
        [FlowTextMergeEditorAttribute(true)]
        public string EvenPagesHeader
        {
            get
            {
                return this.evenPagesHeader;
            }
            set
            {
                this.evenPagesHeader = value;
                this.OnPropertyChanged("EvenPagesHeader");
            }
        }

        [PropertyClassification(new string[] { "Inputs", "Even Pages" }, "Footer", 2)]
        [PropertyHiddenByValue("HasDifferentOnOddPages", true, false)]
        [FlowTextMergeEditorAttribute(true)]
        public string EvenPagesFooter
        {
            get
            {
                return this.evenPagesFooter;
            }
            set
            {
                this.evenPagesFooter = value;
                this.OnPropertyChanged("EvenPagesFooter");
            }
        }

        [WritableValue]
        private WordUtility.ExistingHeaderFooterHandling clearExisting;
        [WritableValue]
        private WordUtility.AppendHeaderFooterType appendType;        
        [WritableValue]
        private bool hasDifferentFirstPage;
        [WritableValue]
        private bool hasDifferentSectionFirstPage;
        [WritableValue]
        private ErrorHandling tooFewSections;
        [WritableValue]
        private ErrorHandling extraSectionsAdded;
        [WritableValue]
        private ErrorHandling duplicateSections;
        [WritableValue]
        private bool hasDifferentOnOddPages;

        [WritableValue]
        private string firstPageHeader;

        [WritableValue]
        private string firstPageFooter;

        [WritableValue]
        private string defaultHeader;

        [WritableValue]
        private string defaultFooter;

        [WritableValue]
        private string oddPagesHeader;

        [WritableValue]
        private string oddPagesFooter;

        [WritableValue]
        private string evenPagesHeader;

        [WritableValue]
        private string evenPagesFooter;

        #region IDataConsumer

        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> data = new List<DataDescription>();
                // The input file is declared as nullable, but Run rejects a missing file by
                // throwing, which ends on the Failed path.
                data.Add(new DataDescription(new QuameVex(typeof(FileData)), INPUT_DOC_FILE, isList: false, canBeNull: true){ SortIndex = 0 });

                // Section input is offered only when both flags are true, matching the branch in
                // Run that reads it.
                if (hasDifferentFirstPage && hasDifferentSectionFirstPage)
                {
                    data.Add(new DataDescription(typeof(WordSectionData), SECTION_LABEL, isList: true));
                }
                
                return data.ToArray();
            }
        }

        public DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
        {
            // Matches by Contains on the name and checks the section label first; any other input
            // falls into the plain Inputs category.
            if (data.Name.Contains(SECTION_LABEL))
            {
                return new DataDescriptionInformation(new string[] { "Inputs", "Sections" }, 4);
            }
            else if (data.Name.Contains(INPUT_DOC_FILE))
            {
                return new DataDescriptionInformation(new string[] { "File" }, 4);
            }

            return new DataDescriptionInformation(new string[] { "Inputs" }, 1);
        }
        #endregion

        public DataDescription[] GetMergeData()
        {
            // Supplies the merge fields offered in the header and footer text editors.
            return WordUtility.GetAsposeFieldsMergeData();
        }

        public ResultData Run(StepStartData data)
        {
            try
            {
                FileData file = data[INPUT_DOC_FILE] as FileData;
                if (file == null)
                {
                    throw new Exception("Input File cannot be null.");
                }
                // Reset before any validation so HandleSectionValidationIssue appends to this
                // run's list.
                errorsList = new List<string>();

                // Each entry pairs a section number with an Aspose.Words header or footer slot and
                // its text. Entries not tied to a section use 0, the same value that
                // GetSectionPosition yields for section 1.
                List<(int SectionNumber, HeaderFooterType HeaderType, string Content)> dataDictionary = new List<(int, HeaderFooterType, string)>();
                if (hasDifferentFirstPage)
                {
                    if (hasDifferentSectionFirstPage)
                    {
                        // The section count comes from the input file and is read before the
                        // section items are checked against it.
                        int documentSectionCount = WordUtility.CountSectionsInWordDocument(file);

                        if (data.Data[SECTION_LABEL] != null)
                        {
                            List<WordSectionData> sections = (data.Data[SECTION_LABEL] as WordSectionData[]).ToList();

                            // Validation runs before any section entries are collected, so a check
                            // set to ThrowException stops the run before the document is changed.
                            ValidateSectionDataForErrors(documentSectionCount, sections);

                            // Items whose section number exceeds the document's count are dropped
                            // whether or not ExtraSectionsAdded reported them, while duplicates
                            // are kept. Each item adds one first-page header and one first-page
                            // footer entry. For example, with 3 sections and items numbered 1, 2,
                            // 2 and 5, six entries are added, at positions 0, 1 and 1.
                            dataDictionary.AddRange(sections.Where(entry => entry.SectionNumber <= documentSectionCount).SelectMany(entry => entry.GetDataDictionary()));
                        }
                        else
                        {
                            // With no section items at all, the too-few check sees zero valid
                            // sections, so it reports whenever the document has at least one
                            // section.
                            ValidateForTooFewSections(documentSectionCount, new List<int>());
                        }
                    }
                    else
                    {
                        // Without per-section data, the first-page texts are added once with
                        // section value 0.
                        dataDictionary.Add((0, HeaderFooterType.HeaderFirst, FirstPageHeader));
                        dataDictionary.Add((0, HeaderFooterType.FooterFirst, FirstPageFooter));
                    }
                }

                // With odd/even pages, the odd texts go to the primary slots and the even texts to
                // the even slots; otherwise the default texts fill the primary slots. In
                // Aspose.Words the primary slot holds odd-page content when odd and even pages
                // differ.
                if (hasDifferentOnOddPages)
                {
                    dataDictionary.Add((0, HeaderFooterType.HeaderPrimary, OddPagesHeader));
                    dataDictionary.Add((0, HeaderFooterType.FooterPrimary, OddPagesFooter));
                    dataDictionary.Add((0, HeaderFooterType.HeaderEven, EvenPagesHeader));
                    dataDictionary.Add((0, HeaderFooterType.FooterEven, EvenPagesFooter));
                }
                else
                {
                    dataDictionary.Add((0, HeaderFooterType.HeaderPrimary, defaultHeader));
                    dataDictionary.Add((0, HeaderFooterType.FooterPrimary, defaultFooter));
                }

                // The flow data is fetched here and passed along with the entries to the Word
                // utility.
                IDictionary<string, object> flowStepData = GetFlowStepData(data);


                byte[] fileBytes = WordUtility.AddHeaderFooterToWordDoc(file, clearExisting, appendType, hasDifferentFirstPage, hasDifferentOnOddPages, dataDictionary.ToArray(), flowStepData);

				
				// The output keeps the input's file name.
				string fileName = file.FileName;

                Dictionary<string, Object> resultDictionary = new Dictionary<string, object>()
				{
                    { OUTPUT_DOC_FILE, new FileData(fileName, fileBytes) }
				};

                // Messages recorded under IgnoreWithMessage keep the output file but switch the
                // path and add the Errors list.
                if (errorsList.Any())
                {
                    resultDictionary.Add(ERROR_LIST, errorsList.ToArray());

                    return new ResultData(PATH_DONE_WITH_ERRORS, resultDictionary);
                }

                return new ResultData("Done", resultDictionary);
            }
            catch (Exception ex)
            {
                // Every exception, including a missing input file and validation failures set to
                // ThrowException, becomes the Failed path carrying only the message; no output
                // file is returned.
                return new ResultData("Failed", new Dictionary<string, object>()
                {
                    { "Error", ex.Message }
                });
            }
        }

        // Runs the checks in a fixed order: a section number below 1 always throws regardless of
        // the ErrorHandling settings, then duplicates, too few and too many. Because a
        // ThrowException setting stops at the first failing check, later checks are not reached.
        private void ValidateSectionDataForErrors(int documentSectionCount, List<WordSectionData> sections)
        {
            if (sections.Any(entry => entry.SectionNumber < 1))
            {
                throw new Exception("Section First Page Header/Footer Error: Section Number cannot be less than 1");
            }

            ValidateForDuplicateSections(sections);

            // Distinct numbers are used for the count checks so a duplicated section is counted
            // once; duplicates are reported only by the check above.
            List<int> sectionNumbers = sections.Select(entry => entry.SectionNumber).Distinct().ToList();

            ValidateForTooFewSections(documentSectionCount, sectionNumbers);

            ValidateForTooManySections(documentSectionCount, sectionNumbers);
        }

        private void ValidateForDuplicateSections(List<WordSectionData> sections)
        {
            if (DuplicateSections != ErrorHandling.IgnoreNoMessage)
            {
                // Groups items by section number and keeps the numbers that occur more than once;
                // for example, items 1, 2, 2, 3, 3 give 2, 3.
                List<int> duplicateSectionNumbers = sections.GroupBy(entry => entry.SectionNumber).Where(entry => entry.Count() > 1).Select(entry => entry.Key).ToList();

                if (duplicateSectionNumbers.Any())
                {
                    string message = "Duplicate Section Data Found. Section Number(s) Duplicated: " + String.Join(", ", duplicateSectionNumbers);

                    HandleSectionValidationIssue(DuplicateSections, message);
                }
            }
        }

        private void ValidateForTooFewSections(int documentSectionCount, List<int> sectionNumbers)
        {
            if (TooFewSections != ErrorHandling.IgnoreNoMessage)
            {
                // Counts distinct numbers not above the document's count, and since numbers below
                // 1 were already rejected, this is how many document sections have data. With 3
                // sections and numbers 1, 2, 5 the count is 2, which is less than 3, so the
                // message reads Expected: 3, Actual: 2.
                int validSectionCount = sectionNumbers.Where(entry => entry <= documentSectionCount).Count();

                if (validSectionCount < documentSectionCount)
                {
                    string message = String.Format("Too few distinct Section Data entries. Expected: {0}, Actual: {1}", documentSectionCount, validSectionCount);

                    HandleSectionValidationIssue(TooFewSections, message);
                }
            }
        }

        private void ValidateForTooManySections(int documentSectionCount, List<int> sectionNumbers)
        {
            if (ExtraSectionsAdded != ErrorHandling.IgnoreNoMessage)
            {
                // With 3 sections and numbers 1, 2, 5, 7, this yields 5 and 7 for the message.
                IEnumerable<int> extraSectionNumbers = sectionNumbers.Where(entry => entry > documentSectionCount);

                if (extraSectionNumbers.Any())
                {
                    string message = String.Format("Section Number(s) {0} greater than document section count of {1}", String.Join(",", extraSectionNumbers), documentSectionCount);

                    HandleSectionValidationIssue(ExtraSectionsAdded, message);
                }
            }
        }

        // Applies one ErrorHandling setting. IgnoreWithMessage records the message, creating the
        // list if Run has not yet done so, and ThrowException throws it. IgnoreNoMessage, or any
        // other value, does nothing.
        private void HandleSectionValidationIssue(ErrorHandling handling, string message)
        {
            switch (handling)
            {
                case ErrorHandling.IgnoreWithMessage:
                    if (errorsList == null)
                    {
                        errorsList = new List<string>();
                    }
                    errorsList.Add(message);
                    break;
                case ErrorHandling.ThrowException:
                    throw new Exception(message);
                case ErrorHandling.IgnoreNoMessage:
                default:
                    break;
            }
        }

        // Done and Failed are always listed. Done With Errors is listed only when per-section
        // first pages are on and at least one check is set to IgnoreWithMessage, the only setting
        // that records messages.
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> outcomeScenarios = new List<OutcomeScenarioData>();
                outcomeScenarios.Add(new OutcomeScenarioData("Done", new DataDescription[] { new DataDescription(typeof(FileData), OUTPUT_DOC_FILE) }));
                outcomeScenarios.Add(new OutcomeScenarioData("Failed", new DataDescription[] { new DataDescription(typeof(String), "Error") }));

                if (HasDifferentSectionFirstPage)
                {
                    if (TooFewSections == ErrorHandling.IgnoreWithMessage
                        || ExtraSectionsAdded == ErrorHandling.IgnoreWithMessage
                        || DuplicateSections == ErrorHandling.IgnoreWithMessage)
                    {
                        outcomeScenarios.Add(new OutcomeScenarioData(PATH_DONE_WITH_ERRORS, new DataDescription[] {
                    new DataDescription(typeof(FileData), OUTPUT_DOC_FILE),
                    new DataDescription(typeof(String), ERROR_LIST, isList: true)
                }));
                    }

                    
                }

                return outcomeScenarios.ToArray();
            }
        }

        // Prefers the flow data captured when this step started. If the run record or that
        // snapshot is missing, it falls back to the flow's current state data.
        private static IDictionary<string, object> GetFlowStepData(StepStartData data)
        {
            AbstractFlowTrackingData flowTrackingData = FlowEngine.GetFlowTrackingData(data.FlowTrackingID);
            IDictionary<string, object> flowStepData = null;
            RunningStepData runData = flowTrackingData.GetFlowStepRunData(data.StepTrackingID, false);
            if (runData != null && runData.FlowDataAtStepStart != null)
            {
                flowStepData = runData.FlowDataAtStepStart;
            }
            else
            {
                flowStepData = flowTrackingData.GetFlowStateData();
            }

            return flowStepData;
        }
    }
}
