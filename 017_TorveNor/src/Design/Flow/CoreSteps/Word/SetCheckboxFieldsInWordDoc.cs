/*
 * Configures and runs a flow step that opens a Word document held as bytes, finds its legacy
 * form-field checkboxes and its content-control checkboxes, and sets each one whose name is listed
 * in Checkboxes from a boolean input of the same name. The configuration setters are coupled:
 * changing the document source, the manual-names switch or the title/tag choice recomputes
 * Checkboxes. That recomputation in turn reshapes InputData, so the flow offers one boolean input
 * per name. Run works on an in-memory copy of the document and reports either Done with the
 * rewritten file or Failed with the exception message.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Utilities;
using DocumentFormat.OpenXml.Office2010.Word;
using Wordprocessing = DocumentFormat.OpenXml.Wordprocessing;
using Office2010 = DocumentFormat.OpenXml.Office2010;

namespace TorveNor.Design.Flow.CoreSteps.Word
{
    [Writable]
    [ValidationRules]
    [ShapeImageAndColorProvider(null, "flow step images|type_doc.svg")]
    [AutoRegisterStep("Set Checkbox Fields in Word Document", "Data", "MS Word")]
    public class SetCheckboxFieldsInWordDoc : BaseFlowAwareStep, ISyncStep, IDataConsumer
    {
        /// <summary>
        /// Keys shared by Run, InputData and OutcomeScenarios; the input key is read from
        /// StepStartData, and the output keys must match the data declared for each outcome.
        /// </summary>
        private const string INPUT_DOC_FILE = "InputDocumentFile";
        private const string OUTPUT_DOC_FILE = "OutputDocumentFile";
        private const string OUTPUT_ERROR_MESSAGE = "ErrorMessage";

        /// <summary>
        /// When true, Run takes the document from the INPUT_DOC_FILE input and ignores
        /// documentFile.
        /// </summary>
        [WritableValue]
        private bool isDynamicDocument;

        [WritableValue]
        private bool useTitles;

        /// <summary>
        /// When true, Checkboxes mirrors manualCheckboxNames instead of being read from
        /// documentFile.
        /// </summary>
        [WritableValue]
        private bool specifyCBNames;

        [WritableValue]
        private FileData documentFile;

        [WritableValue]
        private string[] manualCheckboxNames;

        /// <summary>
        /// Names to set, in document order; names read from a document are not de-duplicated, so
        /// two checkboxes sharing a name give two identical entries and two identical inputs.
        /// </summary>
        [WritableValue]
        private string[] checkboxes;

        [PropertyClassification(new[] { "Configuration", }, "Get Document From Inputs", 1)]
        public bool IsDynamicDocument
        {
            get
            {
                return isDynamicDocument;
            }
            set
            {
                isDynamicDocument = value;
                // Turning dynamic mode off also turns manual names off, because manual mode clears
                // DocumentFile and so only works with a run-time document; that setter clears
                // ManualCheckboxNames, which re-reads Checkboxes from documentFile or empties it
                // when none is picked.
                if (!isDynamicDocument)
                {
                    SpecifyCheckboxNamesManually = false;
                }
                OnPropertyChanged(nameof(IsDynamicDocument));
                OnPropertyChanged(nameof(InputData));
            }
        }

        [PropertyClassification(new[] { "Configuration", }, "Use Checkbox Titles Instead of Tags", 2)]
        public bool UseTitles
        {
            get
            {
                return useTitles;
            }
            set
            {
                useTitles = value;
                // A control's title and tag can differ, so the names are re-read from the document
                // under the new choice; in manual mode the list is unchanged.
                SetCheckboxesProperty();
                OnPropertyChanged(nameof(UseTitles));
                OnPropertyChanged(nameof(InputData));
            }
        }

        [PropertyClassification(new[] { "Configuration", }, "Specify Checkbox Names Manually", 3)]
        public bool SpecifyCheckboxNamesManually
        {
            get
            {
                return specifyCBNames;
            }
            set
            {
                // The field is assigned first so that DocumentFile = null below re-runs
                // SetCheckboxesProperty in manual mode and copies ManualCheckboxNames, instead of
                // resetting Checkboxes to an empty array.
                specifyCBNames = value;
                if (specifyCBNames)
                {
                    DocumentFile = null;
                    IsDynamicDocument = true;
                }
                else
                {
                    // Clearing the names also recomputes Checkboxes; if a document is still
                    // picked, its names are read back from it.
                    ManualCheckboxNames = null;
                }
                OnPropertyChanged(nameof(IsDynamicDocument));
                OnPropertyChanged(nameof(SpecifyCheckboxNamesManually));
                OnPropertyChanged(nameof(InputData));
            }
        }

        [BooleanPropertyHidden(nameof(SpecifyCheckboxNamesManually))]
        [PropertyClassification(new[] { "Configuration", }, "Pick Document File", 4)]
        public FileData DocumentFile
        {
            get
            {
                return documentFile;
            }
            set
            {
                documentFile = value;
                // Picking a file re-reads its checkbox names, e.g. a document with form fields
                // named A and B makes Checkboxes {A, B}; null gives an empty array unless manual
                // mode is on.
                SetCheckboxesProperty();
                OnPropertyChanged(nameof(DocumentFile));
            }
        }

        /// <summary>
        /// Single place that derives Checkboxes: manual mode copies ManualCheckboxNames, which may
        /// be null; otherwise names are read from documentFile, and a missing file or missing
        /// contents yields an empty array.
        /// </summary>
        private void SetCheckboxesProperty()
        {
            if (documentFile == null || documentFile.Contents == null)
            {
                if (!specifyCBNames)
                {
                    Checkboxes = new string[0];
                    return;
                }
            }

            if (specifyCBNames)
            {
                Checkboxes = ManualCheckboxNames;
            }
            else
            {
                Checkboxes = GetAllCheckboxesFromDocument(documentFile.Contents);
            }
        }

        [BooleanPropertyHidden(nameof(SpecifyCheckboxNamesManually), false)]
        [PropertyClassification(new[] { "Configuration", }, "Checkbox Names to Set", 5)]
        public string[] ManualCheckboxNames
        {
            get
            {
                return manualCheckboxNames;
            }
            set
            {
                manualCheckboxNames = value;
                SetCheckboxesProperty();
                OnPropertyChanged(nameof(ManualCheckboxNames));
            }
        }

        /// <summary>
        /// Names come from documentFile.Contents, copied into a MemoryStream because the package is
        /// opened for editing; any write on disposal lands in that copy, not in the stored bytes.
        /// </summary>
        private string[] GetAllCheckboxesFromDocument(byte[] p)
        {
            List<string> result = new List<string>();
            using (MemoryStream memoryStream = new MemoryStream())
            {
                memoryStream.Write(documentFile.Contents, 0, documentFile.Contents.Length);

                using (WordprocessingDocument doc = WordprocessingDocument.Open(memoryStream, true))
                {
                    // Both kinds are matched: w:checkBox inside a legacy form field's data, and
                    // the Word 2010 w14:checkbox inside a content control's properties.
                    foreach (OpenXmlElement element in doc.MainDocumentPart.Document.Body.Descendants()
                        .Where(x => x is Wordprocessing.CheckBox || x is Office2010.Word.SdtContentCheckBox))
                    {
                        Wordprocessing.CheckBox cb = element as Wordprocessing.CheckBox;
                        if (cb != null)
                        {
                            // A legacy checkbox is named by the FormFieldName among its parent's
                            // children; a checkbox without one is left out.
                            Wordprocessing.FormFieldName cbName = cb.Parent.ChildElements.First<Wordprocessing.FormFieldName>();
                            if (cbName != null)
                            {
                                result.Add(cbName.Val);
                            }
                        }

                        Office2010.Word.SdtContentCheckBox scb = element as Office2010.Word.SdtContentCheckBox;
                        if (scb != null)
                        {
                            // A content-control checkbox is named by the control's title
                            // (SdtAlias) or its tag (Tag), chosen by useTitles; Run applies the
                            // same choice, so the listed names match at run time.
                            if (useTitles)
                            {
                                var cbName = scb.Parent.ChildElements.First<Wordprocessing.SdtAlias>();
                                if (cbName != null)
                                {
                                    result.Add(cbName.Val);
                                }
                            }
                            else
                            {
                                var cbName = scb.Parent.ChildElements.First<Wordprocessing.Tag>();
                                if (cbName != null)
                                {
                                    result.Add(cbName.Val);
                                }
                            }
                        }
                    }
                }

                return result.ToArray();
            }
        }

        [PropertyClassification(new[] { "Set Checkboxes" }, "Checkboxes", 6)]
        [BooleanPropertyHidden(nameof(IsDynamicDocument), false)]
        [PropertyHiddenByValue("Mode", WordReplaceMode.Bookmark, false)]
        public string[] Checkboxes
        {
            get
            {
                return checkboxes;
            }
            set
            {
                checkboxes = value;
                OnPropertyChanged(nameof(Checkboxes));
                OnPropertyChanged(nameof(InputData));
            }
        }

        /// <summary>
        /// Picks the document, sets the matching checkboxes on a copy and returns the rewritten
        /// bytes. Any exception, including the LoggedException for a missing document, is caught
        /// and becomes the Failed outcome with its message instead of propagating.
        /// </summary>
        public ResultData Run(StepStartData data)
        {
            try
            {
                // In dynamic mode the document is the INPUT_DOC_FILE input; a value that is not
                // FileData gives null and fails the step.
                FileData inputFile = IsDynamicDocument ? (data[INPUT_DOC_FILE] as FileData) : DocumentFile;
                if (inputFile == null) throw new LoggedException("Input document file is not specified");
                var content = inputFile.Contents;

                byte[] outputs;

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    memoryStream.Write(content, 0, content.Length);

                    using (WordprocessingDocument doc = WordprocessingDocument.Open(memoryStream, true))
                    {
                        // Every checkbox in the body is visited, so several checkboxes sharing one
                        // listed name all get the same value; name matching here is
                        // case-sensitive.
                        foreach (OpenXmlElement element in doc.MainDocumentPart.Document.Body.Descendants()
                            .Where(x => x is Wordprocessing.CheckBox || x is Office2010.Word.SdtContentCheckBox))
                        {
                            Wordprocessing.CheckBox cb = element as Wordprocessing.CheckBox;
                            if (cb != null)
                            {
                                Wordprocessing.FormFieldName cbName = cb.Parent.ChildElements.First<FormFieldName>();
                                if (cbName != null && checkboxes.FirstOrDefault(x => x.Equals(cbName.Val)) != null)
                                {
                                    DefaultCheckBoxFormFieldState default_checbox_state = cb.GetFirstChild<DefaultCheckBoxFormFieldState>();
                                    Wordprocessing.Checked checked_state = cb.GetFirstChild<Wordprocessing.Checked>();

                                    // A w:default element is created when absent and placed before
                                    // w:checked, keeping the element order the checkbox schema
                                    // requires.
                                    if (default_checbox_state == null)
                                    {
                                        default_checbox_state = new DefaultCheckBoxFormFieldState();
                                        if (checked_state != null)
                                        {
                                            cb.InsertBefore(default_checbox_state, checked_state);
                                        }
                                        else
                                        {
                                            cb.AppendChild(default_checbox_state);
                                        }
                                    }

                                    // A null or non-bool value reads as false; e.g. an input
                                    // holding the string "true" leaves the box unchecked.
                                    var v = data[cbName.Val] as bool? ?? false;

                                    if (default_checbox_state.Val != null)
                                    {
                                        default_checbox_state.Val.Value = v;
                                    }
                                    else
                                    {
                                        default_checbox_state.Val = new OnOffValue(v);
                                    }

                                    // Only an existing w:checked is updated, and none is added, so
                                    // a box without one carries its value in w:default alone.
                                    if (checked_state != null)
                                    {
                                        checked_state.Val = new OnOffValue(v);
                                    }
                                }
                            } else
                            {
                                // Anything that is not a legacy checkbox is a content-control
                                // checkbox, because the filter admits only those two types.
                                Office2010.Word.SdtContentCheckBox scb = element as Office2010.Word.SdtContentCheckBox;

                                string cbName = null;
                                if (useTitles)
                                {
                                    cbName = scb.Parent.ChildElements.First<Wordprocessing.SdtAlias>()?.Val;
                                } else
                                {
                                    cbName = scb.Parent.ChildElements.First<Wordprocessing.Tag>()?.Val;
                                }

                                if (cbName != null && checkboxes.Contains(cbName))
                                {
                                    // The shared helper sets w14:checked and the displayed glyph;
                                    // only a bool true checks the box.
                                    WordFormSteps.SetOffice2010CheckboxValue(scb, (data[cbName] as bool?) == true);
                                }
                            }
                        }

                        // The main part is saved before the package is disposed, and the bytes are
                        // read only after disposal, once the package has been written back into
                        // memoryStream.
                        doc.MainDocumentPart.Document.Save();
                    }
                    outputs = memoryStream.ToArray();
                }
                var outgoingData = new Dictionary<string, object>()
                {
                    { OUTPUT_DOC_FILE, new FileData(inputFile.FileName, outputs) }
                };
                return new ResultData("Done", outgoingData);
            }
            catch (Exception e)
            {
                var outgoingData = new Dictionary<string, object>()
                {
                    { OUTPUT_ERROR_MESSAGE, e.Message }
                };
                return new ResultData("Failed", outgoingData);
            }
        }

        /// <summary>
        /// Rebuilt on every read from the current settings. It holds the document input only in
        /// dynamic mode, then one bool input per Checkboxes entry, named exactly as the entry so
        /// that Run's data[name] lookups find it.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> data = new List<DataDescription>();
                if (IsDynamicDocument)
                {
                    data.Add(new DataDescription(new QuameVex(typeof(FileData)), INPUT_DOC_FILE, false, false, true));
                }

                if (Checkboxes != null)
                {
                    foreach (string bookmarkName in Checkboxes)
                    {
                        data.Add(new DataDescription(new QuameVex(typeof(bool)), bookmarkName, false, false, true));
                    }
                }

                return data.ToArray();
            }
        }

        /// <summary>
        /// The outcome names and their data keys must match the ResultData objects that Run builds.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new[]
                {
                    new OutcomeScenarioData(
                        "Done",
                        new[] {
                            new DataDescription(
                                new QuameVex(typeof(FileData)),
                                OUTPUT_DOC_FILE,
                                false,
                                false)
                        }),
                    new OutcomeScenarioData(
                        "Failed",
                        new[] {
                            new DataDescription(
                                new QuameVex(typeof(string)),
                                OUTPUT_ERROR_MESSAGE,
                                false,
                                false)
                        })
                };
            }
        }

        /// <summary>
        /// A static document must be picked unless dynamic mode is on, and an empty Checkboxes list
        /// is fatal in every mode; the message depends on whether the names were to be typed in or
        /// read from the document.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> result = new List<ValidationIssue>();
            if (!IsDynamicDocument)
            {
                if (DocumentFile == null || DocumentFile.Contents == null)
                {
                    result.Add(new ValidationIssue(this, "Document file is not picked", "Document file is required", BreakLevel.Fatal, nameof(DocumentFile)));
                }
            }

            if (ArrayUtilities.IsEmpty(Checkboxes))
            {
                if (SpecifyCheckboxNamesManually)
                {
                    result.Add(new ValidationIssue(this, "At least one bookmark must be specified", "No bookmarks", BreakLevel.Fatal, "Bookmarks"));
                } else
                {
                    result.Add(new ValidationIssue(this, "There are no bookmarks to replace", "No bookmarks", BreakLevel.Fatal));
                }
            }
            return result.ToArray();
        }
    }
}
