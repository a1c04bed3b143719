/*
 * Gives the document steps their common plumbing: licensing the Aspose libraries, loading PDF,
 * Word and Excel documents from FileData bytes, making temporary file paths, and rendering PDF
 * pages to PNG files. Those PNG paths feed the recognizers. RecognizeTextImage runs the tesseract
 * program on each image and joins the text. RecognizeBarcodesFromImage decodes one image with
 * SkiaSharp and reads codes with ZXing, narrowing the formats through GetBarcodeFormats. Callers
 * own every temporary file and must delete it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Aspose.Cells;
using Aspose.Pdf.Devices;
using SkiaSharp;
using TorveNor.Data.DataTypes;
using ZXing;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    /// <summary>
    /// Shared work of the document steps: reading documents from file data, temporary files,
    /// rendering PDF pages and the licences of the document libraries.
    /// </summary>
    public static class DocumentManagementMethods
    {
        /// <summary>
        /// The licence file the document libraries are given. Without it they run in evaluation
        /// mode.
        /// </summary>
        public const string ASPOSE_LICENSE_NAME = "Aspose.Total.lic";

        /// <summary>
        /// Each method licenses just one library, so a step calls the one for the library it uses.
        /// All four read the same licence file.
        /// </summary>
        public static void SetLicenseWords()
        {
            new Aspose.Words.License().SetLicense(ASPOSE_LICENSE_NAME);
        }

        public static void SetLicenseCells()
        {
            new Aspose.Cells.License().SetLicense(ASPOSE_LICENSE_NAME);
        }

        public static void SetLicensePdf()
        {
            new Aspose.Pdf.License().SetLicense(ASPOSE_LICENSE_NAME);
        }

        public static void SetLicenseBarCode()
        {
            new Aspose.BarCode.License().SetLicense(ASPOSE_LICENSE_NAME);
        }

        /// <summary>
        /// A path for a new file with the given extension (".pdf", ".png" ...) in the temporary
        /// folder. The file is not made; the caller writes it and deletes it when done.
        /// </summary>
        public static string CreateTemporaryFile(string extension)
        {
            // A fresh GUID name keeps callers from picking the same path. For example, ".png"
            // gives the temp folder path plus the GUID plus ".png".
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + extension);
        }

        public static Aspose.Pdf.Document GetPdfDocFromFileData(FileData fileData)
        {
            // A null FileData and one with null Contents both throw ArgumentNullException named
            // fileData.
            if (fileData?.Contents == null)
                throw new ArgumentNullException(nameof(fileData));
            return new Aspose.Pdf.Document(new MemoryStream(fileData.Contents));
        }

        public static Aspose.Words.Document GetWordDocFromFileData(FileData fileData)
        {
            if (fileData?.Contents == null)
                throw new ArgumentNullException(nameof(fileData));
            return new Aspose.Words.Document(new MemoryStream(fileData.Contents));
        }

        /// <summary>
        /// A ".xls" file is read as an Excel 97-2003 workbook, any other as xlsx.
        /// </summary>
        public static Workbook GetExcelDocFromFileData(FileData fileData)
        {
            if (fileData?.Contents == null)
                throw new ArgumentNullException(nameof(fileData));
            // The comparison ignores case, so "REPORT.XLS" loads as Excel 97-2003. ".xlsm", ".csv"
            // and a name without an extension are all read as xlsx.
            LoadFormat format = string.Equals(Path.GetExtension(fileData.FileName), ".xls", StringComparison.OrdinalIgnoreCase)
                ? LoadFormat.Excel97To2003
                : LoadFormat.Xlsx;
            return new Workbook(new MemoryStream(fileData.Contents), new LoadOptions(format));
        }

        /// <summary>
        /// Renders the given pages (all pages when no range is given) to PNG files at 300 dpi and
        /// returns their paths in page order. The caller deletes the files.
        /// </summary>
        public static List<string> CreateTemporaryImageFilesFromPdf(Aspose.Pdf.Document pdfDocument, PageRange[] pageRanges)
        {
            int pageCount = pdfDocument.Pages.Count;
            // Aspose.Pdf numbers pages from 1, so the default list is 1 through pageCount.
            IEnumerable<int> pageNumbers = Enumerable.Range(1, pageCount);
            if (pageRanges != null && pageRanges.Length > 0)
            {
                // A SortedSet drops pages named twice and keeps them ascending, so overlapping or
                // unordered ranges give each page once, first to last.
                SortedSet<int> selected = new SortedSet<int>();
                foreach (PageRange range in pageRanges)
                {
                    // A missing start page counts as page 1.
                    int start = range.StartPageOrSinglePage ?? 1;
                    // Single ends where it starts. Range ends at EndPage, or at its start when
                    // EndPage is missing. Any other type runs to the last page.
                    int end = range.Type == PageRangeType.Single ? start
                        : range.Type == PageRangeType.Range ? (range.EndPage ?? start)
                        : pageCount;
                    // Clamping to 1 through pageCount drops out-of-range pages silently. With 5
                    // pages, Range 4-9 adds 4 and 5, and Range 7-8 adds none. If no page survives,
                    // no files are made.
                    for (int i = Math.Max(start, 1); i <= Math.Min(end, pageCount); i++)
                    {
                        selected.Add(i);
                    }
                }
                pageNumbers = selected;
            }

            List<string> paths = new List<string>();
            // One device at 300 dpi renders every page.
            PngDevice device = new PngDevice(new Resolution(300));
            foreach (int pageNumber in pageNumbers)
            {
                string path = CreateTemporaryFile(".png");
                paths.Add(path);
                // Each page goes to its own new file, so the returned list follows the page order.
                device.Process(pdfDocument.Pages[pageNumber], path);
            }
            return paths;
        }
            /// <summary>
        /// The text read from the images, one image after the other, by the tesseract OCR program
        /// (Debian package tesseract-ocr).
        /// </summary>
        public static string RecognizeTextImage(List<string> imageFilePaths)
        {
            StringBuilder text = new StringBuilder();
            // A null list is treated as empty and gives an empty string.
            foreach (string imageFilePath in imageFilePaths ?? new List<string>())
            {
                // UseShellExecute must be false for the output streams to be redirected.
                ProcessStartInfo startInfo = new ProcessStartInfo(TESSERACT_PROGRAM)
                {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false
                };
                // ArgumentList passes each argument as it is, so paths with spaces need no
                // quoting. The output base "stdout" makes tesseract print the text instead of
                // writing a file.
                startInfo.ArgumentList.Add(imageFilePath);
                startInfo.ArgumentList.Add("stdout");
                using (Process process = Process.Start(startInfo))
                {
                    // Standard error is read on a separate task while standard output is read to
                    // the end, so neither pipe can fill up and stall the program.
                    var errorTask = process.StandardError.ReadToEndAsync();
                    string output = process.StandardOutput.ReadToEnd();
                    string error = errorTask.Result;
                    process.WaitForExit();
                    // Any non-zero exit stops the whole call with the error text in the message,
                    // and text from earlier images is lost.
                    if (process.ExitCode != 0)
                        throw new LoggedException("Text recognition failed: " + error);
                    // Outputs are appended with nothing added between them beyond what tesseract
                    // prints.
                    text.Append(output);
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// The program is started by name, so it must be on the search path of the running process.
        /// </summary>
        private const string TESSERACT_PROGRAM = "tesseract";

        /// <summary>
        /// The values of the bar and QR codes found in the image, read by ZXing. Without types, or
        /// with one of the "all" or "most common" choices, every format ZXing reads is looked for.
        /// </summary>
        public static string[] RecognizeBarcodesFromImage(string imageFilePath, BarCodeType[] barcodeTypes)
        {
            using (SKBitmap bitmap = SKBitmap.Decode(imageFilePath))
            {
                // SKBitmap.Decode gives null for a file it cannot decode, and that becomes a
                // LoggedException naming the path.
                if (bitmap == null)
                    throw new LoggedException("Image could not be read: " + imageFilePath);

                // ZXing is handed raw BGRA bytes, so any other colour type is first copied into
                // Bgra8888. A bitmap already in that type is used as it is.
                SKBitmap bgra = bitmap.ColorType == SKColorType.Bgra8888 ? bitmap : bitmap.Copy(SKColorType.Bgra8888);
                try
                {
                    // Four bytes per pixel in B, G, R, A order match the BGRA32 format named here.
                    LuminanceSource source = new RGBLuminanceSource(bgra.Bytes, bgra.Width, bgra.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
                    BarcodeReaderGeneric reader = new BarcodeReaderGeneric();
                    // TryHarder trades speed for a more thorough search of the image.
                    reader.Options.TryHarder = true;
                    List<BarcodeFormat> formats = GetBarcodeFormats(barcodeTypes);
                    // Null means no limit, leaving ZXing's own default formats in place.
                    if (formats != null)
                        reader.Options.PossibleFormats = formats;
                    Result[] results = reader.DecodeMultiple(source);
                    // DecodeMultiple gives null when nothing is found, and that becomes an empty
                    // array.
                    return (results ?? new Result[0]).Select(r => r.Text).ToArray();
                }
                finally
                {
                    // Only a copy made here is disposed. The decoded bitmap is disposed by the
                    // using block.
                    if (!ReferenceEquals(bgra, bitmap))
                        bgra.Dispose();
                }
            }
        }

        private static List<BarcodeFormat> GetBarcodeFormats(BarCodeType[] barcodeTypes)
        {
            // A catch-all choice anywhere in the list wins. For example, {QR, AllSupportedTypes}
            // returns null, so every format is searched, not just QR.
            if (barcodeTypes == null || barcodeTypes.Length == 0
                || barcodeTypes.Any(t => t == BarCodeType.AllSupportedTypes || t == BarCodeType.MostCommonTypes || t == BarCodeType.None))
                return null;

            List<BarcodeFormat> formats = new List<BarcodeFormat>();
            foreach (BarCodeType type in barcodeTypes)
            {
                switch (type)
                {
                    case BarCodeType.Types1D:
                        // Types1D expands to all of ZXing's one-dimensional formats listed here.
                        formats.AddRange(new[] { BarcodeFormat.CODABAR, BarcodeFormat.CODE_39, BarcodeFormat.CODE_93, BarcodeFormat.CODE_128, BarcodeFormat.EAN_8, BarcodeFormat.EAN_13, BarcodeFormat.ITF, BarcodeFormat.MSI, BarcodeFormat.RSS_14, BarcodeFormat.RSS_EXPANDED, BarcodeFormat.UPC_A, BarcodeFormat.UPC_E });
                        break;
                    case BarCodeType.Aztec: formats.Add(BarcodeFormat.AZTEC); break;
                    case BarCodeType.Codabar: formats.Add(BarcodeFormat.CODABAR); break;
                    // Several types share one ZXing format. For example, Code128 and GS1Code128
                    // both add CODE_128, and ISBN, ISMN and ISSN all add EAN_13.
                    case BarCodeType.Code128:
                    case BarCodeType.GS1Code128: formats.Add(BarcodeFormat.CODE_128); break;
                    case BarCodeType.Code39Extended:
                    case BarCodeType.Code39Standard: formats.Add(BarcodeFormat.CODE_39); break;
                    case BarCodeType.Code93Extended:
                    case BarCodeType.Code93Standard: formats.Add(BarcodeFormat.CODE_93); break;
                    case BarCodeType.DataMatrix:
                    case BarCodeType.GS1DataMatrix: formats.Add(BarcodeFormat.DATA_MATRIX); break;
                    case BarCodeType.DatabarExpanded:
                    case BarCodeType.DatabarExpandedStacked: formats.Add(BarcodeFormat.RSS_EXPANDED); break;
                    case BarCodeType.DatabarOmniDirectional:
                    case BarCodeType.DatabarStacked:
                    case BarCodeType.DatabarStackedOmniDirectional:
                    case BarCodeType.DatabarTruncated:
                    case BarCodeType.DatabarLimited: formats.Add(BarcodeFormat.RSS_14); break;
                    case BarCodeType.EAN13:
                    case BarCodeType.ISBN:
                    case BarCodeType.ISMN:
                    case BarCodeType.ISSN: formats.Add(BarcodeFormat.EAN_13); break;
                    case BarCodeType.EAN8: formats.Add(BarcodeFormat.EAN_8); break;
                    case BarCodeType.Interleaved2of5:
                    case BarCodeType.ITF14:
                    case BarCodeType.ITF6: formats.Add(BarcodeFormat.ITF); break;
                    case BarCodeType.MaxiCode: formats.Add(BarcodeFormat.MAXICODE); break;
                    case BarCodeType.MSI: formats.Add(BarcodeFormat.MSI); break;
                    case BarCodeType.Pdf417:
                    case BarCodeType.CompactPdf417:
                    case BarCodeType.MacroPdf417: formats.Add(BarcodeFormat.PDF_417); break;
                    case BarCodeType.QR:
                    case BarCodeType.GS1QR: formats.Add(BarcodeFormat.QR_CODE); break;
                    case BarCodeType.UPCA: formats.Add(BarcodeFormat.UPC_A); break;
                    case BarCodeType.UPCE: formats.Add(BarcodeFormat.UPC_E); break;
                    default:
                        // A type with no mapping fails the whole call rather than being skipped.
                        throw new LoggedException("Bar code type " + type + " can not be read.");
                }
            }
            // Distinct removes repeats. For example, Types1D with Codabar lists CODABAR only once.
            return formats.Distinct().ToList();
        }
    }
}
