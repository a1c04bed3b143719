/*
 * Adds header and footer text to a PDF supplied as bytes and returns the result as a file under
 * the input's name. InputData declares the inputs the designer maps, and the SetPageDimensions
 * switch adds six page-size and margin inputs to that list. Run reads the same switch to decide
 * whether to take those values or keep built-in defaults. All values go to
 * PDFUtility.AddHeaderAndFooter, and the step ends in "Done" with the new file or "Failed" with
 * the error text, as OutcomeScenarios declares.
 */
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System;
using TorveNor.Data.DataTypes;
using TorveNor.Utilities.Data;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.PDF;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;



namespace TorveNor.Design.Flow.CoreSteps
{
    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Add PDF Header and Footer", "Data", "PDF")]
    [ShapeImageAndColorProvider(null, "flow step images|type_pdf.svg")]
    public sealed class AddPdfHeaderAndFooterStep : BaseFlowAwareStep, ISyncStep, INotifyPropertyChanged, IDataConsumer, IDefaultInputMappingStep
    {
        private const string INPUT_PDF_FILE_NAME = "FileName";
        private const string INPUT_PDF_FILE = "PDF File";
        private const string INPUT_TOP_MARGIN = "Page Margin Top";
        private const string INPUT_BOTTOM_MARGIN = "Page Margin Bottom";
        private const string INPUT_LEFT_MARGIN = "Page Margin Left";
        private const string INPUT_RIGHT_MARGIN = "Page Margin Right";

        private const string INPUT_FOOTER_HEIGHT = "Footer Height";
        private const string INPUT_HEADER_HEIGHT = "Header Height";
        private const string INPUT_PAGE_HEIGHT = "Page Height";
        private const string INPUT_PAGE_WIDTH = "Page Width";
        private const string INPUT_PAGINATOR = "Include Page Numbers";
        private const string INPUT_CUSTOM_PAGE_FOOTER = "Page Footer";
        private const string INPUT_PAGE_NUMBER_ALIGNMENT = "Footer Alignment";
        private const string INPUT_CUSTOM_PAGE_HEADER = "Page Header";

        private const string OUTPUT_PDF_FILE = "PDF File";
        private const string OUTPUT_ERROR_MESSAGE = "ErrorMessage";

        /// <summary>
        /// Persisted switch behind SetPageDimensions; while it is false, Run ignores any mapped
        /// page size and margin values.
        /// </summary>
        [WritableValue]
        private bool setPageSize = false;

        [PropertyClassification(new string[] { "Configuration" }, "Set Page Dimensions", 2)]
        public bool SetPageDimensions
        {
            get { return this.setPageSize; }
            // Both notifications are needed: the second tells listeners that the input list
            // changed, since InputData adds or drops the six dimension inputs according to this
            // value.
            set
            {
                this.setPageSize = value;
                OnPropertyChanged("SetPageDimensions");
                OnPropertyChanged("InputData");
            }
        }

        /// <summary>
        /// Built fresh on each read, so it always mirrors the current SetPageDimensions value;
        /// header and footer are marked CanBeNull, so leaving either text unmapped is allowed.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                var inputs = new List<DataDescription>();
                inputs.Add(new DataDescription(new QuameVex(typeof(string)), INPUT_PDF_FILE_NAME, false, false, true)
                {
                    DisplayName = "PDF File Name"
                });
                inputs.Add(new DataDescription(new QuameVex(typeof(byte)), INPUT_PDF_FILE, true, false, true));

                if (SetPageDimensions)
                {
                    inputs.Add(new DataDescription(typeof(float), INPUT_TOP_MARGIN));
                    inputs.Add(new DataDescription(typeof(float), INPUT_BOTTOM_MARGIN));
                    inputs.Add(new DataDescription(typeof(float), INPUT_LEFT_MARGIN));
                    inputs.Add(new DataDescription(typeof(float), INPUT_RIGHT_MARGIN));

                    inputs.Add(new DataDescription(typeof(float), INPUT_PAGE_WIDTH));
                    inputs.Add(new DataDescription(typeof(float), INPUT_PAGE_HEIGHT));
                }

                inputs.Add(new DataDescription(typeof(string), INPUT_CUSTOM_PAGE_HEADER)
                {
                    CanBeNull = true
                });

                inputs.Add(new DataDescription(typeof(string), INPUT_CUSTOM_PAGE_FOOTER)
                {
                    CanBeNull = true
                });

                inputs.Add(new DataDescription(typeof(HorizontalPlacement), INPUT_PAGE_NUMBER_ALIGNMENT));

                return inputs.ToArray();
            }
        }

        /// <summary>
        /// Constant mappings used when the step is first placed: an empty header, and a footer
        /// holding the template text "Page {page_number} of {total_pages}".
        /// </summary>
        public IInputMapping[] DefaultInputs => new IInputMapping[]
        {
            new ConstantInputMapping(INPUT_CUSTOM_PAGE_HEADER, typeof(string).FullName, false, "", true),
            new ConstantInputMapping(INPUT_CUSTOM_PAGE_FOOTER, typeof(string).FullName, false, "Page {page_number} of {total_pages}", true)
        };


        /// <summary>
        /// Any exception thrown inside, including the empty-file check or a failure in PDFUtility,
        /// is caught and turned into the "Failed" outcome carrying the exception message, so this
        /// method does not throw to the flow.
        /// </summary>
        public ResultData Run(StepStartData data)
        {
            try
            {
                // A value that is not a byte array becomes null here, so reading Length throws and
                // the catch below reports the run as "Failed".
                var fileData = data.Data[INPUT_PDF_FILE] as byte[];
                if (fileData.Length < 1)
                {
                    throw new LoggedException("PDF file is empty");
                }

                var inputFileName = data.Data[INPUT_PDF_FILE_NAME] as string;

                byte[] modifiedFileData = null;

                // Defaults used when SetPageDimensions is off: 0.5 for every margin and an 8.5
                // wide by 11 high page.
                float? marginTop = 0.50f;
                float? marginBottom = 0.50f;
                float? marginLeft = 0.50f;
                float? marginRight = 0.50f;

                // No input feeds headerHeight, so every run passes 0.5.
                float? headerHeight = 0.50f;

                float? pageHeight = 11;
                float? pageWidth = 8.5f;

                bool? paginator = false;

                // When the switch is on, each mapped value that is null or not a float falls back
                // to a default; the top margin falls back to 0.25, unlike the 0.5 used when the
                // switch is off, so an unmapped top margin differs between the two modes.
                if (SetPageDimensions)
                {
                    marginTop = data.Data[INPUT_TOP_MARGIN] as float?;
                    if (!marginTop.HasValue)
                    {
                        marginTop = 0.25f;
                    }
                    marginBottom = data.Data[INPUT_BOTTOM_MARGIN] as float?;
                    if (!marginBottom.HasValue)
                    {
                        marginBottom = 0.50f;
                    }
                    marginLeft = data.Data[INPUT_LEFT_MARGIN] as float?;
                    if (!marginLeft.HasValue)
                    {
                        marginLeft = 0.50f;
                    }
                    marginRight = data.Data[INPUT_RIGHT_MARGIN] as float?;
                    if (!marginRight.HasValue)
                    {
                        marginRight = 0.50f;
                    }

                    pageHeight = data.Data[INPUT_PAGE_HEIGHT] as float?;
                    if (!pageHeight.HasValue)
                    {
                        pageHeight = 11;
                    }
                    pageWidth = data.Data[INPUT_PAGE_WIDTH] as float?;
                    if (!pageWidth.HasValue)
                    {
                        pageWidth = 8.5f;
                    }
                }

                // The header and footer are read with ToString(), and a null mapping reads as empty
                // text.
                var customFooterText = data.Data[INPUT_CUSTOM_PAGE_FOOTER]?.ToString() ?? string.Empty;
                var customHeaderText = data.Data[INPUT_CUSTOM_PAGE_HEADER]?.ToString() ?? string.Empty;

                // A null value, or one that is not a HorizontalPlacement, falls back to Left.
                var horizontalAlignment = data.Data[INPUT_PAGE_NUMBER_ALIGNMENT] as HorizontalPlacement?;
                if (!horizontalAlignment.HasValue)
                {
                    horizontalAlignment = HorizontalPlacement.Left;
                }


                // Arguments go left, right, top and bottom margin, then header height, page width
                // and page height; swapping any of them changes the layout without raising an
                // error.
                modifiedFileData = PDFUtility.AddHeaderAndFooter(fileData,
                    (float)marginLeft.Value,
                    (float)marginRight.Value,
                    (float)marginTop.Value,
                    (float)marginBottom.Value,
                    headerHeight.Value,
                    (float)pageWidth.Value,
                    (float)pageHeight.Value,
                    (bool)paginator,
                    customFooterText,
                    (HorizontalPlacement)horizontalAlignment,
                    customHeaderText);

                // Path.GetFileName keeps only the last part of the name, so an input name such as
                // "reports/q1.pdf" yields "q1.pdf" on the output file.
                Dictionary<string, object> outputDictionary = new Dictionary<string, object>
                {
                    {
                        OUTPUT_PDF_FILE,
                        new FileData(Path.GetFileName(inputFileName), modifiedFileData)
                    }
                };

                return new ResultData("Done", outputDictionary);

            }
            catch (Exception e)
            {
                return new ResultData("Failed", new Dictionary<string, object> { { OUTPUT_ERROR_MESSAGE, e.Message } });
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios => new OutcomeScenarioData[]
        {
            new OutcomeScenarioData("Done", new []
            {
                new DataDescription(new QuameVex(typeof(FileData)), OUTPUT_PDF_FILE)
            }),
            new OutcomeScenarioData("Failed", new []
            {
                new DataDescription(new QuameVex(typeof(string)), OUTPUT_ERROR_MESSAGE)
            })
        };
    }
}
