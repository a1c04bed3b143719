/*
 * Provides a PageRange setting that checks itself, plus a set of static PDF steps built on
 * Aspose.Pdf that convert, read text or barcodes from, delete pages of, split and password-protect
 * PDFs passed in as FileData. Each step sets the PDF license first and then loads the document
 * through DocumentManagementMethods. Steps that render or save write to temporary files, read them
 * back into FileData and then delete them. The delete and split steps pass each PageRange to
 * CheckPageRange, which checks it against the document's page count, and then expand it into
 * 1-based page numbers.
 */
using Aspose.Pdf;
using Aspose.Pdf.Devices;
using Aspose.Pdf.Facades;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.Serialization;
using Rectangle = Aspose.Pdf.Rectangle;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    /// <summary>
    /// One span of 1-based pages. Single reads only StartPageOrSinglePage, Range reads both numbers
    /// inclusively, and ToEnd runs from the start page to the document's last page.
    /// </summary>
    [Writable]
    [DataContract]
    public class PageRange : IValidationSource
    {
        [WritableValue]
        [PropertyClassification("Page Range Type", 0)]
        [DataMember]
        public PageRangeType Type { get; set; }

        [WritableValue]
        [PropertyClassification("Start Page / Single Page", 1)]
        [DataMember]
        public Nullable<int> StartPageOrSinglePage { get; set; }

        /// <summary>
        /// Hidden when Type is Single or ToEnd, because only Range reads EndPage.
        /// </summary>
        [WritableValue]
        [PropertyClassification("End Page", 2)]
        [PropertyHiddenByValue("Type", PageRangeType.Single, true)]
        [PropertyHiddenByValue("Type", PageRangeType.ToEnd, true)]
        [DataMember]
        public Nullable<int> EndPage { get; set; }
        
        /// <summary>
        /// Example labels: Range 2..5 gives "Pages 2 - 5", ToEnd from 3 gives "Pages 3 - End", and
        /// any other type gives "Page n". A null page number formats as empty text.
        /// </summary>
        public override string ToString()
        {
            if (this.Type == PageRangeType.Range)
            {
                return String.Format("Pages {0} - {1}", StartPageOrSinglePage, EndPage);
            }
            else if (this.Type == PageRangeType.ToEnd)
            {
                return String.Format("Pages {0} - End", StartPageOrSinglePage);
            }
            else
            {
                return String.Format("Page {0}", StartPageOrSinglePage);
            }
        }

        /// <summary>
        /// Design-time checks that collect every problem instead of stopping at the first, all at
        /// Fatal level. Nothing here knows the document's page count; CheckPageRange checks that at
        /// run time.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            if (!this.StartPageOrSinglePage.HasValue)
            {
                issues.Add(new ValidationIssue(this, "Start/Single Page is required", "", BreakLevel.Fatal));
            }
            else if (this.StartPageOrSinglePage.Value <= 0)
            {
                issues.Add(new ValidationIssue(this, "Page numbers start at 1", "", BreakLevel.Fatal));
            }

            if (this.Type == PageRangeType.Range)
            {
                if (!this.EndPage.HasValue)
                {
                    issues.Add(new ValidationIssue(this, "End Page is required for ranges", "", BreakLevel.Fatal));
                }

                // The order is compared only when both numbers exist, so a missing value yields
                // only its own "required" message.
                if (this.StartPageOrSinglePage.HasValue && this.EndPage.HasValue)
                {
                    if (this.StartPageOrSinglePage.Value > this.EndPage.Value)
                    {
                        issues.Add(new ValidationIssue(this, "Start page can't be after end page", "", BreakLevel.Fatal));
                    }
                }
            }
            
            return issues.ToArray();
        }
    }
    

    [AutoRegisterMethodsOnClass(true, "Data", "PDF", RegisterForAgents = true)]
    [ShapeImageAndColorProvider(null, "flow step images|type_pdf.svg")]
    public static class PdfManagementSteps
    {
 
        private static Document GetPdfDocFromFileData(FileData fileData)
        {
            return DocumentManagementMethods.GetPdfDocFromFileData(fileData);
        }

        /// <summary>
        /// Renders each page to its own 300 dpi PNG and returns them in page order.
        /// </summary>
        [AutoRegisterMethod("Convert PDF To PNG Images", false)]
        public static FileData[] ConvertPdfToPngImages(FileData PdfDocument)
        {
            DocumentManagementMethods.SetLicensePdf();
            PageCollection pages = GetPdfDocFromFileData(PdfDocument).Pages;
            List<string> paths = new List<string>();
            List<FileData> result = new List<FileData>();
            try
            {
                // Aspose page collections are 1-based, so the loop runs from 1 to Count inclusive.
                for (int i = 1; i <= pages.Count; i++)
                {
                    Aspose.Pdf.Page page = pages[i];
                    string path = DocumentManagementMethods.CreateTemporaryFile(".png");
                    // The path is recorded before rendering, so the finally block deletes it even
                    // if Process or reading the file throws.
                    paths.Add(path);
                    PageDevice device = new PngDevice(new Resolution(300));
                    device.Process(page, path);
                    FileData thisFile = FileData.ReadFileData(path);
                    // ChangeExtension with null strips the extension, so "report.pdf", page 2
                    // becomes "reportPage2.png".
                    thisFile.FileName = Path.ChangeExtension(PdfDocument.FileName, null) + string.Format("Page{0}.png", i);
                    result.Add(thisFile);
                }

                // The finally block runs after the array is built, so every temporary PNG has
                // already been read into memory before it is deleted.
                return result.ToArray();
            }
            finally
            {
                foreach (var path in paths)
                {
                    File.Delete(path);
                }
            }
        }

        [AutoRegisterMethod("Convert PDF To TIFF Image", false)]
        public static FileData ConvertPdfToTiffImage(FileData PdfDocument)
        {
            DocumentManagementMethods.SetLicensePdf();
            Document pdfDoc = GetPdfDocFromFileData(PdfDocument);
            string path = DocumentManagementMethods.CreateTemporaryFile(".tif");
            try
            {
                // The whole document goes through one TiffDevice call into a single LZW-compressed
                // file at 300 dpi.
                var settings = new TiffSettings
                {
                    Compression = CompressionType.LZW
                };
                DocumentDevice device = new TiffDevice(new Resolution(300), settings);
                device.Process(pdfDoc, path);
                FileData thisFile = FileData.ReadFileData(path);
                thisFile.FileName = Path.ChangeExtension(PdfDocument.FileName, ".tif");
                return thisFile;
            }
            finally
            {
                File.Delete(path);
            }
        }

        [AutoRegisterMethod("Convert Image to PDF", false)]
        public static FileData ConvertImageToPdf(FileData Image)
        {
            DocumentManagementMethods.SetLicensePdf();
            // A null FileData and null Contents both end up here, because of the null-conditional
            // access.
            if (Image?.Contents == null)
                throw new ArgumentException("Image is null or missing");

            var doc = new Aspose.Pdf.Document();
            var page = doc.Pages.Add();
            // Zero margins let the image fill the page edge to edge.
            page.PageInfo.Margin.Bottom = 0;
            page.PageInfo.Margin.Top = 0;
            page.PageInfo.Margin.Left = 0;
            page.PageInfo.Margin.Right = 0;

            var imageStream = new MemoryStream(Image.Contents);
            // The Bitmap is used only for its pixel size. The page width, height and crop box take
            // those same numbers, so an 800x600 image gives an 800 by 600 page.
            var drawing = new Bitmap(imageStream);
            page.PageInfo.Height = drawing.Height;
            page.PageInfo.Width = drawing.Width;
            page.CropBox = new Aspose.Pdf.Rectangle(0, 0, drawing.Width, drawing.Height);
            var asposeImage = new Aspose.Pdf.Image {ImageStream = imageStream};

            page.Paragraphs.Add(asposeImage);

            var pdfStream = new MemoryStream();
            // The PDF is saved to memory. ToArray returns the whole buffer whatever the stream
            // position is.
            doc.Save(pdfStream);

            return new FileData(Path.ChangeExtension(Image.FileName, ".pdf"), pdfStream.ToArray());
        }

        [AutoRegisterMethod("Recognize Text From PDF", false)]
        public static string RecognizeTextFromPdf(FileData PdfDocument)
        {
            DocumentManagementMethods.SetLicensePdf();
            // Null page ranges are passed here, while the barcode step forwards the caller's
            // ranges. The temporary images are deleted only after recognition returns.
            List<string> tempFilePaths = DocumentManagementMethods.CreateTemporaryImageFilesFromPdf(GetPdfDocFromFileData(PdfDocument), null);
            var ret = DocumentManagementMethods.RecognizeTextImage(tempFilePaths);
            foreach (var filePath in tempFilePaths)
            {
                File.Delete(filePath);
            }
            return ret;
        }
        
        [AutoRegisterMethod("Recognize Bar/QR Codes From PDF", false)]
        public static string[] RecognizeBarcodesFromPdf(
            FileData PdfDocument, 
            [PropertyClassification("Specify Barcode Types (Optional)", 1)]
            [IgnoreMappingDefault]
            BarCodeType[] barcodeTypes = null, 
            [PropertyClassification("Specify Pages (Optional)", 2)]
            [IgnoreMappingDefault]
            PageRange[] pageRanges = null
            )
        {
            DocumentManagementMethods.SetLicensePdf();
            List<string> tempFilePaths = DocumentManagementMethods.CreateTemporaryImageFilesFromPdf(GetPdfDocFromFileData(PdfDocument), pageRanges);
            List<string[]> barcodes = new List<string[]>();
            foreach (var filePath in tempFilePaths)
            {
                // A null barcodeTypes is passed on unchanged. Each image is deleted as soon as it
                // has been scanned.
                string[] imageBarcodes = DocumentManagementMethods.RecognizeBarcodesFromImage(filePath, barcodeTypes);
                barcodes.Add(imageBarcodes);
                File.Delete(filePath);
            }
            // Results are flattened in image order: page results ["A"], [] and ["B","C"] become
            // ["A","B","C"].
            return barcodes.SelectMany(x => x).ToArray();
        }
        
        [AutoRegisterMethod("Delete Pages From PDF", false)]
        public static FileData DeletePagesFromPdf(FileData PdfDocument, [PropertyClassification("Pages to Remove", 1)]PageRange[] pageRanges)
        {
            DocumentManagementMethods.SetLicensePdf();

            // Both inputs are required. A null FileData or null Contents is reported under
            // PdfDocument's name.
            if (PdfDocument?.Contents == null) { throw new ArgumentNullException(nameof(PdfDocument)); }
            if (pageRanges == null) { throw new ArgumentNullException(nameof(pageRanges)); }

            var doc = GetPdfDocFromFileData(PdfDocument);
            int docPageCount = doc.Pages.Count;
            // A set, so overlapping ranges name a page once: ranges 2-4 and Single 3 give {2,3,4}.
            HashSet<int> listOfPagesToDelete = new HashSet<int>();
            
            foreach (var range in pageRanges)
            {
                // Throws before expansion if the range is null, has no start, or falls outside the
                // document. This is what makes the Value reads below succeed. A range of any other
                // type passes the check but adds no pages.
                CheckPageRange(range, docPageCount);
                if (range.Type == PageRangeType.Single)
                {
                    listOfPagesToDelete.Add(range.StartPageOrSinglePage.Value);
                }
                else if (range.Type == PageRangeType.Range)
                {
                    int counter = range.StartPageOrSinglePage.Value;
                    while (counter <= range.EndPage.Value)
                    {
                        listOfPagesToDelete.Add(counter);
                        counter++;
                    }
                }
                else if (range.Type == PageRangeType.ToEnd)
                {
                    for (int i = range.StartPageOrSinglePage.Value; i <= docPageCount; i++)
                    {
                        listOfPagesToDelete.Add(i);
                    }
                }
            }

            // PdfFileEditor works on the original bytes. The Document loaded above is used only
            // for its page count. The output keeps the input file name.
            using (MemoryStream pdfStream = new MemoryStream(PdfDocument.Contents))
            using (MemoryStream outputStream = new MemoryStream())
            {
                PdfFileEditor pdfFileEditor = new PdfFileEditor();

                pdfFileEditor.Delete(pdfStream, listOfPagesToDelete.ToArray(), outputStream);

                return new FileData(PdfDocument.FileName, outputStream.ToArray());
            }
        }

        /// <summary>
        /// Throws ArgumentException for bad input (null range, missing start, start below 1,
        /// missing end or end before start) and InvalidOperationException when a page lies past
        /// lastPage. Example with lastPage 10: Range 8-12 passes the start checks, then fails
        /// because 12 &gt; 10.
        /// </summary>
        internal static void CheckPageRange(PageRange range, int lastPage)
        {
            // Comparing the nullable result with true catches a null range and a null start in one
            // test.
            if (range?.StartPageOrSinglePage.HasValue != true)
            {
                throw new ArgumentException("Null value given for range");
            }

            if (range.StartPageOrSinglePage.Value <= 0)
            {
                throw new ArgumentException($"Valid page numbers start at 1. Input was {range.StartPageOrSinglePage.Value}.");
            }

            if (range.StartPageOrSinglePage.Value > lastPage)
            {
                throw new InvalidOperationException($"Start page ({range.StartPageOrSinglePage.Value}) is outside the page range ({lastPage}) of this document");
            }

            // Only Range is checked for an end page. Single and ToEnd never read EndPage.
            if (range.Type == PageRangeType.Range)
            {
                if (!range.EndPage.HasValue || range.StartPageOrSinglePage.Value > range.EndPage.Value)
                {
                    throw new ArgumentException("Invalid end page number (" + (range.EndPage.ToString() ?? "null") + ") in range");
                }
                if (range.EndPage.Value > lastPage)
                {
                    throw new InvalidOperationException($"End page ({range.EndPage.Value}) is outside the page range ({lastPage}) of this document");
                }
            }
        }

        [AutoRegisterMethod("Split PDF", false)]
        public static FileData[] SplitPagesFromPdf(
            FileData PdfDocument, 
            [PropertyClassification("Output Page Ranges", 1)]
            PageRange[] pageRanges)
        {
            DocumentManagementMethods.SetLicensePdf();

            if (PdfDocument?.Contents == null) { throw new ArgumentNullException(nameof(PdfDocument)); }
            if (pageRanges == null) { throw new ArgumentNullException(nameof(pageRanges)); }

            var doc = GetPdfDocFromFileData(PdfDocument);
            int docPageCount = doc.Pages.Count;
            // One inclusive [first, last] pair per input range, in input order: Single 4 becomes
            // [4,4], and ToEnd from 7 in a 10-page document becomes [7,10].
            int[][] listOfRanges = new int[pageRanges.Length][];

            for (int i = 0; i < pageRanges.Length; i++)
            {
                var range = pageRanges[i];
                CheckPageRange(range, docPageCount);
                if (range.Type == PageRangeType.Single)
                {
                    listOfRanges[i] = new int[] { range.StartPageOrSinglePage.Value, range.StartPageOrSinglePage.Value };
                }
                else if (range.Type == PageRangeType.Range)
                {
                    listOfRanges[i] = new int[] { range.StartPageOrSinglePage.Value, range.EndPage.Value };
                }
                else if (range.Type == PageRangeType.ToEnd)
                {
                    listOfRanges[i] = new int[] { range.StartPageOrSinglePage.Value, docPageCount };
                }
                else
                {
                    // The split step rejects an unknown type, while the delete step ignores it.
                    throw new ArgumentException("Range was of unknown type");
                }

            }
            MemoryStream[] outputStreams;
            using (MemoryStream pdfStream = new MemoryStream(PdfDocument.Contents))
            {
                PdfFileEditor pdfFileEditor = new PdfFileEditor();

                // One stream is expected per pair. The count check keeps the index matched to
                // pageRanges, which the naming loop below relies on.
                outputStreams = pdfFileEditor.SplitToBulks(pdfStream, listOfRanges);

                if (outputStreams.Length != pageRanges.Length)
                {
                    throw new InvalidOperationException(
                        $"Unexpected error: Number of output files ({outputStreams.Length}) does not match number of page ranges ({pageRanges.Length}).");
                }
            }
            FileData[] output = new FileData[outputStreams.Length];
            for (int i = 0; i < outputStreams.Length; i++)
            {
                // Examples for "report.pdf": Range 2-5 gives "report (Pages 2 - 5).pdf", and
                // Single 3 gives "report (Page 3).pdf". ToEnd from 10 in a 10-page file also gives
                // "(Page 10)", because start equals end.
                string name = Path.GetFileNameWithoutExtension(PdfDocument.FileName);
                string ext = Path.GetExtension(PdfDocument.FileName);
                PageRange range = pageRanges[i];
                int endNum;
                if (range.Type == PageRangeType.Range)
                {
                    endNum = range.EndPage.Value;
                }
                else if (range.Type == PageRangeType.ToEnd)
                {
                    endNum = docPageCount;
                }
                else
                {
                    endNum = range.StartPageOrSinglePage.Value;
                }
                string pageString;
                if (range.StartPageOrSinglePage.Value == endNum)
                {
                    pageString = $"Page {range.StartPageOrSinglePage}";
                }
                else
                {
                    pageString = $"Pages {range.StartPageOrSinglePage} - {endNum}";
                }
                string fileName = name + " (" + pageString + ")" + ext;
                output[i] = new FileData(fileName, outputStreams[i].ToArray());
            }
            return output;
        }

        [AutoRegisterMethod("Set PDF Password", false)]
        public static FileData SetPdfPassword(
            [PropertyClassification("PDF Document", 0)]
            FileData pdfDocument,
            [PropertyClassification("Current Password (If Any)", 1)]
            [IgnoreMappingDefault] string currentPassword,
            [PropertyClassification("User Password", 2)]
            string userPassword,
            [PropertyClassification("Owner Password (Optional)", 3)]
            [IgnoreMappingDefault] string ownerPassword)
        {
            DocumentManagementMethods.SetLicensePdf();

            if (pdfDocument?.Contents == null)
            {
                throw new ArgumentNullException(nameof(pdfDocument));
            }

            Document document;
            // With no current password the file loads normally. Otherwise it is opened with that
            // password and decrypted before new encryption is applied.
            if (string.IsNullOrEmpty(currentPassword))
            {
                document = DocumentManagementMethods.GetPdfDocFromFileData(pdfDocument);
            }
            else
            {
                document = new Document(new MemoryStream(pdfDocument.Contents), currentPassword);
                document.Decrypt();
            }

            // A null user password becomes empty. ownerPassword is passed through as given.
            userPassword ??= "";
            string tempPath = DocumentManagementMethods.CreateTemporaryFile(".pdf");
            try
            {
                // Uses AES-128 with all privileges allowed. The result is saved to a temporary
                // file, read back, and given the input's file name.
                document.Encrypt(userPassword, ownerPassword, DocumentPrivilege.AllowAll, CryptoAlgorithm.AESx128, false);
                document.Save(tempPath);
                var result = FileData.ReadFileData(tempPath);
                result.FileName = pdfDocument.FileName;
                return result;
            }
            finally
            {
                File.Delete(tempPath);
            }
        }
    }
}
