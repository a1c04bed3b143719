/*
 * Converts an HTML document into a PDF file inside a flow. Three switches set in the designer
 * (GetFromFile, SetPageDimensions, UseCustomPageNumbers) decide which inputs InputData declares,
 * and Run reads exactly those inputs. Each switch setter therefore raises a change for InputData
 * so the mapping stays in step. Run collects the HTML, the file name and the page settings, puts a
 * built-in default in place of any value that is missing, and passes them all to the PDF utility.
 * Any exception is turned into the "Failed" outcome with its message instead of being thrown on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.PDF;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.CoreSteps
{
    [AutoRegisterStep("Html to PDF", "Data", "PDF")]
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|type_pdf.svg")]
    [ValidationRules]
    public sealed class HtmlToPdfStep : BaseFlowAwareStep, ISyncStep, IStep, IDataProducer, IFlowEntity, INotifyPropertyChanged, IDataConsumer, IDefaultInputMappingStep
    {
        #region Input / Output Port Names
        /// <summary>
        /// These names are the keys of StepStartData.Data, so InputData, Run and OutcomeScenarios
        /// must use the same constants or the lookups will miss.
        /// </summary>
        private const string INPUT_PDF_FILE_NAME = "FileName";
        private const string INPUT_HTML_FILE = "HTML File";
        private const string INPUT_HTML = "HTML";
        private const string INPUT_TOP_MARGIN = "Page Margin Top";
        private const string INPUT_BOTTOM_MARGIN = "Page Margin Bottom";
        private const string INPUT_LEFT_MARGIN = "Page Margin Left";
        private const string INPUT_RIGHT_MARGIN = "Page Margin Right";
        private const string INPUT_FOOTER_HEIGHT = "Footer Height";
        private const string INPUT_PAGE_HEIGHT = "Page Height";
        private const string INPUT_PAGE_WIDTH = "Page Width";
        private const string INPUT_PAGINATOR = "Include Page Numbers";
        private const string INPUT_CUSTOM_PAGE_FOOTER = "Custom Page Numbers";
        private const string INPUT_PAGE_NUMBER_ALIGNMENT = "Page Number Alignment";
        /// <summary>
        /// Output keys of the two outcomes declared in OutcomeScenarios.
        /// </summary>
        private const string OUTPUT_PDF_FILE = "PDF File";
        private const string OUTPUT_ERROR_MESSAGE = "ErrorMessage";
        #endregion

        /// <summary>
        /// Backing fields for the three switches; each one changes the set of declared inputs.
        /// </summary>
        [WritableValue]
        bool getFromFile = false;

        [WritableValue]
        bool setPageSize = false;

        [WritableValue]
        bool useCustomPageNumbers = false;

        [PropertyClassification(0, "Get HTML From File", new[] { "Configuration" })]
        public bool GetFromFile
        {
            get
            {
                return this.getFromFile;
            }
            set
            {
                this.getFromFile = value;
                this.OnPropertyChanged("GetFromFile");
                // InputData depends on this flag, so listeners are told to rebuild it.
                this.OnPropertyChanged(nameof(InputData));
            }
        }

        [PropertyClassification(2, "Set Page Dimensions", new[] { "Configuration" })]
        public bool SetPageDimensions
        {
            get
            {
                return this.setPageSize;
            }
            set
            {
                this.setPageSize = value;
                this.OnPropertyChanged("SetPageDimensions");
                this.OnPropertyChanged(nameof(InputData));
            }
        }

        [PropertyClassification(3, "Use Custom Page Numbers", new[] { "Configuration" })]
        public bool UseCustomPageNumbers
        {
            get
            {
                return this.useCustomPageNumbers;
            }
            set
            {
                this.useCustomPageNumbers = value;
                this.OnPropertyChanged("UseCustomPageNumbers");
                this.OnPropertyChanged(nameof(InputData));
            }
        }
        #region Mapping
        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> dataDescriptions = new List<DataDescription>();

                // The file name input is present whatever the switches are set to.
                dataDescriptions.Add(new DataDescription(new QuameVex(typeof(string)), INPUT_PDF_FILE_NAME, isList: false, canBeNull: false) { DisplayName = "PDF File Name" });

                if (GetFromFile)
                {
                    // Taken from a file, the HTML arrives as a list of bytes, which Run reads as
                    // byte[] and decodes; otherwise it is a plain string.
                    dataDescriptions.Add(new DataDescription(new QuameVex(typeof(byte)), INPUT_HTML_FILE, isList: true, canBeNull: false));
                }
                else
                {
                    dataDescriptions.Add(new DataDescription(new QuameVex(typeof(string)), INPUT_HTML, isList: false, canBeNull: false));
                }

                // The seven layout inputs are added all together or not at all, and Run puts a
                // default in place of any of them that arrives null.
                if (SetPageDimensions)
                {
                    dataDescriptions.Add(new DataDescription(typeof(float), INPUT_TOP_MARGIN, isList: false));
                    dataDescriptions.Add(new DataDescription(typeof(float), INPUT_BOTTOM_MARGIN, isList: false));
                    dataDescriptions.Add(new DataDescription(typeof(float), INPUT_LEFT_MARGIN, isList: false));
                    dataDescriptions.Add(new DataDescription(typeof(float), INPUT_RIGHT_MARGIN, isList: false));
                    dataDescriptions.Add(new DataDescription(typeof(float), INPUT_FOOTER_HEIGHT, isList: false));
                    dataDescriptions.Add(new DataDescription(typeof(float), INPUT_PAGE_WIDTH, isList: false));
                    dataDescriptions.Add(new DataDescription(typeof(float), INPUT_PAGE_HEIGHT, isList: false));
                }

                // Custom footer text and the on/off page number flag are alternatives; this reads
                // the backing field, which holds the same value as UseCustomPageNumbers.
                if (useCustomPageNumbers)
                {
                    dataDescriptions.Add(new DataDescription(typeof(string), INPUT_CUSTOM_PAGE_FOOTER, isList: false));
                }
                else
                {
                    dataDescriptions.Add(new DataDescription(typeof(bool), INPUT_PAGINATOR, isList: false));
                }

                // Alignment is declared every time, even when page numbers are off.
                dataDescriptions.Add(new DataDescription(typeof(HorizontalPlacement), INPUT_PAGE_NUMBER_ALIGNMENT, isList: false));

                return dataDescriptions.ToArray();
            }
        }

        /// <summary>
        /// Gives the custom footer input a constant template containing {page_number} and
        /// {total_pages}, which Run passes to the PDF utility unchanged.
        /// </summary>
        public IInputMapping[] DefaultInputs => new[]
        {
            new Mapping.InputImpl.ConstantInputMapping(
                INPUT_CUSTOM_PAGE_FOOTER,
                typeof(string).FullName,
                false,
                "Page {page_number} of {total_pages}",
                true)
        };
        #endregion


        public ResultData Run(StepStartData data)
        {
            try
            {
                string htmlDoc = null;
                if (GetFromFile)
                {
                    byte[] htmlBytes = data.Data[INPUT_HTML_FILE] as byte[];
                    // The bytes are decoded with Encoding.Default, whose code page depends on the
                    // runtime; a null array makes GetString throw, and that also ends in "Failed".
                    htmlDoc = Encoding.Default.GetString(htmlBytes);
                }
                else
                {
                    htmlDoc = data.Data[INPUT_HTML] as string;
                }

                // Null or empty HTML, for example a missing input that the 'as' cast turns into
                // null, is rejected; the catch below turns this message into the "Failed" outcome.
                if (String.IsNullOrEmpty(htmlDoc))
                {
                    throw new LoggedException("HTML is not received from data");
                }

                string pdfFileName = data.Data[INPUT_PDF_FILE_NAME] as string;

                byte[] pdfOut = null;

                // These defaults apply when SetPageDimensions is off, and the same numbers are
                // used again below for any single layout input that is null.
                float? topMargin = 0.5f;
                float? bottomMargin = 0.5f;
                float? leftMargin = 0.5f;
                // Unlike the other margins, the right margin defaults to 0.
                float? rightMargin = 0;
                float? footerHeight = 0.5f;
                float? pageWidth = 8.9f;
                float? pageHeight = 13.0f;
                bool? paginator = false;
                // In custom mode paginator stays false and this holds the footer text; otherwise
                // this stays empty and paginator comes from the input.
                string pageFooterConfig = string.Empty;

                if (SetPageDimensions)
                {
                    // 'as float?' also gives null for a value boxed as another numeric type such
                    // as double, so that value is replaced by the default as well.
                    topMargin = data.Data[INPUT_TOP_MARGIN] as float?;
                    if (topMargin == null)
                    {
                        topMargin = 0.5f;
                    }

                    bottomMargin = data.Data[INPUT_BOTTOM_MARGIN] as float?;
                    if (bottomMargin == null)
                    {
                        bottomMargin = 0.5f;
                    }

                    leftMargin = data.Data[INPUT_LEFT_MARGIN] as float?;
                    if (leftMargin == null)
                    {
                        leftMargin = 0.5f;
                    }

                    rightMargin = data.Data[INPUT_RIGHT_MARGIN] as float?;
                    if (rightMargin == null)
                    {
                        rightMargin = 0.0f;
                    }

                    footerHeight = data.Data[INPUT_FOOTER_HEIGHT] as float?;
                    if (footerHeight == null)
                    {
                        footerHeight = 0.5f;
                    }

                    pageHeight = data.Data[INPUT_PAGE_HEIGHT] as float?;
                    if (pageHeight == null)
                    {
                        pageHeight = 13.0f;
                    }

                    pageWidth = data.Data[INPUT_PAGE_WIDTH] as float?;
                    if (pageWidth == null)
                    {
                        pageWidth = 8.9f;
                    }
                }

                if (useCustomPageNumbers)
                {
                    // ToString is called directly, so a null footer input throws and ends in the
                    // "Failed" outcome.
                    pageFooterConfig = data.Data[INPUT_CUSTOM_PAGE_FOOTER].ToString();
                }
                else
                {
                    paginator = data.Data[INPUT_PAGINATOR] as bool?;
                    if (paginator == null)
                    {
                        paginator = false;
                    }
                }

                // Alignment falls back to Left when it is null or of another type.
                var pageNumberAlignment = data.Data[INPUT_PAGE_NUMBER_ALIGNMENT] as HorizontalPlacement?;
                if (pageNumberAlignment == null)
                {
                    pageNumberAlignment = HorizontalPlacement.Left;
                }

                // Every nullable above has a value by now, so the casts cannot fail; note that the
                // utility takes left and right before top and bottom.
                pdfOut = Utilities.Data.PDFUtility.ConvertHtmlToPdfWithPageSize(
                    htmlDoc, (float)leftMargin, (float)rightMargin, (float)topMargin, (float)bottomMargin,
                    (float)footerHeight, (float)pageWidth, (float)pageHeight, (bool)paginator, pageFooterConfig,
                    pageNumberAlignment.Value);

                // Path.GetFileName keeps only the last segment, e.g. "out/report.pdf" becomes
                // "report.pdf", and a null name stays null.
                var returnData = new Dictionary<string, object>
                {
                    {OUTPUT_PDF_FILE, new FileData(Path.GetFileName(pdfFileName), pdfOut) }
                };

                return new ResultData("Done", returnData);
            }
            catch (Exception ex)
            {
                // Any exception, LoggedException included, is reported only through its Message;
                // the stack trace is not passed on.
                return new ResultData("Failed", new Dictionary<string, object>
                {
                    {OUTPUT_ERROR_MESSAGE, ex.Message }
                });
            }
        }
        /// <summary>
        /// The two outcomes match the two ResultData names that Run returns.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios => new[]
        {
            new OutcomeScenarioData("Done", new [] {new DataDescription(new QuameVex(typeof(FileData)), OUTPUT_PDF_FILE) }),
            new OutcomeScenarioData("Failed", new [] { new DataDescription(new QuameVex(typeof(string)), OUTPUT_ERROR_MESSAGE) })

        };
    }
}
