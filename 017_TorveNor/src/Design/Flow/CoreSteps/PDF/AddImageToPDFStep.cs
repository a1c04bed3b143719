/*
 * Defines two flow steps that work on a PDF passed in as FileData: one stamps an image onto chosen
 * pages, the other extracts the PDF's text. Each step builds its InputData list from its current
 * settings and declares one "Done" outcome in OutcomeScenarios. Setters raise PropertyChanged, and
 * the flags that change which inputs exist also raise it for InputData. Run checks the inputs,
 * sets the PDF licence and loads the document. It then either adds the image page by page with
 * PdfFileMend or runs a TextAbsorber over the pages. For the image step, size, offsets, placement
 * and pages come either from the [WritableValue] fields or from runtime inputs, as
 * ChooseValuesAtRuntime selects.
 */
using Aspose.Pdf;
using Aspose.Pdf.Facades;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps.PDF
{
    /// <summary>
    /// Stamps one image onto pages of a PDF. The image is fitted, keeping its aspect ratio, inside
    /// a box sized in points or as a percentage of each page. The box is then placed by a vertical
    /// and a horizontal placement plus offsets. The result is a new FileData with the input PDF's
    /// file name and the amended bytes.
    /// </summary>
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|type_pdf.svg")]
    [AutoRegisterStep("Add Image To PDF", new string[] { "Data", "PDF" })]
    public class AddImageToPDFStep : ISyncStep, IDataConsumer, IDataProducer, INotifyPropertyChanged, IValidationSource, IDefaultInputMappingStep
    {
        // Name of the only outcome path; OutcomeScenarios and the ResultData built in Run must use
        // this same string.
        private const string PATH_DONE = "Done";

        // InputData publishes these input names and Run looks values up by the same strings, so
        // one constant keeps both sides in step.
        private const string PDF_DOCUMENT_INPUT = "Pdf Document";
        private const string IMAGE_INPUT = "Image";
        private const string WIDTH_POINTS_INPUT = "Width In Points";
        private const string HEIGHT_POINTS_INPUT = "Height In Points";
        private const string IMAGE_SIZE_PERCENTAGE_INPUT = "Image Percentage Of Page Size";
        
        private const string VERTICAL_PLACEMENT_INPUT = "Vertical Placement";
        private const string VERTICAL_OFFSET_POINTS_INPUT = "Vertical Offset In Points";
        private const string VERTICAL_OFFSET_PERCENTAGE_INPUT = "Vertical Offset Percentage";
        private const string HORIZONTAL_PLACEMENT_INPUT = "Horizontal Placement";
        private const string HORIZONTAL_OFFSET_POINTS_INPUT = "Horizontal Offset In Points";
        private const string HORIZONTAL_OFFSET_PERCENTAGE_INPUT = "Horizontal Offset Percentage";

        private const string ALL_PAGES_INPUT = "Add To All PDF Pages";
        private const string PAGE_NUMBERS_INPUT = "Page Numbers";

        // Name of the single output value on the Done path, shared by OutcomeScenarios and the
        // ResultData returned from Run.
        private const string PDF_DOCUMENT_RESULT_OUTPUT = "Pdf Document Result";

        // When true, Run replaces the design-time size, offset, placement and page fields with
        // runtime inputs. ChooseSizeInPoints and ChooseOffsetsInPoints still decide which of those
        // inputs exist and are read.
        [WritableValue]
        private bool chooseValuesAtRuntime;
        
        // Switches between absolute width and height and a percentage of page size; both InputData
        // and the per-page loop in Run test it.
        [WritableValue]
        private bool chooseSizeInPoints;

        [WritableValue]
        private float widthInPoints;

        [WritableValue]
        private float heightInPoints;

        // Starts at 100, so the box begins as the whole page before the image's aspect ratio
        // shrinks one side.
        [WritableValue]
        private float percentageOfPageSize = 100;

        // Switches between offsets in points and offsets as percentages of each page's width or
        // height.
        [WritableValue]
        private bool chooseOffsetsInPoints;

        // With VerticalPlacement.Center, Run ignores the vertical offset, which is why the offset
        // properties are hidden for that value.
        [WritableValue]
        private VerticalPlacement verticalPlacement;

        [WritableValue]
        private float verticalOffsetInPoints;

        [WritableValue]
        private float verticalOffsetPercentage;

        [WritableValue]
        private HorizontalPlacement horizontalPlacement;

        [WritableValue]
        private float horizontalOffsetInPoints;
        
        [WritableValue]
        private float horizontalOffsetPercentage;

        // Starts true, matching the constant true that DefaultInputs maps to the runtime all-pages
        // input.
        [WritableValue]
        private bool addToAllPDFPages = true;

        // Page numbers start at 1 and index the document's page collection. Run ignores this array
        // when all pages is on and builds the list from the page count instead.
        [WritableValue]
        private int[] pageNumbers;

        [PropertyClassification(0, "Choose Values At Runtime", new string[] { "Settings" })]
        public bool ChooseValuesAtRuntime
        {
            get
            {
                return chooseValuesAtRuntime;
            }
            set
            {
                chooseValuesAtRuntime = value;
                // Also raising InputData tells listeners that the input list has changed, because
                // InputData is computed from this flag.
                OnPropertyChanged("ChooseValuesAtRuntime");
                OnPropertyChanged(nameof(this.InputData));
            }
        }

        // Image size settings

        [PropertyClassification(5, "Choose Image Size In Points", new string[] { "Settings" })]
        public bool ChooseSizeInPoints
        {
            get
            {
                return chooseSizeInPoints;
            }
            set 
            { 
                chooseSizeInPoints = value;
                OnPropertyChanged("ChooseSizeInPoints");
                // Also raises InputData because this flag swaps the width and height inputs for
                // the single percentage input.
                OnPropertyChanged(nameof(this.InputData));
            }
        }

        // Each BooleanPropertyHidden hides the property while the named flag has the given value.
        // Width is therefore shown only when sizing in points is chosen at design time.
        [PropertyClassification(10, "Width In Points", new string[] { "Settings" })]
        [BooleanPropertyHidden("ChooseSizeInPoints", false)]
        [BooleanPropertyHidden("ChooseValuesAtRuntime", true)]
        public float WidthInPoints
        {
            get
            {
                return widthInPoints;
            }
            set
            {
                widthInPoints = value;
                OnPropertyChanged("WidthInPoints");
            }
        }

        [PropertyClassification(20, "Height In Points", new string[] { "Settings" })]
        [BooleanPropertyHidden("ChooseSizeInPoints", false)]
        [BooleanPropertyHidden("ChooseValuesAtRuntime", true)]
        public float HeightInPoints
        {
            get
            {
                return heightInPoints;
            }
            set
            {
                heightInPoints = value;
                OnPropertyChanged("HeightInPoints");
            }
        }

        // A percentage of each page's own width and height: on a 595 x 842 page, 50 gives a 297.5
        // x 421 box before the image is fitted.
        [PropertyClassification(30, "Image Percentage Of Page Size", new string[] { "Settings" })]
        [BooleanPropertyHidden("ChooseSizeInPoints", true)]
        [BooleanPropertyHidden("ChooseValuesAtRuntime", true)]
        public float PercentageOfPageSize
        {
            get
            {
                return percentageOfPageSize;
            }
            set
            {
                percentageOfPageSize = value;
                OnPropertyChanged("PercentageOfPageSize");
            }
        }

        // Offset settings

        [PropertyClassification(40, "Choose Offsets In Points", new string[] { "Settings" })]
        public bool ChooseOffsetsInPoints
        {
            get
            {
                return chooseOffsetsInPoints;
            }
            set
            {
                chooseOffsetsInPoints = value;
                OnPropertyChanged("ChooseOffsetsInPoints");
                // Also raises InputData because this flag swaps the two percentage offset inputs
                // for the two inputs in points.
                OnPropertyChanged(nameof(this.InputData));
            }
        }

        [PropertyClassification(50, "Vertical Placement", new string[] { "Settings" })]
        [BooleanPropertyHidden("ChooseValuesAtRuntime", true)]
        public VerticalPlacement VerticalPlacement
        {
            get
            {
                return verticalPlacement;
            }
            set
            {
                verticalPlacement = value;
                OnPropertyChanged("VerticalPlacement");
            }
        }

        // Distance in points from the edge chosen by VerticalPlacement: up from the bottom, or
        // down from the top. It is hidden for Center, where Run does not read it.
        [PropertyClassification(60, "Vertical Offset (In Points)", new string[] { "Settings" })]
        [BooleanPropertyHidden("ChooseOffsetsInPoints", false)]
        [PropertyHiddenByValue("VerticalPlacement", VerticalPlacement.Center, true)]
        [BooleanPropertyHidden("ChooseValuesAtRuntime", true)]
        public float VerticalOffsetInPoints
        {
            get
            {
                return verticalOffsetInPoints;
            }
            set
            {
                verticalOffsetInPoints = value;
                OnPropertyChanged("VerticalOffsetInPoints");
            }
        }

        // A percentage of page height, turned into points for each page in Run: 10 on an 842-point
        // page gives an offset of 84.2 points.
        [PropertyClassification(70, "Vertical Offset (Percentage)", new string[] { "Settings" })]
        [BooleanPropertyHidden("ChooseOffsetsInPoints", true)]
        [PropertyHiddenByValue("VerticalPlacement", VerticalPlacement.Center, true)]
        [BooleanPropertyHidden("ChooseValuesAtRuntime", true)]
        public float VerticalOffsetPercentage
        {
            get
            {
                return verticalOffsetPercentage;
            }
            set
            {
                verticalOffsetPercentage = value;
                OnPropertyChanged("VerticalOffsetPercentage");
            }
        }

        [PropertyClassification(80, "Horizontal Placement", new string[] { "Settings" })]
        [BooleanPropertyHidden("ChooseValuesAtRuntime", true)]
        public HorizontalPlacement HorizontalPlacement
        {
            get
            {
                return horizontalPlacement;
            }
            set
            {
                horizontalPlacement = value;
                OnPropertyChanged("HorizontalPlacement");
            }
        }

        // Distance in points from the left or right edge chosen by HorizontalPlacement; Center
        // ignores it.
        [PropertyClassification(90, "Horizontal Offset (In Points)", new string[] { "Settings" })]
        [BooleanPropertyHidden("ChooseOffsetsInPoints", false)]
        [PropertyHiddenByValue("HorizontalPlacement", HorizontalPlacement.Center, true)]
        [BooleanPropertyHidden("ChooseValuesAtRuntime", true)]
        public float HorizontalOffsetInPoints
        {
            get
            {
                return horizontalOffsetInPoints;
            }
            set
            {
                horizontalOffsetInPoints = value;
                OnPropertyChanged("HorizontalOffsetInPoints");
            }
        }

        // A percentage of page width, turned into points for each page: 10 on a 595-point page
        // gives 59.5 points.
        [PropertyClassification(100, "Horizontal Offset (Percentage)", new string[] { "Settings" })]
        [BooleanPropertyHidden("ChooseOffsetsInPoints", true)]
        [PropertyHiddenByValue("HorizontalPlacement", HorizontalPlacement.Center, true)]
        [BooleanPropertyHidden("ChooseValuesAtRuntime", true)]
        public float HorizontalOffsetPercentage
        {
            get
            {
                return horizontalOffsetPercentage;
            }
            set
            {
                horizontalOffsetPercentage = value;
                OnPropertyChanged("HorizontalOffsetPercentage");
            }
        }

        // When on, PageNumbers is hidden and Run targets every page from 1 to the document's page
        // count.
        [PropertyClassification(110, "Add To All PDF Pages", new string[] { "Settings" })]
        [BooleanPropertyHidden("ChooseValuesAtRuntime", true)]
        public bool AddToAllPDFPages
        {
            get
            {
                return addToAllPDFPages;
            }
            set
            {
                addToAllPDFPages = value;
                OnPropertyChanged(nameof(this.AddToAllPDFPages));
            }
        }

        // When this list is used at design time, GetValidationIssues reports an empty list or a
        // zero entry as fatal.
        [PropertyClassification(120, "Page Numbers", new string[] { "Settings" })]
        [BooleanPropertyHidden("AddToAllPDFPages", true)]
        [BooleanPropertyHidden("ChooseValuesAtRuntime", true)]
        public int[] PageNumbers
        {
            get
            {
                return pageNumbers;
            }
            set
            {
                pageNumbers = value;
                OnPropertyChanged(nameof(this.PageNumbers));
            }
        }

        // Data definition

        public DataDescription[] InputData
        {
            get
            {
                // The PDF and image inputs are always present. Every other input appears only in
                // runtime mode, and the two points flags decide which size and offset inputs are
                // added.
                List<DataDescription> inputData = new List<DataDescription>()
                {
                    new DataDescription(new QuameVex(typeof(FileData)), PDF_DOCUMENT_INPUT, false, false, false) { SortIndex = 1 },
                    new DataDescription(new QuameVex(typeof(FileData)), IMAGE_INPUT, false, false, false) { SortIndex = 2 }
                };

                if (ChooseValuesAtRuntime)
                {
                    if (ChooseSizeInPoints)
                    {
                        // SortIndex 3 and 4 for width and height, or 3 alone for the percentage,
                        // keeps the size inputs right after the two files.
                        inputData.Add(new DataDescription(typeof(float), WIDTH_POINTS_INPUT, false) { SortIndex = 3 });
                        inputData.Add(new DataDescription(typeof(float), HEIGHT_POINTS_INPUT, false) { SortIndex = 4 });
                    }
                    else
                    {
                        inputData.Add(new DataDescription(typeof(float), IMAGE_SIZE_PERCENTAGE_INPUT, false) { SortIndex = 3 });
                    }
                    
                    if (ChooseOffsetsInPoints)
                    {
                        inputData.Add(new DataDescription(typeof(float), VERTICAL_OFFSET_POINTS_INPUT, false) { SortIndex = 6 });
                        inputData.Add(new DataDescription(typeof(float), HORIZONTAL_OFFSET_POINTS_INPUT, false) { SortIndex = 8 });
                    }
                    else
                    {
                        inputData.Add(new DataDescription(typeof(float), VERTICAL_OFFSET_PERCENTAGE_INPUT, false) { SortIndex = 6 });
                        inputData.Add(new DataDescription(typeof(float), HORIZONTAL_OFFSET_PERCENTAGE_INPUT, false) { SortIndex = 8 });
                    }
                    // The placements are added after the offsets but carry SortIndex 5 and 7, so
                    // each one sorts just before its own offset at 6 and 8.
                    inputData.Add(new DataDescription(typeof(VerticalPlacement), VERTICAL_PLACEMENT_INPUT, false) { SortIndex = 5 });
                    inputData.Add(new DataDescription(typeof(HorizontalPlacement), HORIZONTAL_PLACEMENT_INPUT, false) { SortIndex = 7 });

                    inputData.Add(new DataDescription(typeof(bool), ALL_PAGES_INPUT, false) { SortIndex = 9 });
                    // The true flag sets this entry apart from the single-value inputs; Run reads
                    // this value as an int[].
                    inputData.Add(new DataDescription(typeof(int), PAGE_NUMBERS_INPUT, true) { SortIndex = 10 });
                }

                return inputData.ToArray();
            }
        }

        // Maps the all-pages input to the constant true, matching the design-time default of
        // addToAllPDFPages.
        public IInputMapping[] DefaultInputs
        {
            get
            {
                return new IInputMapping[]
                {
                    new ConstantInputMapping()
                    {
                        InputDataName = ALL_PAGES_INPUT,
                        Value = true
                    }
                };
            }
        }

        // Declares one outcome, Done, which carries the amended PDF as FileData under
        // PDF_DOCUMENT_RESULT_OUTPUT.
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData(PATH_DONE, new DataDescription[]
                    {
                        new DataDescription(new QuameVex(typeof(FileData)), PDF_DOCUMENT_RESULT_OUTPUT, false, false, false)
                    })
                };
            }
        }

        // Main method

        public ResultData Run(StepStartData data)
        {
            // Both file inputs must exist as keys and carry non-null Contents before any PDF work
            // starts. Each failure throws a LoggedException with its own message.
            if (!data.Data.ContainsKey(PDF_DOCUMENT_INPUT))
            {
                throw new LoggedException("PdfDocument input missing");
            }

            if (!data.Data.ContainsKey(IMAGE_INPUT))
            {
                throw new LoggedException("Image input missing");
            }

            FileData pdfFile = (FileData)data.Data[PDF_DOCUMENT_INPUT];
            FileData imageFile = (FileData)data.Data[IMAGE_INPUT];

            if (pdfFile == null || pdfFile.Contents == null)
            {
                throw new LoggedException("PdfDocument input is null or is not a valid file");
            }

            if (imageFile == null || imageFile.Contents == null)
            {
                throw new LoggedException("Image input is null or is not a valid file");
            }

            // The licence is set before the document is loaded and before PdfFileMend is created.
            DocumentManagementMethods.SetLicensePdf();

            Document pdfDocument = DocumentManagementMethods.GetPdfDocFromFileData(pdfFile);

            // The design-time settings are copied into locals first, so the runtime branch can
            // overwrite them without changing the step's stored configuration.
            bool isAllPages = AddToAllPDFPages;
            int[] pages = PageNumbers;
            float widthPoints = WidthInPoints;
            float heightPoints = HeightInPoints;
            float percentageOfPage = PercentageOfPageSize;
            float verticalOffsetPoints = VerticalOffsetInPoints;
            float horizontalOffsetPoints = HorizontalOffsetInPoints;
            float verticalOffsetPercentage = VerticalOffsetPercentage;
            float horizontalOffsetPercentage = HorizontalOffsetPercentage;
            VerticalPlacement verticalPlacement = VerticalPlacement;
            HorizontalPlacement horizontalPlacement = HorizontalPlacement;

            if (ChooseValuesAtRuntime)
            {
                // The all-pages input counts as true only when it is a boxed true; null or a value
                // of any other type gives false.
                isAllPages = data.Data[ALL_PAGES_INPUT] as bool? == true;
                // A value that is not an int[] becomes null here. The empty-pages check below
                // rejects it unless all pages is on.
                pages = data.Data[PAGE_NUMBERS_INPUT] as int[];

                // A missing or non-enum placement falls back to Center, which needs no offset.
                verticalPlacement = data.Data[VERTICAL_PLACEMENT_INPUT] as VerticalPlacement? ?? VerticalPlacement.Center;
                horizontalPlacement = data.Data[HORIZONTAL_PLACEMENT_INPUT] as HorizontalPlacement? ?? HorizontalPlacement.Center;

                if (ChooseSizeInPoints)
                {
                    // Only the inputs of the selected modes are checked. The null checks come
                    // first so that a missing value raises a LoggedException that names it. The as
                    // float? cast then yields a value only for a boxed float.
                    if (data.Data[WIDTH_POINTS_INPUT] == null)
                    {
                        throw new LoggedException("Width in points missing");
                    }

                    if (data.Data[HEIGHT_POINTS_INPUT] == null)
                    {
                        throw new LoggedException("Height in points missing");
                    }

                    widthPoints = (data.Data[WIDTH_POINTS_INPUT] as float?).Value;
                    heightPoints = (data.Data[HEIGHT_POINTS_INPUT] as float?).Value;
                }
                else
                {
                    if (data.Data[IMAGE_SIZE_PERCENTAGE_INPUT] == null)
                    {
                        throw new LoggedException("Image size in percentage missing");
                    }

                    percentageOfPage = (data.Data[IMAGE_SIZE_PERCENTAGE_INPUT] as float?).Value;
                }

                if (ChooseOffsetsInPoints)
                {
                    if (data.Data[VERTICAL_OFFSET_POINTS_INPUT] == null)
                    {
                        throw new LoggedException("Vertical offset in points missing");
                    }

                    if (data.Data[HORIZONTAL_OFFSET_POINTS_INPUT] == null)
                    {
                        throw new LoggedException("Horizontal offset in points missing");
                    }

                    verticalOffsetPoints = (data.Data[VERTICAL_OFFSET_POINTS_INPUT] as float?).Value;
                    horizontalOffsetPoints = (data.Data[HORIZONTAL_OFFSET_POINTS_INPUT] as float?).Value;
                }
                else
                {
                    if (data.Data[VERTICAL_OFFSET_PERCENTAGE_INPUT] == null)
                    {
                        throw new LoggedException("Vertical offset percentage missing");
                    }

                    if (data.Data[HORIZONTAL_OFFSET_PERCENTAGE_INPUT] == null)
                    {
                        throw new LoggedException("Horizontal offset percentage missing");
                    }

                    verticalOffsetPercentage = (data.Data[VERTICAL_OFFSET_PERCENTAGE_INPUT] as float?).Value;
                    horizontalOffsetPercentage = (data.Data[HORIZONTAL_OFFSET_PERCENTAGE_INPUT] as float?).Value;
                }
            }

            // All pages overrides any page list and builds 1..Count, for example 1, 2, 3 for a
            // three-page document, matching the collection's numbering from 1.
            if (isAllPages)
            {
                pages = Enumerable.Range(1, pdfDocument.Pages.Count).ToArray();
            }

            // Also reached when all pages is on but the document has no pages, because
            // Enumerable.Range(1, 0) is empty.
            if (pages == null || pages.Length == 0)
            {
                throw new LoggedException("Page numbers missing");
            }

            // Determine image size and sanity check the image

            float imageWidth;
            float imageHeight;

            // System.Drawing decodes the image once here, only to read its pixel size; any
            // decoding failure is turned into a LoggedException.
            using (MemoryStream fileStream = new MemoryStream(imageFile.Contents))
            {
                try
                {
                    using (System.Drawing.Image image = System.Drawing.Image.FromStream(fileStream))
                    {
                        imageWidth = image.Width;
                        imageHeight = image.Height; 
                    }
                }
                catch
                {
                    throw new LoggedException("Image could not be read");
                }
            }

            // This check also keeps the ratio division in the page loop from dividing by a zero
            // image height.
            if (imageWidth <= 0 || imageHeight <= 0)
            {
                throw new LoggedException("Image could not be read, or has size less than 1x1");
            }

            // PdfFileMend is bound to the document already loaded, so AddImage changes that
            // document and the final Save writes all the pages out.
            using (PdfFileMend mendFile = new PdfFileMend())
            {
                // A second stream over the same image bytes is handed to AddImage for every target
                // page.
                using (MemoryStream fileStream = new MemoryStream(imageFile.Contents))
                {
                    mendFile.BindPdf(pdfDocument);

                    foreach (int page in pages)
                    {
                        // The page number indexes the collection directly, numbered from 1.
                        Aspose.Pdf.Page pdfPage = pdfDocument.Pages[page];

                        // Page size is read for each page, so percentage sizes and offsets follow
                        // pages of different sizes.
                        float pageWidth = (float)pdfPage.Rect.Width;
                        float pageHeight = (float)pdfPage.Rect.Height;

                        // Determine bounding box dimensions

                        float desiredWidth;
                        float desiredHeight;

                        if (ChooseSizeInPoints)
                        {
                            desiredWidth = widthPoints;
                            desiredHeight = heightPoints;
                        }
                        else
                        {
                            desiredWidth = pageWidth * percentageOfPage / 100;
                            desiredHeight = pageHeight * percentageOfPage / 100;
                        }

                        // Check image ratio and scale the dimensions so that the whole image fits inside the bounding box

                        float desiredRatio = desiredWidth / desiredHeight;
                        // imageRatio compares the image's shape with the box's. Above 1 the image
                        // is relatively wider, so the height shrinks; otherwise the width shrinks.
                        // A 200 x 100 box and a 400 x 400 image give 1 / 2 = 0.5, so the width
                        // becomes 100. A 100 x 100 box and a 300 x 100 image give 3, so the height
                        // becomes about 33.3.
                        float imageRatio = ((float)imageWidth / (float)imageHeight) / desiredRatio;

                        if (imageRatio > 1)
                        {
                            desiredHeight /= imageRatio;
                        }
                        else
                        {
                            desiredWidth *= imageRatio;
                        }

                        // Determine offsets in points

                        float horizontalOffset;
                        float verticalOffset;

                        if (ChooseOffsetsInPoints)
                        {
                            horizontalOffset = horizontalOffsetPoints;
                            verticalOffset = verticalOffsetPoints;
                        }
                        else
                        {
                            // Percentage offsets scale with the current page: 10 percent of a
                            // 595-point width is 59.5 points.
                            horizontalOffset = pageWidth * horizontalOffsetPercentage / 100;
                            verticalOffset = pageHeight * verticalOffsetPercentage / 100; 
                        }

                        // Get input from placement settings

                        float boxLeft;
                        float boxBottom;
                        float boxTop;

                        // PDF coordinates start at the page's bottom-left corner. Bottom measures
                        // the offset up from the lower edge and Top measures it down from the
                        // upper edge. With a page 842 high, an offset of 20 and a height of 100,
                        // Top gives a box from 722 to 822.
                        switch (verticalPlacement)
                        {
                            case VerticalPlacement.Bottom:
                                boxBottom = verticalOffset;
                                boxTop = boxBottom + desiredHeight;
                                break;
                            case VerticalPlacement.Center:
                                // Center splits the spare height equally above and below and
                                // ignores the vertical offset.
                                boxBottom = (pageHeight - desiredHeight) / 2;
                                boxTop = boxBottom + desiredHeight;
                                break;
                            case VerticalPlacement.Top:
                                boxTop = pageHeight - verticalOffset;
                                boxBottom = boxTop - desiredHeight;
                                break;
                            default:
                                throw new LoggedException("Unexpected value for VerticalPlacement");
                        }

                        // Right keeps the box's right edge one offset in from the page edge: width
                        // 595, offset 20 and box width 100 give a left edge of 475.
                        switch (horizontalPlacement)
                        {
                            case HorizontalPlacement.Left:
                                boxLeft = horizontalOffset;
                                break;
                            case HorizontalPlacement.Center:
                                boxLeft = (pageWidth - desiredWidth) / 2;
                                break;
                            case HorizontalPlacement.Right:
                                boxLeft = pageWidth - horizontalOffset - desiredWidth;
                                break;
                            default:
                                throw new LoggedException("Unexpected value for HorizontalPlacement");
                        }

                        // The four coordinates are the lower-left x and y, then the upper-right x
                        // and y, in points.
                        mendFile.AddImage(fileStream, page, boxLeft, boxBottom, boxLeft + desiredWidth, boxTop);
                    }

                    // Save writes the amended document into memory; the result FileData keeps the
                    // input PDF's file name with the new bytes.
                    using (MemoryStream outputStream = new MemoryStream())
                    {
                        mendFile.Save(outputStream);
                        return new ResultData(PATH_DONE, new KeyValuePair<string, object>(PDF_DOCUMENT_RESULT_OUTPUT, new FileData(pdfFile.FileName, outputStream.ToArray())));
                    }
                }
            }
        }

        // Checks design-time settings only; in runtime mode nothing is reported. Zero width,
        // height or percentage is a warning. With all pages off, a missing list or a page 0 is
        // fatal, because pages are numbered from 1.
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            if (!ChooseValuesAtRuntime)
            {
                if (ChooseSizeInPoints)
                {
                    if (WidthInPoints == 0)
                    {
                        issues.Add(new ValidationIssue(this, "Width is set to 0 points", "", BreakLevel.Warning));
                    }

                    if (HeightInPoints == 0)
                    {
                        issues.Add(new ValidationIssue(this, "Height is set to 0 points", "", BreakLevel.Warning));
                    }
                }
                else if (PercentageOfPageSize == 0)
                {
                    issues.Add(new ValidationIssue(this, "Image set to 0% of page size", "", BreakLevel.Warning));
                }

                if (!AddToAllPDFPages)
                {
                    if (PageNumbers == null || PageNumbers.Length == 0)
                    {
                        issues.Add(new ValidationIssue(this, "No page numbers specified", "", BreakLevel.Fatal));
                    }
                    else if (PageNumbers.Contains(0))
                    {
                        issues.Add(new ValidationIssue(this, "Zero is not a valid page number", "", BreakLevel.Fatal));
                    }
                }
            }

            return issues.ToArray();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        // Each setter calls this with its own property name; the flag setters call it again for
        // InputData.
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Extracts a PDF's text from every page, or from the page numbers given as an input, and
    /// returns it as one string on the Done path.
    /// </summary>
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|type_pdf.svg")]
    [AutoRegisterStep("Get Text From PDF", new string[] { "Data", "PDF" })]
    public class GetTextFromPDFStep : ISyncStep, IDataConsumer, IDataProducer, INotifyPropertyChanged
    {
        private const string PATH_DONE = "Done";

        private const string PDF_DOCUMENT_INPUT = "PDF Document";
        private const string PAGE_NUMBERS_INPUT = "Page Numbers";

        private const string PDF_TEXT_OUTPUT = "PDF Text";

        // Picks the absorber's formatting mode in Run: Pure when true, Raw when false.
        [WritableValue]
        private bool preserveWhitespace = true;

        // When false, InputData adds a Page Numbers input and Run reads only the listed pages.
        [WritableValue]
        private bool readFromAllPages = true;

        [PropertyClassification(0, "Preserve Whitespace", new string[] { "Settings" })]
        public bool PreserveWhitespace
        {
            get
            {
                return preserveWhitespace;
            }
            set
            {
                preserveWhitespace = value;
                OnPropertyChanged(nameof(this.PreserveWhitespace));
            }
        }

        [PropertyClassification(10, "Read All Pages", new string[] { "Settings" })]
        public bool ReadFromAllPages
        {
            get
            {
                return readFromAllPages;
            }
            set
            {
                readFromAllPages = value;
                OnPropertyChanged(nameof(this.ReadFromAllPages));
                // Also raises InputData because this flag adds or removes the Page Numbers input.
                OnPropertyChanged(nameof(this.InputData));
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> inputData = new List<DataDescription>();
                inputData.Add(new DataDescription(new QuameVex(typeof(FileData)), PDF_DOCUMENT_INPUT, false, false, false));

                // The Page Numbers input exists only when reading selected pages, and Run reads it
                // as an int[].
                if (!ReadFromAllPages)
                {
                    inputData.Add(new DataDescription(new QuameVex(typeof(int)), PAGE_NUMBERS_INPUT, true, false, false));
                }

                return inputData.ToArray();
            }
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData(PATH_DONE, new DataDescription[]
                    {
                        new DataDescription(new QuameVex(typeof(string)), PDF_TEXT_OUTPUT, false, false, false)
                    })
                };
            }
        }

        public ResultData Run(StepStartData data)
        {
            // The as cast means a null value and a value of another type both lead to the same
            // plain Exception below.
            FileData pdfFile = data.Data[PDF_DOCUMENT_INPUT] as FileData;

            if (pdfFile == null)
            {
                throw new Exception("PDF Document is null or missing");
            }

            DocumentManagementMethods.SetLicensePdf();

            Document pdfDocument = DocumentManagementMethods.GetPdfDocFromFileData(pdfFile);

            // The formatting mode is chosen once, and the same absorber is then run over every
            // chosen page.
            Aspose.Pdf.Text.TextAbsorber absorber = new Aspose.Pdf.Text.TextAbsorber(new Aspose.Pdf.Text.TextExtractionOptions(PreserveWhitespace ? Aspose.Pdf.Text.TextExtractionOptions.TextFormattingMode.Pure : Aspose.Pdf.Text.TextExtractionOptions.TextFormattingMode.Raw));
            
            if (!ReadFromAllPages)
            {
                int[] pages = data.Data[PAGE_NUMBERS_INPUT] as int[];

                if (pages == null)
                {
                    throw new Exception("Page Numbers is null or missing");
                }

                // Pages are visited in the order given, duplicates included. Zero is refused
                // before use because the page collection is numbered from 1.
                foreach (int page in pages)
                {
                    if (page == 0)
                    {
                        throw new Exception("Zero is not a valid page number");
                    }

                    pdfDocument.Pages[page].Accept(absorber);
                }
            }
            else
            {
                // In all-pages mode the absorber visits the whole page collection in one call.
                pdfDocument.Pages.Accept(absorber);
            }

            // The absorber's Text becomes the single PDF Text output on the Done path.
            return new ResultData(PATH_DONE, new KeyValuePair<string, object>(PDF_TEXT_OUTPUT, absorber.Text));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        // Raised by both setters; ReadFromAllPages raises it a second time for InputData.
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
