/*
 * Adds an image to a Word document inside a flow step and returns the changed document as a new
 * file. The designer-set fields hold the configuration, and their setters raise change notices so
 * the set of inputs in InputData can be rebuilt. Run reads the two file inputs and, when
 * ChooseValuesAtRuntime is set, replaces copies of the settings with runtime inputs. It then uses
 * Aspose.Words to size and place the image, either at a bookmark or start or in every section
 * header. Finally it saves the result as Docx under the input's file name.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.PDF;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using Aspose.Words;
using Aspose.Words.Drawing;
using Aspose.Words.Markup;
using SkiaSharp;

namespace TorveNor.Design.Flow.CoreSteps.Word;

/// <summary>
/// Chooses how Run sets the image's width and height; Run's size switch has cases only for
/// Percentage, Points and DetectImageSize.
/// </summary>
public enum ImageSizePreference
{
    /// <summary>
    /// Width and height are percentages of the first section's page width and height, so 50 on a
    /// 612-point-wide page gives 306 points.
    /// </summary>
    Percentage,
    /// <summary>
    /// Width and height are taken directly as points from the configured or runtime values.
    /// </summary>
    Points,
    /// <summary>
    /// The shape keeps the image's own size in points, and the aspect-ratio step is skipped because
    /// the proportions are already the image's.
    /// </summary>
    DetectImageSize,
    /// <summary>
    /// A page break will be added to the document before adding the image.
    /// </summary>
    [EnumMember]
    [Description("Page break before image")]
    PageBreakBeforeImage,
    /// <summary>
    /// If the image is larger than the page size, it will be resized proportionately
    /// to fit on the page.
    /// </summary>
    [Description("Resize if image larger than a page")]
    [EnumMember]
    ResizeIfTooBig
}

/// <summary>
/// Flow step with a single "Done" outcome that takes a Word file and an image file and outputs the
/// Word file with the image inserted.
/// </summary>
[AutoRegisterStep("Add Image To Word Doc", "Data", "MS Word")]
[Writable]
[ShapeImageAndColorProvider(null, "flow step images|type_doc.svg")]
public class AddImageToWordDocStep : ISyncStep, IDataConsumer, System.ComponentModel.INotifyPropertyChanged, IDefaultInputMappingStep
{
    /// <summary>
    /// Name of the only outcome, used both in OutcomeScenarios and in the ResultData returned by
    /// Run.
    /// </summary>
    private const string PATH_DONE = "Done";
        
    /// <summary>
    /// These input names are the keys Run reads from data.Data and the names InputData and
    /// DefaultInputs publish, so a change here must be made in every place at once.
    /// </summary>
    private const string WORD_DOCUMENT_INPUT = "Word Document";
    private const string IMAGE_INPUT = "Image";
    private const string WIDTH_POINTS_INPUT = "Width In Points";
    private const string HEIGHT_POINTS_INPUT = "Height In Points";
    private const string WIDTH_PERCENTAGE_INPUT = "Width Percentage";
    private const string HEIGHT_PERCENTAGE_INPUT = "Height Percentage";
    private const string MAINTAIN_ASPECT_RATIO_INPUT = "Maintain Image Aspect Ratio";
    private const string BOOKMARK_INPUT = "Bookmark";
    private const string VERTICAL_PLACEMENT_INPUT = "Vertical Placement";
    private const string VERTICAL_OFFSET_POINTS_INPUT = "Vertical Offset In Points";
    private const string VERTICAL_OFFSET_PERCENTAGE_INPUT = "Vertical Offset Percentage";
    private const string HORIZONTAL_PLACEMENT_INPUT = "Horizontal Placement";
    private const string HORIZONTAL_OFFSET_POINTS_INPUT = "Horizontal Offset In Points";
    private const string HORIZONTAL_OFFSET_PERCENTAGE_INPUT = "Horizontal Offset Percentage";
    private const string ADD_TO_ALL_PAGES_INPUT = "Add To All Pages";
    private const string ADD_IMAGE_BEHIND_TEXT_INPUT = "Add Image Behind Text";
        
    /// <summary>
    /// Key of the output value that holds the rebuilt Word file, under the "Done" outcome.
    /// </summary>
    private const string WORD_DOCUMENT_RESULT_OUTPUT = "Word Document Result";

    /// <summary>
    /// The fields below hold the designer-configured values; Run copies them into locals and, for
    /// runtime inputs, overwrites only the copies.
    /// </summary>
    [WritableValue]
    private ImageSizePreference imageSizePreference;
    [WritableValue]
    private bool chooseValuesAtRuntime;
    [WritableValue]
    private float widthInPoints;
    [WritableValue]
    private float heightInPoints;
    /// <summary>
    /// Width and height percentages default to 100, which sizes the image to the full first-section
    /// page before any aspect-ratio adjustment.
    /// </summary>
    [WritableValue]
    private float widthPercentage = 100;
    [WritableValue]
    private float heightPercentage = 100;
    [WritableValue]
    private bool maintainImageAspectRatio = true;
    [WritableValue]
    private bool addImageAtBookmark;
    [WritableValue]
    private string bookmark;
    [WritableValue]
    private bool chooseOffsetsInPoints;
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
    /// <summary>
    /// Defaults to true, so a new step puts the image in the headers of every section unless a
    /// bookmark is chosen.
    /// </summary>
    [WritableValue]
    private bool addToAllPages = true;
    [WritableValue]
    private bool addImageBehindText;
        
    [PropertyClassification(0, "Image Size Preference", new string[]{"Settings"})]
    public ImageSizePreference ImageSizePreference
    {
        get { return imageSizePreference; }
        // Also raises a change for InputData, because the size preference decides which size
        // inputs are published when values are chosen at runtime.
        set { imageSizePreference = value; this.OnPropertyChanged(nameof(ImageSizePreference)); this.OnPropertyChanged(nameof(InputData)); }
    }

    [PropertyClassification(5, "Choose Values At Runtime", new string[]{"Settings"})]
    public bool ChooseValuesAtRuntime
    {
        get { return chooseValuesAtRuntime; }
        // Turning runtime values on or off changes the whole set of published inputs, so InputData
        // is announced as changed too.
        set { chooseValuesAtRuntime = value; this.OnPropertyChanged(nameof(ChooseValuesAtRuntime)); this.OnPropertyChanged(nameof(InputData)); }
    }

    [PropertyClassification(10, "Width In Points", new string[]{"Settings"})]
    [PropertyHiddenByValue(nameof(ImageSizePreference), ImageSizePreference.Points, false)]
    [BooleanPropertyHidden(nameof(ChooseValuesAtRuntime), true)]
    public float WidthInPoints
    {
        get { return widthInPoints; }
        set { widthInPoints = value; this.OnPropertyChanged(nameof(WidthInPoints)); }
    }

    [PropertyClassification(20, "Height In Points", new string[]{"Settings"})]
    [PropertyHiddenByValue(nameof(ImageSizePreference), ImageSizePreference.Points, false)]
    [BooleanPropertyHidden(nameof(ChooseValuesAtRuntime), true)]
    public float HeightInPoints
    {
        get { return heightInPoints; }
        set { heightInPoints = value; this.OnPropertyChanged(nameof(HeightInPoints)); }
    }

    [PropertyClassification(25, "Width (Percentage)", new string[]{"Settings"})]
    [PropertyHiddenByValue(nameof(ImageSizePreference), ImageSizePreference.Percentage, false)]
    [BooleanPropertyHidden(nameof(ChooseValuesAtRuntime), true)]
    public float WidthPercentage
    {
        get { return widthPercentage; }
        set { widthPercentage = value; this.OnPropertyChanged(nameof(WidthPercentage)); }
    }
        
    [PropertyClassification(30, "Height (Percentage)", new string[]{"Settings"})]
    [PropertyHiddenByValue(nameof(ImageSizePreference), ImageSizePreference.Percentage, false)]
    [BooleanPropertyHidden(nameof(ChooseValuesAtRuntime), true)]
    public float HeightPercentage
    {
        get { return heightPercentage; }
        set { heightPercentage = value; this.OnPropertyChanged(nameof(HeightPercentage)); }
    }
        
    [PropertyClassification(40, "Maintain Image Aspect Ratio", new string[]{"Settings"})]
    [PropertyHiddenByValue(nameof(ImageSizePreference), ImageSizePreference.DetectImageSize, true)]
    [BooleanPropertyHidden(nameof(ChooseValuesAtRuntime), true)]
    public bool MaintainImageAspectRatio
    {
        get { return maintainImageAspectRatio; }
        set { maintainImageAspectRatio = value; this.OnPropertyChanged(nameof(MaintainImageAspectRatio)); }
    }
        
    [PropertyClassification(50, "Add Image At Bookmark", new string[]{"Settings"})]
    public bool AddImageAtBookmark
    {
        get { return addImageAtBookmark; }
        set
        {
            addImageAtBookmark = value;
            // Placing at a bookmark forces header placement off; turning the bookmark option off
            // again does not set AddToAllPages back to true.
            if (addImageAtBookmark)
                this.AddToAllPages = false;
            this.OnPropertyChanged(nameof(AddImageAtBookmark));
            this.OnPropertyChanged(nameof(InputData));
        }
    }

    [PropertyClassification(60, "Bookmark", new string[]{"Settings"})]
    [BooleanPropertyHidden(nameof(AddImageAtBookmark), false)]
    [BooleanPropertyHidden(nameof(ChooseValuesAtRuntime), true)]
    public string Bookmark
    {
        get { return bookmark; }
        // The constant passed here is the text "Bookmark", which equals the property's own name.
        set { bookmark = value; this.OnPropertyChanged(BOOKMARK_INPUT); }
    }

    [PropertyClassification(70, "Choose Offsets In Points", new string[]{"Settings"})]
    [BooleanPropertyHidden(nameof(AddImageAtBookmark), true)]
    public bool ChooseOffsetsInPoints
    {
        get { return chooseOffsetsInPoints; }
        // Switching between point and percentage offsets swaps which offset inputs InputData
        // lists.
        set { chooseOffsetsInPoints = value; this.OnPropertyChanged(nameof(ChooseOffsetsInPoints)); this.OnPropertyChanged(nameof(InputData)); }
    }

    [PropertyClassification(80, "Vertical Placement", new string[]{"Settings"})]
    [BooleanPropertyHidden(nameof(AddImageAtBookmark), true)]
    [BooleanPropertyHidden(nameof(ChooseValuesAtRuntime), true)]
        
    public VerticalPlacement VerticalPlacement
    {
        get { return verticalPlacement; }
        set { verticalPlacement = value; this.OnPropertyChanged(nameof(VerticalPlacement)); }
    }

    [PropertyClassification(90, "Vertical Offset (In Points)", new string[]{"Settings"})]
    [BooleanPropertyHidden(nameof(AddImageAtBookmark), true)]
    [BooleanPropertyHidden(nameof(ChooseOffsetsInPoints), false)]
    [PropertyHiddenByValue(nameof(VerticalPlacement), VerticalPlacement.Center, true)]
    [BooleanPropertyHidden(nameof(ChooseValuesAtRuntime), true)]
    public float VerticalOffsetInPoints
    {
        get { return verticalOffsetInPoints; }
        set { verticalOffsetInPoints = value; this.OnPropertyChanged(nameof(VerticalOffsetInPoints)); }
    }
        
    [PropertyClassification(100, "Vertical Offset (Percentage)", new string[]{"Settings"})]
    [BooleanPropertyHidden(nameof(AddImageAtBookmark), true)]
    [BooleanPropertyHidden(nameof(ChooseOffsetsInPoints), true)]
    [PropertyHiddenByValue(nameof(VerticalPlacement), VerticalPlacement.Center, true)]
    [BooleanPropertyHidden(nameof(ChooseValuesAtRuntime), true)]
    public float VerticalOffsetPercentage
    {
        get { return verticalOffsetPercentage; }
        set { verticalOffsetPercentage = value; this.OnPropertyChanged(nameof(VerticalOffsetPercentage)); }
    }

    [PropertyClassification(110, "Horizontal Placement", new string[]{"Settings"})]
    [BooleanPropertyHidden(nameof(AddImageAtBookmark), true)]
    [BooleanPropertyHidden(nameof(ChooseValuesAtRuntime), true)]
    public HorizontalPlacement HorizontalPlacement
    {
        get { return horizontalPlacement; }
        set { horizontalPlacement = value; this.OnPropertyChanged(nameof(HorizontalPlacement)); }
    }

    [PropertyClassification(120, "Horizontal Offset (In Points)", new string[]{"Settings"})]
    [BooleanPropertyHidden(nameof(AddImageAtBookmark), true)]
    [BooleanPropertyHidden(nameof(ChooseOffsetsInPoints), false)]
    [PropertyHiddenByValue(nameof(HorizontalPlacement), HorizontalPlacement.Center, true)]
    [BooleanPropertyHidden(nameof(ChooseValuesAtRuntime), true)]
    public float HorizontalOffsetInPoints
    {
        get { return horizontalOffsetInPoints; }
        set { horizontalOffsetInPoints = value; this.OnPropertyChanged(nameof(HorizontalOffsetInPoints)); }
    }
        
    [PropertyClassification(130, "Horizontal Offset (Percentage)", new string[]{"Settings"})]
    [BooleanPropertyHidden(nameof(AddImageAtBookmark), true)]
    [BooleanPropertyHidden(nameof(ChooseOffsetsInPoints), true)]
    [PropertyHiddenByValue(nameof(HorizontalPlacement), HorizontalPlacement.Center, true)]
    [BooleanPropertyHidden(nameof(ChooseValuesAtRuntime), true)]
    public float HorizontalOffsetPercentage
    {
        get { return horizontalOffsetPercentage; }
        set { horizontalOffsetPercentage = value; this.OnPropertyChanged(nameof(HorizontalOffsetPercentage)); }
    }

    [PropertyClassification(140, "Add To All Pages (In Header)", new string[]{"Settings"})]
    [BooleanPropertyHidden(nameof(AddImageAtBookmark), true)]
    [BooleanPropertyHidden(nameof(ChooseValuesAtRuntime), true)]
    public bool AddToAllPages
    {
        get { return addToAllPages; }
        set { addToAllPages = value; this.OnPropertyChanged(nameof(AddToAllPages)); }
    }

    [PropertyClassification(150, "Add Image Behind Text", new string[]{"Settings"})]
    [BooleanPropertyHidden(nameof(AddToAllPages), true)]
    [BooleanPropertyHidden(nameof(ChooseValuesAtRuntime), true)]
    public bool AddImageBehindText
    {
        get { return addImageBehindText; }
        set { addImageBehindText = value; this.OnPropertyChanged(nameof(AddImageBehindText)); }
    }
        
    /// <summary>
    /// Builds the inputs list on each read: the two file inputs always, plus setting inputs only
    /// when ChooseValuesAtRuntime is set. For example, runtime values with Points and a bookmark
    /// give seven inputs: the two files, width, height, aspect ratio, bookmark and behind-text.
    /// </summary>
    public DataDescription[] InputData
    {
        get
        {
            var result = new List<DataDescription>
            {
                new DataDescription(new QuameVex(typeof(FileData)), WORD_DOCUMENT_INPUT) { SortIndex = 1 },
                new DataDescription(new QuameVex(typeof(FileData)), IMAGE_INPUT) { SortIndex = 2 }
            };

            if (ChooseValuesAtRuntime)
            {
                if (ImageSizePreference == ImageSizePreference.Points)
                {
                    result.Add(new DataDescription(typeof(float), WIDTH_POINTS_INPUT) { SortIndex = 3 });
                    result.Add(new DataDescription(typeof(float), HEIGHT_POINTS_INPUT) { SortIndex = 4 });
                }
                else if (ImageSizePreference == ImageSizePreference.Percentage)
                {
                    result.Add(new DataDescription(typeof(float), WIDTH_PERCENTAGE_INPUT) { SortIndex = 3 });
                    result.Add(new DataDescription(typeof(float), HEIGHT_PERCENTAGE_INPUT) { SortIndex = 4 });
                }
                    
                // DetectImageSize never publishes an aspect-ratio input, matching Run, which skips
                // the ratio step for that preference.
                if (ImageSizePreference != ImageSizePreference.DetectImageSize)
                {
                    result.Add(new DataDescription(typeof(bool), MAINTAIN_ASPECT_RATIO_INPUT) { SortIndex = 5 });
                }
                    
                if (AddImageAtBookmark)
                {
                    // SortIndex 6 is shared with vertical placement below; the two never appear
                    // together because they sit in opposite branches.
                    result.Add(new DataDescription(typeof(string), BOOKMARK_INPUT) { SortIndex = 6 });
                }
                else
                {
                    result.Add(new DataDescription(typeof(VerticalPlacement), VERTICAL_PLACEMENT_INPUT) { SortIndex = 6 });
                    result.Add(new DataDescription(typeof(HorizontalPlacement), HORIZONTAL_PLACEMENT_INPUT) { SortIndex = 8 });
                    result.Add(new DataDescription(typeof(bool), ADD_TO_ALL_PAGES_INPUT) { SortIndex = 10 });
                        
                    // Offset inputs take sort indexes 7 and 9 so they sit between the vertical and
                    // horizontal placements and the all-pages input at 10.
                    if (ChooseOffsetsInPoints)
                    {
                        result.Add(new DataDescription(typeof(float), VERTICAL_OFFSET_POINTS_INPUT) { SortIndex = 7 });
                        result.Add(new DataDescription(typeof(float), HORIZONTAL_OFFSET_POINTS_INPUT) { SortIndex = 9 });
                    }
                    else
                    {
                        result.Add(new DataDescription(typeof(float), VERTICAL_OFFSET_PERCENTAGE_INPUT) { SortIndex = 7 });
                        result.Add(new DataDescription(typeof(float), HORIZONTAL_OFFSET_PERCENTAGE_INPUT) { SortIndex = 9 });
                    }
                }
                // Published for every runtime setup, including bookmark placement, and read
                // unconditionally by Run when runtime values are chosen.
                result.Add(new DataDescription(typeof(bool), ADD_IMAGE_BEHIND_TEXT_INPUT) { SortIndex = 11 });
            }

            return result.ToArray();
        }
    }

    /// <summary>
    /// Constant mappings for three boolean inputs, with values that match the field defaults for
    /// aspect ratio, all pages and behind text.
    /// </summary>
    public IInputMapping[] DefaultInputs
    {
        get
        {
            return new IInputMapping[]
            {
                new ConstantInputMapping() { InputDataName = MAINTAIN_ASPECT_RATIO_INPUT, Value = true },
                new ConstantInputMapping() { InputDataName = ADD_TO_ALL_PAGES_INPUT, Value = true },
                new ConstantInputMapping() { InputDataName = ADD_IMAGE_BEHIND_TEXT_INPUT, Value = false }
            };
        }
    }
        
    /// <summary>
    /// One outcome, "Done", carrying the rebuilt Word file as a FileData output.
    /// </summary>
    public OutcomeScenarioData[] OutcomeScenarios
    {
        get
        {
            return new OutcomeScenarioData[]
            {
                new OutcomeScenarioData(PATH_DONE,
                    new DataDescription(new QuameVex(typeof(FileData)), WORD_DOCUMENT_RESULT_OUTPUT)
                ),
            };
        }
    }
        
    /// <summary>
    /// Validates the file inputs, resolves settings, opens the document, inserts and sizes the
    /// shape, positions it relative to the page, copies it into headers if needed, then saves to
    /// Docx. Each failure is reported as a LoggedException and no output is returned.
    /// </summary>
    public ResultData Run(StepStartData data)
    {
        if (!data.Data.ContainsKey(WORD_DOCUMENT_INPUT))
        {
            throw new LoggedException("Word Document input missing");
        }
        if (!data.Data.ContainsKey(IMAGE_INPUT))
        {
            throw new LoggedException("Image input missing");
        }
            
        FileData inputWordDocument = (FileData)data.Data[WORD_DOCUMENT_INPUT];
        FileData image = (FileData)data.Data[IMAGE_INPUT];
        // A FileData with null Contents is rejected here as well as a null value, because both the
        // document loader and the image decoder below read Contents.
        if (inputWordDocument == null || inputWordDocument.Contents == null)
        {
            throw new LoggedException("Word Document input is null or is not a valid file");
        }
        if (image == null || image.Contents == null)
        {
            throw new LoggedException("Image input is null or is not a valid file");
        }

        // The Aspose Words license is set before any Aspose call, which begins with loading the
        // document.
        DocumentManagementMethods.SetLicenseWords();
            
        // Local copies let runtime inputs override settings for this run only, leaving the
        // configured fields of the step unchanged for later runs.
        bool addImageBehindText = this.addImageBehindText;
        float widthInPoints = this.widthInPoints;
        float heightInPoints = this.heightInPoints;
        float widthPercentage = this.widthPercentage;
        float heightPercentage = this.heightPercentage;
        bool maintainImageAspectRatio = this.maintainImageAspectRatio;
        string bookmark = this.bookmark;
        bool addToAllPages = this.addToAllPages;
        VerticalPlacement verticalPlacement = this.verticalPlacement;
        HorizontalPlacement horizontalPlacement = this.horizontalPlacement;
        float verticalOffsetInPoints = this.verticalOffsetInPoints;
        float horizontalOffsetInPoints = this.horizontalOffsetInPoints;
        float verticalOffsetPercentage = this.verticalOffsetPercentage;
        float horizontalOffsetPercentage = this.horizontalOffsetPercentage;
            
        if (ChooseValuesAtRuntime)
        {
            // The pattern "as bool? == true" treats a null or non-bool value as false instead of
            // throwing.
            addImageBehindText = data.Data[ADD_IMAGE_BEHIND_TEXT_INPUT] as bool? == true;
            
            if (ImageSizePreference == ImageSizePreference.Points)
            {
                // Null is checked before the float? cast so that a missing value gives a clear
                // message; .Value would otherwise throw its own exception.
                if (data.Data[WIDTH_POINTS_INPUT] == null)
                {
                    throw new LoggedException("Width in points missing");
                }
                if (data.Data[HEIGHT_POINTS_INPUT] == null)
                {
                    throw new LoggedException("Height in points missing");
                }
                    
                widthInPoints = (data.Data[WIDTH_POINTS_INPUT] as float?).Value;
                heightInPoints = (data.Data[HEIGHT_POINTS_INPUT] as float?).Value;
            }
            else if (ImageSizePreference == ImageSizePreference.Percentage)
            {
                if (data.Data[WIDTH_PERCENTAGE_INPUT] == null)
                {
                    throw new LoggedException("Width percentage missing");
                }
                if (data.Data[HEIGHT_PERCENTAGE_INPUT] == null)
                {
                    throw new LoggedException("Height percentage missing");
                }
                    
                widthPercentage = (data.Data[WIDTH_PERCENTAGE_INPUT] as float?).Value;
                heightPercentage = (data.Data[HEIGHT_PERCENTAGE_INPUT] as float?).Value;
            }
                
            // Only read when InputData published it, that is for any preference other than
            // DetectImageSize.
            if (ImageSizePreference != ImageSizePreference.DetectImageSize)
            {
                maintainImageAspectRatio = data.Data[MAINTAIN_ASPECT_RATIO_INPUT] as bool? == true;
            }
            
            if (AddImageAtBookmark)
            {
                // A null or non-string value gives a null bookmark, which is rejected later, once
                // the document is open, with "Bookmark not specified".
                bookmark = data.Data[BOOKMARK_INPUT] as string;
            }
            else
            {
                // With a bookmark, addToAllPages keeps its field value, which the
                // AddImageAtBookmark setter has already forced to false.
                addToAllPages = data.Data[ADD_TO_ALL_PAGES_INPUT] as bool? == true;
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

                    verticalOffsetInPoints = (data.Data[VERTICAL_OFFSET_POINTS_INPUT] as float?).Value;
                    horizontalOffsetInPoints = (data.Data[HORIZONTAL_OFFSET_POINTS_INPUT] as float?).Value;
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
                    
                // A value that is not the expected enum type falls back to Center rather than
                // failing the run.
                verticalPlacement = data.Data[VERTICAL_PLACEMENT_INPUT] as VerticalPlacement? ?? VerticalPlacement.Center;
                horizontalPlacement = data.Data[HORIZONTAL_PLACEMENT_INPUT] as HorizontalPlacement? ?? HorizontalPlacement.Center;
            }
        }
            
        var document = DocumentManagementMethods.GetWordDocFromFileData(inputWordDocument);
        DocumentBuilder builder = new DocumentBuilder(document);
        // Rejects a document with no sections before FirstSection and the page setup below are
        // used.
        if (document.Sections?[0] == null)
        {
            throw new LoggedException("Word document is invalid: Does not contain any sections");
        }
        // When the first body node is a checkbox content control, an empty paragraph is put in
        // front of it, so the move to document start lands on that paragraph rather than on the
        // checkbox.
        if (document.FirstSection.Body.FirstChild.NodeType == NodeType.StructuredDocumentTag && (document.FirstSection.Body.FirstChild as StructuredDocumentTag).SdtType == SdtType.Checkbox)
        {
            document.FirstSection.Body.InsertBefore(new Paragraph(document), document.FirstSection.Body.FirstChild);
        }
        builder.MoveToDocumentStart();
            
        // Page size comes from the first section only, and is used for every percentage size and
        // offset, including for headers of sections with other page sizes.
        double pageWidthInPoints = document.Sections[0].PageSetup.PageWidth;
        double pageHeightInPoints = document.Sections[0].PageSetup.PageHeight;

        if (AddImageAtBookmark)
        {
            if (string.IsNullOrEmpty(bookmark))
            {
                throw new LoggedException("Bookmark not specified");
            }
            // MoveToBookmark returns false when no bookmark has that name; on success the
            // builder's cursor, and so the inserted image, is at the bookmark.
            if (!builder.MoveToBookmark(bookmark))
            {
                throw new LoggedException("Bookmark not found");
            }
        }

        Shape shape;
        if (addToAllPages)
        {
            // For header placement the shape is built on its own, outside the document tree, and
            // given the image's natural size; it is placed in a paragraph and cloned into headers
            // near the end of Run.
            shape = new Shape(document, ShapeType.Image);
            shape.ImageData.SetImage(SKBitmap.Decode(image.Contents));
            shape.Width = shape.ImageData.ImageSize.WidthPoints;
            shape.Height = shape.ImageData.ImageSize.HeightPoints;
        }
        else
        {
            // Inserts the image at the builder's cursor, which is the document start or the
            // bookmark chosen above.
            shape = builder.InsertImage(image.Contents);
        }
            
        // Unlocked so that width and height can be set independently by the size switch and the
        // ratio step.
        shape.AspectRatioLocked = false;
            
        switch (ImageSizePreference)
        {
            case ImageSizePreference.Points:
                shape.Width = widthInPoints;
                shape.Height = heightInPoints;
                break;
            case ImageSizePreference.Percentage:
                shape.Width = pageWidthInPoints * widthPercentage / 100;
                shape.Height = pageHeightInPoints * heightPercentage / 100;
                break;
            case ImageSizePreference.DetectImageSize:
                shape.Width = shape.ImageData.ImageSize.WidthPoints;
                shape.Height = shape.ImageData.ImageSize.HeightPoints;
                break;
        }
            
        // The aspect ratio is kept only for sizes chosen by points or percentage. DetectImageSize
        // already uses the image's own proportions. The image is read a second time with
        // SkiaSharp, and only the ratio of its pixel width to height is used.
        if (maintainImageAspectRatio && ImageSizePreference != ImageSizePreference.DetectImageSize)
        {
            float imageWidth, imageHeight;
            using (MemoryStream imageStream = new MemoryStream(image.Contents))
            {
                try
                {
                    using (var img = SKCodec.Create(imageStream))
                    {
                        imageWidth = img.Info.Width;
                        imageHeight = img.Info.Height;
                    }
                }
                catch
                {
                    throw new LoggedException("Image could not be read");
                }
            }
            // A zero width or height would make the ratio below divide by zero or give infinity,
            // so such images are rejected.
            if (imageWidth <= 0 || imageHeight <= 0)
            {
                throw new LoggedException("Image could not be read, or has size less than 1x1");
            }
            var originalAspectRatio = (float)(shape.Width / shape.Height);
            // Use whichever would make it fit. Do not crop.
            var ratio = imageWidth / imageHeight / originalAspectRatio;
            // The box from the size step is shrunk along one side so that it fits the image's
            // proportions. Box 200x100 (ratio 2) with a 400x400 image: ratio is 1/2 = 0.5, so
            // width becomes 100. With an 800x200 image: ratio is 4/2 = 2, so height becomes 50.
            if (ratio > 1)
            {
                shape.Height /= ratio;
            }
            else
            {
                shape.Width *= ratio;
            }
        }
            
        // Offsets and alignments below are measured from the page edges, not from the paragraph or
        // the margins.
        shape.RelativeVerticalPosition = RelativeVerticalPosition.Page;
        shape.RelativeHorizontalPosition = RelativeHorizontalPosition.Page;
        double horizontalOffset, verticalOffset;
        if (ChooseOffsetsInPoints)
        {
            horizontalOffset = horizontalOffsetInPoints;
            verticalOffset = verticalOffsetInPoints;
        }
        else
        {
            // Percentage offsets are fractions of the first section's page size; 10 percent of a
            // 792-point page height gives 79.2 points.
            horizontalOffset = pageWidthInPoints * horizontalOffsetPercentage / 100;
            verticalOffset = pageHeightInPoints * verticalOffsetPercentage / 100;
        }
        switch (verticalPlacement)
        {
            case VerticalPlacement.Center:
                shape.VerticalAlignment = VerticalAlignment.Center;
                break;
            case VerticalPlacement.Top:
                // Only an offset of exactly zero uses the alignment; any other value, negative
                // included, switches to an absolute Top position.
                if (verticalOffset == 0)
                {
                    shape.VerticalAlignment = VerticalAlignment.Top;
                }
                else
                {
                    shape.VerticalAlignment = VerticalAlignment.None;
                    shape.Top = verticalOffset;
                }
                break;
            case VerticalPlacement.Bottom:
                if (verticalOffset == 0)
                {
                    shape.VerticalAlignment = VerticalAlignment.Bottom;
                }
                else
                {
                    shape.VerticalAlignment = VerticalAlignment.None;
                    // Measured from the page bottom: page 792, shape height 100 and offset 36 give
                    // Top = 792 - 100 - 36 = 656.
                    shape.Top = pageHeightInPoints - shape.Height - verticalOffset;
                }
                break;
        }
            
        switch (horizontalPlacement)
        {
            case HorizontalPlacement.Center:
                shape.HorizontalAlignment = HorizontalAlignment.Center;
                break;
            case HorizontalPlacement.Left:
                if (horizontalOffset == 0)
                {
                    shape.HorizontalAlignment = HorizontalAlignment.Left;
                }
                else
                {
                    shape.HorizontalAlignment = HorizontalAlignment.None;
                    // Left placement sets the shape's left edge directly at the offset from the
                    // page's left edge.
                    shape.Left = horizontalOffset;
                }
                break;
            case HorizontalPlacement.Right:
                if (horizontalOffset == 0)
                {
                    shape.HorizontalAlignment = HorizontalAlignment.Right;
                }
                else
                {
                    shape.HorizontalAlignment = HorizontalAlignment.None;
                    // Measured from the page's right edge: page 612, shape width 200 and offset 36
                    // give Left = 612 - 200 - 36 = 376.
                    shape.Left = pageWidthInPoints - shape.Width - horizontalOffset;
                }
                break;
        }
            
        // At a bookmark the image flows inline with the text; in other cases it floats with no
        // wrapping, so text is not pushed aside.
        shape.WrapType = AddImageAtBookmark ? WrapType.Inline : WrapType.None;
        // Applied in every placement case, so a floating or header image can sit behind or in
        // front of the text.
        shape.BehindText = addImageBehindText;
            
        if (addToAllPages)
        {
            // The host paragraph is never inserted into the body itself; each header gets a deep
            // clone, so every header owns a separate copy of the shape.
            Paragraph imageParagraph = new Paragraph(document);
            imageParagraph.AppendChild(shape);

            // Primary, first-page and even headers all get the image, so it shows whichever of
            // these header types a section displays.
            foreach (Section section in document.Sections)
            {
                EnsureHeaderAndInsertParagraph(imageParagraph, section, HeaderFooterType.HeaderPrimary);
                EnsureHeaderAndInsertParagraph(imageParagraph, section, HeaderFooterType.HeaderFirst);
                EnsureHeaderAndInsertParagraph(imageParagraph, section, HeaderFooterType.HeaderEven);  
            }
        }
            
        byte[] resultContents;
        using (MemoryStream outStream = new MemoryStream())
        {
            // The output is always Docx, whatever the input format, and it keeps the input's file
            // name.
            builder.Document.Save(outStream, SaveFormat.Docx);
            resultContents = outStream.ToArray();
        }

        return new ResultData(PATH_DONE, new KeyValuePair<string, object>(WORD_DOCUMENT_RESULT_OUTPUT, new FileData(inputWordDocument.FileName, resultContents)));
    }

    /// <summary>
    /// Gets the section's header of the given type, creating and adding an empty one if it is
    /// missing, then appends a deep clone of the paragraph after any existing header content.
    /// </summary>
    private static void EnsureHeaderAndInsertParagraph(Paragraph paragraph, Section section, HeaderFooterType headerType)
    {
        var headerFooter = section.HeadersFooters[headerType];
        if (headerFooter == null)
        {
            headerFooter = new HeaderFooter(section.Document, headerType);
            section.HeadersFooters.Add(headerFooter);
        }
        headerFooter.AppendChild(paragraph.Clone(true));
    }

    /// <summary>
    /// Checks only designer-set values: when ChooseValuesAtRuntime is set no issues are raised and
    /// runtime inputs are checked by Run. Every issue found is Fatal.
    /// </summary>
    public ValidationIssue[] GetValidationIssues()
    {
        List<ValidationIssue> issues = new List<ValidationIssue>();
            
        if (!ChooseValuesAtRuntime)
        {
            if (ImageSizePreference == ImageSizePreference.Points)
            {
                // Zero and negative sizes are rejected here because they would give an empty or
                // inverted shape.
                if (WidthInPoints <= 0)
                {
                    issues.Add(new ValidationIssue(
                        this,
                        "Width must be a positive value",
                        "",
                        BreakLevel.Fatal));
                }
                if (HeightInPoints <= 0)
                {
                    issues.Add(new ValidationIssue(
                        this,
                        "Height must be a positive value",
                        "",
                        BreakLevel.Fatal));
                }
            }
            else if (ImageSizePreference == ImageSizePreference.Percentage)
            {
                if (WidthPercentage <= 0)
                {
                    issues.Add(new ValidationIssue(
                        this,
                        "Width percentage must be a positive value",
                        "",
                        BreakLevel.Fatal));
                }
                if (HeightPercentage <= 0) 
                {
                    issues.Add(new ValidationIssue(
                        this,
                        "Height percentage must be a positive value",
                        "",
                        BreakLevel.Fatal));
                }
            }
            // Matches the check in Run, but catches a missing bookmark at design time.
            if (AddImageAtBookmark && string.IsNullOrEmpty(Bookmark))
            {
                issues.Add(new ValidationIssue(
                    this,
                    "Bookmark not specified",
                    "",
                    BreakLevel.Fatal));
            }
        }
        
        return issues.ToArray();
    }

    #region INotifyPropertyChanged Members

    /// <summary>
    /// Raised by the property setters; the designer listens to rebuild visible properties and the
    /// input list.
    /// </summary>
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Does nothing when no handler is attached; otherwise it sends the given name, which may be a
    /// property other than the one being set, such as InputData.
    /// </summary>
    private void OnPropertyChanged(string propertyName)
    {
        if (this.PropertyChanged != null)
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    #endregion
}
