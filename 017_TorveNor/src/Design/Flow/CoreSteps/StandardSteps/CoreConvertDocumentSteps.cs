/*
 * Provides workflow steps that convert a document between Word, PDF and Excel formats, or into
 * HTML, using the Aspose Words, Pdf and Cells libraries, plus a small serializable holder for a
 * sheet name and password. Both steps declare one FileData input and a Success and an Error
 * outcome. Run checks the input and then dispatches on ConvertFromType to a per-source converter.
 * That converter sets the matching license, loads the document, saves it to a temporary file or
 * directory, reads the result back into a FileData and deletes the temporary data. Exceptions and
 * unsupported type combinations are turned into an Error outcome carrying a message rather than
 * thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Aspose.Cells;
using Aspose.Words.Saving;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    /// <summary>
    /// Pairs a sheet name with a password; both members carry DataMember and WritableValue, so both
    /// take part in data contract serialization and in the writable-value handling.
    /// </summary>
    [DataContract]
    [Writable]
    public class ExcelSheetInfo
    {
        [DataMember]
        [WritableValue]
        public String Name { get; set; }

        /// <summary>
        /// Unlike Name, the password is marked as password text and excluded from descriptions.
        /// </summary>
        [DataMember]
        [WritableValue]
        [PasswordText]
        [ExcludeInDescription]
        public String Password { get; set; }

        /// <summary>
        /// A null or empty Name displays as "(none)"; any other value, including whitespace only,
        /// is returned unchanged.
        /// </summary>
        public override string ToString()
        {
            if(String.IsNullOrEmpty(Name))
            {
                return "(none)";
            }
            return Name;
        }
    }

    /// <summary>
    /// Converts a Word, PDF or Excel document to HTML. The source type comes from ConvertFromType,
    /// and the result is sent on the "Html Document" output of the Success path.
    /// </summary>
    [Writable]
    [AutoRegisterStep("Convert Document To Html", "Data", "Documents")]
    [ShapeImageAndColorProvider(null, "flow step images|type_doc.svg")]
    public class ConvertDocumentToHtmlStep : ISyncStep, IDataConsumer, IDataProducer, IValidationSource
    {
        /// <summary>
        /// These strings are the keys shared by InputData, OutcomeScenarios and Run; renaming one
        /// in only some of those places breaks the match between what Run reads or returns and what
        /// the step declares.
        /// </summary>
        private const string PATH_ERROR = "Error";
        private const string PATH_SUCCESS = "Success";
        private const string DOCUMENT_INPUT = "Document";
        private const string CONVERTED_DOCUMENT_OUTPUT = "Html Document";
        private const string ERROR_MESSAGE_OUTPUT = "Error Message";

        [WritableValue]
        private DocumentType convertFromType;

        /// <summary>
        /// When true, Word and PDF sources produce one self-contained .html file; when false, they
        /// produce a zip of a folder holding the HTML and its resource files.
        /// </summary>
        [WritableValue]
        private Boolean outputWithImagesEmbedded;

        public DocumentType ConvertFromType
        {
            get
            {
                return this.convertFromType;
            }
            set
            {
                this.convertFromType = value;
            }
        }

        /// <summary>
        /// The visibility of this property is tied to ConvertFromType being Excel, and
        /// ConvertFromExcelToHtml never reads the flag.
        /// </summary>
        [PropertyHiddenByValue("ConvertFromType", DocumentType.Excel, true)]
        public bool OutputWithImagesEmbedded
        {
            get
            {
                return this.outputWithImagesEmbedded;
            }
            set
            {
                this.outputWithImagesEmbedded = value;
            }
        }

        // Sets the InputData to only the Document
        public DataDescription[] InputData
        {
            get
            {
                return new DataDescription[]
                {
                    new DataDescription(new QuameVex(typeof(FileData)), DOCUMENT_INPUT)
                };
            }
        }

        // Sets up the paths and output data
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData(PATH_SUCCESS, new DataDescription[]
                        {
                            new DataDescription(new QuameVex(typeof(FileData)), CONVERTED_DOCUMENT_OUTPUT)
                        }
                    ),
                    new OutcomeScenarioData(PATH_ERROR, new DataDescription[]
                        {
                            new DataDescription(typeof(String), ERROR_MESSAGE_OUTPUT)
                        }
                    )
                };
            }
        }
        /// <summary>
        /// The checks run in a fixed order: a missing or null input, then any exception thrown by
        /// the conversion, then a null result. Each one ends on the Error path with its own
        /// message, so only a non-null converted file reaches Success.
        /// </summary>
        public ResultData Run(StepStartData data)
        {
            // Verify that a Document was even passed in
            if (!data.Data.ContainsKey(DOCUMENT_INPUT) || data.Data[DOCUMENT_INPUT] == null)
            {
                return new ResultData(PATH_ERROR, new KeyValuePair<string, object>(ERROR_MESSAGE_OUTPUT, "Missing input: Document is required."));
            }

            // Pull the Document to work with
            var workingDocument = data.Data[DOCUMENT_INPUT] as FileData;
            FileData convertedDocument = null;

            // Everything basic inside this try block, complex prep work goes outside
            try
            {
                // Failures inside the libraries, such as a file that cannot be loaded, surface
                // here as exceptions, and their Message becomes the error output.
                convertedDocument = ConvertDocumentToHtml(workingDocument, ConvertFromType);
            }
            catch(Exception e)
            {
                return new ResultData(PATH_ERROR, new KeyValuePair<string, object>(ERROR_MESSAGE_OUTPUT, e.Message));
            }

            // Catching extra bugs
            if (convertedDocument == null)
            {
                // Reached when ConvertFromType is not Word, Pdf or Excel, because
                // ConvertDocumentToHtml returns null for any other value.
                return new ResultData(PATH_ERROR, new KeyValuePair<string, object>(ERROR_MESSAGE_OUTPUT, "Unexpected conversion error."));
            }

            return new ResultData(PATH_SUCCESS, new DataPair[] { new DataPair(CONVERTED_DOCUMENT_OUTPUT, convertedDocument) });
        }

        /// <summary>
        /// Returns an empty array for every configuration, so this step never reports a design-time
        /// issue.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> results = new List<ValidationIssue>();

            return results.ToArray();
        }

        /// <summary>
        /// Chooses the converter from the source type alone; the embedding option is read inside
        /// each converter from the instance property.
        /// </summary>
        private FileData ConvertDocumentToHtml(FileData Document, DocumentType ConvertFromType)
        {
            switch (ConvertFromType)
            {
                case DocumentType.Word:
                    return ConvertFromWordToHtml(Document);

                case DocumentType.Pdf:
                    return ConvertFromPdfToHtml(Document);

                case DocumentType.Excel:
                    return ConvertFromExcelToHtml(Document);

                default:
                    return null;
            }
        }

        /// <summary>
        /// The Words license is set before the document is loaded. In the embedded branch the
        /// document is saved as fixed-layout HTML with fonts, CSS and images inside the file, and
        /// the output takes the source name with a new extension, e.g. "report.docx" becomes
        /// "report.html".
        /// </summary>
        private FileData ConvertFromWordToHtml(FileData Document)
        {
            // Stand up / Open the document
            DocumentManagementMethods.SetLicenseWords();
            Aspose.Words.Document wordDoc = DocumentManagementMethods.GetWordDocFromFileData(Document);
            if (OutputWithImagesEmbedded)
            {

                HtmlFixedSaveOptions saveOptions = new HtmlFixedSaveOptions();
                saveOptions.ShowPageBorder = false;
                saveOptions.UseAntiAliasing = true;
                saveOptions.ExportEmbeddedFonts = true;
                saveOptions.ExportEmbeddedCss = true;
                saveOptions.ExportEmbeddedImages = true;

                string tempFile = DocumentManagementMethods.CreateTemporaryFile(".html");
                wordDoc.Save(tempFile, saveOptions);

                FileData output = FileData.ReadFileData(tempFile);
                output.FileName = Path.ChangeExtension(Document.FileName, ".html");

                // The temporary file is deleted only after ReadFileData has loaded its contents.
                File.Delete(tempFile);

                return output;
            }
            // Worked names: "report.docx" gives htmlFileName "report", while a name without a dot,
            // "README", gives "READMEHtml".
            string documentFileName = Path.GetFileName(Document.FileName);
            string htmlFileName = documentFileName.Contains(".") ? Path.ChangeExtension(documentFileName, null) : documentFileName + "Html";

            DirectoryInfo tempHtmlDirectory = FileUtilities.CreateTempDirectory();

            // The layout for "report.docx" is tempRoot/report/report.html, with images, fonts and
            // style.css in tempRoot/report/report_files. The style sheet path is relative to the
            // HTML file, the images alias is the folder name, and the font alias "." is the style
            // sheet's own folder, so the links stay relative once the folder is zipped.
            DirectoryInfo fileNestingDir = tempHtmlDirectory.CreateSubdirectory(htmlFileName);
            DirectoryInfo imagesDirectory = fileNestingDir.CreateSubdirectory(Path.ChangeExtension(documentFileName, null) + "_files");

            // Not outputting with images embedded
            Aspose.Words.Saving.HtmlSaveOptions htmlSaveOptions = new Aspose.Words.Saving.HtmlSaveOptions(Aspose.Words.SaveFormat.Html)
            {
                CssStyleSheetType = CssStyleSheetType.External,
                CssStyleSheetFileName = Path.Combine(imagesDirectory.Name, "style.css"),
                ExportFontResources = true,
                FontsFolder = imagesDirectory.FullName,
                FontsFolderAlias = ".",
                ImagesFolder = imagesDirectory.FullName,
                ImagesFolderAlias = imagesDirectory.Name,
            };

            // Path.ChangeExtension also adds the extension to a name without a dot, so "README" is
            // saved as "README.html" inside the "READMEHtml" folder.
            string outputFilePath = Path.Combine(fileNestingDir.FullName, Path.ChangeExtension(documentFileName, "html"));
            wordDoc.Save(outputFilePath, htmlSaveOptions);

            // The archive is written to the temporary root, beside the nesting folder rather than
            // inside it, so the zip does not include itself; for "report.docx" it is
            // tempRoot/report.zip.
            FileInfo zippedFile = new FileInfo(Path.Combine(tempHtmlDirectory.FullName, Path.ChangeExtension(documentFileName, "zip")));
            ZipUtilities.ZipDirectory(zippedFile, fileNestingDir);
            // The zip bytes must be read before Delete(true) recursively removes the temporary
            // root, because the zip file lives inside that root.
            FileData htmlOutput = FileData.ReadFileData(zippedFile.FullName);

            tempHtmlDirectory.Delete(true);
            
            return htmlOutput;
        }

        /// <summary>
        /// The Pdf license is set before loading. The embedded branch puts every part into the
        /// HTML, saves raster images as embedded PNG page backgrounds and positions letters in em
        /// units with rounding compensation in the CSS, then names the output like the Word path
        /// does.
        /// </summary>
        private FileData ConvertFromPdfToHtml(FileData Document)
        {
            // Stand up / Open the document
            DocumentManagementMethods.SetLicensePdf();
            Aspose.Pdf.Document pdfDoc = DocumentManagementMethods.GetPdfDocFromFileData(Document);
            Aspose.Pdf.HtmlSaveOptions saveOptions = new Aspose.Pdf.HtmlSaveOptions();
            if (OutputWithImagesEmbedded)
            {
                saveOptions.PartsEmbeddingMode = Aspose.Pdf.HtmlSaveOptions.PartsEmbeddingModes.EmbedAllIntoHtml;
                saveOptions.RasterImagesSavingMode = Aspose.Pdf.HtmlSaveOptions.RasterImagesSavingModes.AsEmbeddedPartsOfPngPageBackground;
                saveOptions.LettersPositioningMethod = Aspose.Pdf.HtmlSaveOptions.LettersPositioningMethods.UseEmUnitsAndCompensationOfRoundingErrorsInCss;
                
                String tempFile = DocumentManagementMethods.CreateTemporaryFile(".html");
                pdfDoc.Save(tempFile, saveOptions);

                FileData output = FileData.ReadFileData(tempFile);
                output.FileName = Path.ChangeExtension(Document.FileName, ".html");

                File.Delete(tempFile);

                return output;
            }

            // Not outputting with images embedded
            saveOptions.PartsEmbeddingMode = Aspose.Pdf.HtmlSaveOptions.PartsEmbeddingModes.NoEmbedding;

            string documentFileName = Path.GetFileName(Document.FileName);
            string htmlFileName = documentFileName.Contains(".") ? Path.ChangeExtension(documentFileName, null) : documentFileName + "Html";

            DirectoryInfo tempHtmlDirectory = FileUtilities.CreateTempDirectory();

            DirectoryInfo fileNestingDir = tempHtmlDirectory.CreateSubdirectory(htmlFileName);

            string outputFilePath = Path.Combine(fileNestingDir.FullName, Path.ChangeExtension(documentFileName, "html"));
            pdfDoc.Save(outputFilePath, saveOptions);

            FileInfo zippedFile = new FileInfo(Path.Combine(tempHtmlDirectory.FullName, Path.ChangeExtension(documentFileName, "zip")));
            ZipUtilities.ZipDirectory(zippedFile, fileNestingDir);
            FileData htmlOutput = FileData.ReadFileData(zippedFile.FullName);

            tempHtmlDirectory.Delete(true);

            return htmlOutput;
        }

        /// <summary>
        /// Excel always takes the zipped-folder route with default Cells HTML options, whatever
        /// OutputWithImagesEmbedded is set to. The folder and zip names follow the same pattern as
        /// the other converters.
        /// </summary>
        private FileData ConvertFromExcelToHtml(FileData Document)
        {
            // Stand up / Open the Excel Document
            DocumentManagementMethods.SetLicenseCells();
            Workbook excelDoc = DocumentManagementMethods.GetExcelDocFromFileData(Document);
            Aspose.Cells.HtmlSaveOptions saveOptions = new Aspose.Cells.HtmlSaveOptions();

            String documentFileName = Path.GetFileName(Document.FileName);
            String htmlFileName = documentFileName.Contains(".") ? Path.ChangeExtension(documentFileName, null) : documentFileName + "Html";

            DirectoryInfo tempHtmlDirectory = FileUtilities.CreateTempDirectory();

            DirectoryInfo fileNestingDir = tempHtmlDirectory.CreateSubdirectory(htmlFileName);

            string outputFilePath = Path.Combine(fileNestingDir.FullName, Path.ChangeExtension(documentFileName, "html"));
            excelDoc.Save(outputFilePath, saveOptions);

            FileInfo zippedFile = new FileInfo(Path.Combine(tempHtmlDirectory.FullName, Path.ChangeExtension(documentFileName, "zip")));
            ZipUtilities.ZipDirectory(zippedFile, fileNestingDir);
            FileData htmlOutput = FileData.ReadFileData(zippedFile.FullName);

            tempHtmlDirectory.Delete(true);

            return htmlOutput;
        }
    }

    /// <summary>
    /// Converts between two configured document types. The supported pairs are Word to Pdf or
    /// Excel, Pdf to Word or Excel, and Excel to Pdf or Word; every other pair yields null, which
    /// Run reports as an error.
    /// </summary>
    [Writable]
    [AutoRegisterStep("Convert Document", "Data", "Documents")]
    [ShapeImageAndColorProvider(null, "flow step images|type_doc.svg")]
    public class ConvertDocumentStep : ISyncStep, IDataConsumer, IDataProducer, IValidationSource
    {
        private const string PATH_ERROR = "Error";
        private const string PATH_SUCCESS = "Success";
        private const string DOCUMENT_INPUT = "Document";
        private const string CONVERTED_DOCUMENT_OUTPUT = "Converted Document";
        private const string ERROR_MESSAGE_OUTPUT = "Error Message";

        [WritableValue]
        private DocumentType convertFromType;

        /// <summary>
        /// Read only by Run and GetValidationIssues; each from-type converter switches on this
        /// value.
        /// </summary>
        [WritableValue]
        private DocumentType convertToType;

        public DocumentType ConvertFromType
        {
            get
            {
                return this.convertFromType;
            }
            set
            {
                this.convertFromType = value;
            }
        }

        public DocumentType ConvertToType
        {
            get
            {
                return this.convertToType;
            }
            set
            {
                this.convertToType = value;
            }
        }

        // Sets the InputData to only the Document
        public DataDescription[] InputData
        {
            get
            {
                return new DataDescription[]
                {
                    new DataDescription(new QuameVex(typeof(FileData)), DOCUMENT_INPUT)
                };
            }
        }

        // Sets up the paths and output data
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData(PATH_SUCCESS, new DataDescription[]
                        {
                            new DataDescription(new QuameVex(typeof(FileData)), CONVERTED_DOCUMENT_OUTPUT)
                        }
                    ),
                    new OutcomeScenarioData(PATH_ERROR, new DataDescription[]
                        {
                            new DataDescription(typeof(String), ERROR_MESSAGE_OUTPUT)
                        }
                    )
                };
            }
        }
        /// <summary>
        /// Same flow as the HTML step's Run. A pair like Pdf to Pdf makes the converter return
        /// null, so it reaches the "Unexpected conversion error." branch instead of throwing.
        /// </summary>
        public ResultData Run(StepStartData data)
        {
            // Verify that a Document was even passed in
            if (!data.Data.ContainsKey(DOCUMENT_INPUT) || data.Data[DOCUMENT_INPUT] == null)
            {
                return new ResultData(PATH_ERROR, new KeyValuePair<string, object>(ERROR_MESSAGE_OUTPUT, "Missing input: Document is required."));
            }

            // Pull the Document to work with
            var workingDocument = data.Data[DOCUMENT_INPUT] as FileData;
            FileData convertedDocument = null;

            // Everything basic inside this try block, complex prep work goes outside
            try
            {
                 convertedDocument = ConvertDocument(workingDocument, ConvertFromType, ConvertToType);
            }
            catch(Exception e)
            {
                return new ResultData(PATH_ERROR, new KeyValuePair<string, object>(ERROR_MESSAGE_OUTPUT, e.Message));
            }

            // Catching extra bugs
            if (convertedDocument == null)
            {
                return new ResultData(PATH_ERROR, new KeyValuePair<string, object>(ERROR_MESSAGE_OUTPUT, "Unexpected conversion error."));
            }

            return new ResultData(PATH_SUCCESS, new DataPair[] { new DataPair(CONVERTED_DOCUMENT_OUTPUT, convertedDocument) });
        }

        /// <summary>
        /// Reports the same-type case at design time because every converter's default branch
        /// returns null when the target equals the source, e.g. Word to Word reaches the default
        /// case in ConvertFromWord.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> results = new List<ValidationIssue>();
            if (ConvertFromType == ConvertToType)
            {
                results.Add(new ValidationIssue("From Type and To Type are the same type."));
            }

            return results.ToArray();
        }

        /// <summary>
        /// Static, so it works only from its arguments and never reads instance state; the
        /// from-type picks the converter and the to-type is passed on.
        /// </summary>
        private static FileData ConvertDocument(FileData Document, DocumentType ConvertFromType, DocumentType ConvertToType)
        {
            switch (ConvertFromType)
            {
                case DocumentType.Word:
                    return ConvertFromWord(Document, ConvertToType);

                case DocumentType.Pdf:
                    return ConvertFromPdf(Document, ConvertToType);

                case DocumentType.Excel:
                    return ConvertFromExcel(Document, ConvertToType);

                default:
                    return null;
            }
        }

        private static FileData ConvertFromWord(FileData Document, DocumentType toType)
        {
            // Stand up / Open the document
            DocumentManagementMethods.SetLicenseWords();
            Aspose.Words.Document wordDoc = DocumentManagementMethods.GetWordDocFromFileData(Document);

            // Saving with only a path lets Aspose.Words choose the format from the ".pdf"
            // extension of the temporary file.
            switch (toType)
            {
                case DocumentType.Pdf:
                    // Save the Word Document to Pdf
                    String tempWordPdfFile = DocumentManagementMethods.CreateTemporaryFile(".pdf");
                    wordDoc.Save(tempWordPdfFile);

                    FileData wordPdfOutput = FileData.ReadFileData(tempWordPdfFile);
                    wordPdfOutput.FileName = Path.ChangeExtension(Document.FileName, ".pdf");

                    File.Delete(tempWordPdfFile);

                    return wordPdfOutput;

                case DocumentType.Excel:
                    // Save the Word Document to Excel
                    ConverterDoc2Xls wordToExcel = new ConverterDoc2Xls();
                    DocumentManagementMethods.SetLicenseCells();
                    Workbook workbook = wordToExcel.Convert(wordDoc);
                    
                    String tempWordExcelFile = DocumentManagementMethods.CreateTemporaryFile(".xls");
                    workbook.Save(tempWordExcelFile);

                    FileData wordExcelOutput = FileData.ReadFileData(tempWordExcelFile);
                    wordExcelOutput.FileName = Path.ChangeExtension(Document.FileName, ".xls");

                    File.Delete(tempWordExcelFile);

                    return wordExcelOutput;

                default:
                    return null;
            }
        }

        private static FileData ConvertFromPdf(FileData Document, DocumentType toType)
        {
            // Stand up / Open the document
            DocumentManagementMethods.SetLicensePdf();
            Aspose.Pdf.Document pdfDoc = DocumentManagementMethods.GetPdfDocFromFileData(Document);

            switch (toType)
            {
                case DocumentType.Word:
                    // Save the Pdf Document to Word Docx format
                    String tempPdfWordFile = DocumentManagementMethods.CreateTemporaryFile(".docx");
                    pdfDoc.Save(tempPdfWordFile, Aspose.Pdf.SaveFormat.DocX);

                    FileData pdfWordOutput = FileData.ReadFileData(tempPdfWordFile);
                    pdfWordOutput.FileName = Path.ChangeExtension(Document.FileName, ".docx");

                    File.Delete(tempPdfWordFile);

                    return pdfWordOutput;

                case DocumentType.Excel:
                    // Save the Pdf Document to Excel
                    String tempExcelFile = DocumentManagementMethods.CreateTemporaryFile(".xls");
                    // The Excel save format is written to a ".xls" temporary file, and the output
                    // is given the same extension.
                    pdfDoc.Save(tempExcelFile, Aspose.Pdf.SaveFormat.Excel);

                    FileData pdfExcelOutput = FileData.ReadFileData(tempExcelFile);
                    pdfExcelOutput.FileName = Path.ChangeExtension(Document.FileName, ".xls");

                    File.Delete(tempExcelFile);

                    return pdfExcelOutput;

                default:
                    return null;
            }
        }

        /// <summary>
        /// The workbook is loaded before the switch, so it is also loaded on the Word branch and
        /// the default branch, where it is not used.
        /// </summary>
        private static FileData ConvertFromExcel(FileData Document, DocumentType toType)
        {
            // Stand up / Open the Excel Document
            Workbook excelDoc = DocumentManagementMethods.GetExcelDocFromFileData(Document);
            
            switch (toType)
            {
                case DocumentType.Word:
                    // Converts in two steps through a recursive call: "data.xlsx" first becomes a
                    // PDF FileData named "data.pdf", and then ConvertFromPdf turns that into
                    // "data.docx". An exception in either step propagates to Run.
                    return ConvertFromPdf(ConvertFromExcel(Document, DocumentType.Pdf), DocumentType.Word);

                case DocumentType.Pdf:
                    // Save the Excel Document to Pdf
                    DocumentManagementMethods.SetLicenseCells();
                    String tempExcelPdfFile = DocumentManagementMethods.CreateTemporaryFile(".pdf");
                    excelDoc.Save(tempExcelPdfFile, Aspose.Cells.SaveFormat.Pdf);

                    FileData excelPdfOutput = FileData.ReadFileData(tempExcelPdfFile);
                    excelPdfOutput.FileName = Path.ChangeExtension(Document.FileName, ".pdf");

                    File.Delete(tempExcelPdfFile);

                    return excelPdfOutput;

                default:
                    return null;
            }
        }
    }
}
