using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aspose.Cells;
using Aspose.Pdf.Devices;
using TorveNor.Data.DataTypes;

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

        /// <summary>
        /// A path for a new file with the given extension (".pdf", ".png" ...) in the temporary
        /// folder. The file is not made; the caller writes it and deletes it when done.
        /// </summary>
        public static string CreateTemporaryFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + extension);
        }

        public static Aspose.Pdf.Document GetPdfDocFromFileData(FileData fileData)
        {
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
            IEnumerable<int> pageNumbers = Enumerable.Range(1, pageCount);
            if (pageRanges != null && pageRanges.Length > 0)
            {
                SortedSet<int> selected = new SortedSet<int>();
                foreach (PageRange range in pageRanges)
                {
                    int start = range.StartPageOrSinglePage ?? 1;
                    int end = range.Type == PageRangeType.Single ? start
                        : range.Type == PageRangeType.Range ? (range.EndPage ?? start)
                        : pageCount;
                    for (int i = Math.Max(start, 1); i <= Math.Min(end, pageCount); i++)
                    {
                        selected.Add(i);
                    }
                }
                pageNumbers = selected;
            }

            List<string> paths = new List<string>();
            PngDevice device = new PngDevice(new Resolution(300));
            foreach (int pageNumber in pageNumbers)
            {
                string path = CreateTemporaryFile(".png");
                paths.Add(path);
                device.Process(pdfDocument.Pages[pageNumber], path);
            }
            return paths;
        }
    }
}
