/*
 * Wraps Aspose.Pdf to turn HTML into PDF bytes, read, write and describe form fields, merge two
 * PDFs, stamp headers and footers, restrict permissions and remove a password. An HTML conversion
 * first takes a slot from a process-wide semaphore sized by MaxConcurrentConversions. It then lays
 * out a page through DesignPageWithPdfOptions and AddHtmlToPage. Apart from RemovePasswordFromPdf,
 * documents are created through GetPdfDocument, which sets the license before construction.
 * Callers pass in and get back byte arrays or FileData, and page layout sizes arrive in inches and
 * are converted to points on each call.
 */
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using TorveNor.Design.Flow.CoreSteps.PDF;
using TorveNor.Data.DataTypes;
using TorveNor.Modules;


namespace TorveNor.Utilities.Data
{
    public static class PDFUtility
    {

        static PDFUtility()
        {
        }

        /// <summary>
        /// Shared gate for HTML conversions, where null means no limit; setting
        /// MaxConcurrentConversions replaces it with a new semaphore rather than resizing it.
        /// </summary>
        private static System.Threading.SemaphoreSlim conversionSlots;
        private static int? maxConcurrentConversions;

        /// <summary>
        /// How many HTML to PDF conversions may run at once (set from HtmlToPdfSettings); null or
        /// less than 1 leaves them unbounded.
        /// </summary>
        public static int? MaxConcurrentConversions
        {
            get { return maxConcurrentConversions; }
            set
            {
                maxConcurrentConversions = value;
                // A conversion already waiting on or holding the old semaphore keeps it and
                // releases back to it, so a new count only governs acquisitions that start after
                // this assignment. Example: setting 2 admits two conversions and blocks a third
                // until one finishes, while setting 0 admits all of them.
                conversionSlots = value.HasValue && value.Value >= 1 ? new System.Threading.SemaphoreSlim(value.Value) : null;
            }
        }

        /// <summary>
        /// Waits for a free conversion slot; disposing the result frees it.
        /// </summary>
        private static IDisposable AcquireConversionSlot()
        {
            // The field is read once, so the slot releases exactly the semaphore it waited on even
            // if the setter swaps conversionSlots meanwhile.
            System.Threading.SemaphoreSlim slots = conversionSlots;
            if (slots == null)
                return null;
            // Blocks the calling thread with no timeout until a slot is free.
            slots.Wait();
            return new ConversionSlot(slots);
        }

        private sealed class ConversionSlot : IDisposable
        {
            private System.Threading.SemaphoreSlim slots;

            public ConversionSlot(System.Threading.SemaphoreSlim slots)
            {
                this.slots = slots;
            }

            public void Dispose()
            {
                // Interlocked.Exchange clears the reference before releasing, so a second Dispose,
                // even from another thread, does nothing, and one Wait is never matched by two
                // Releases.
                System.Threading.Interlocked.Exchange(ref this.slots, null)?.Release();
            }
        }

        public static byte[] ConvertHtmlToPdf(String html)
        {
            using IDisposable slot = AcquireConversionSlot();
            byte[] pdfBytes = new byte[0];
            // The slot from the using declaration above stays held until the method returns, so
            // saving and GC.Collect also count against the limit. A null or empty html still
            // yields a saved one-page blank PDF, because AddHtmlToPage adds nothing to the page in
            // that case.
            using (Aspose.Pdf.Document doc = GetPdfDocument())
            {

                Aspose.Pdf.Page page = doc.Pages.Add();
                AddHtmlToPage(page, html);

                using (MemoryStream stream2 = new MemoryStream())
                {
                    doc.Save(stream2, Aspose.Pdf.SaveFormat.Pdf);
                    pdfBytes = stream2.ToArray();
                }
                page.Dispose();
            }
            GC.Collect();
            return pdfBytes;
        }

        public static byte[] ConvertHtmlToPdfWithPageSize(String html, float leftMargin, float rightMargin, float topMargin, float bottomMargin, float footerHeight, float pageWidth, float pageHeight, bool paginator, String pageFooter, HorizontalPlacement pageNumberAlignment)
        {
            using IDisposable slot = AcquireConversionSlot();
            byte[] pdfBytes = new byte[0];
            using (Aspose.Pdf.Document doc = GetPdfDocument())
            {

                Aspose.Pdf.Page page = doc.Pages.Add();
                // Layout runs before the HTML is added, while the document has exactly one page,
                // so the footer text is fixed as page 1 of 1. Example: "Page {page_number} of
                // {total_pages}" becomes "Page 1 of 1".
                DesignPageWithPdfOptions(doc, page, leftMargin, rightMargin, topMargin, bottomMargin, footerHeight, pageWidth, pageHeight, paginator, pageFooter, pageNumberAlignment);
                AddHtmlToPage(page, html);

                using (MemoryStream stream2 = new MemoryStream())
                {
                    doc.Save(stream2, Aspose.Pdf.SaveFormat.Pdf);
                    pdfBytes = stream2.ToArray();
                }
                page.Dispose();
            }
            GC.Collect();
            return pdfBytes;
        }

        /// <summary>
        /// Lays out one page: converts the sizes from inches to points, sets the page size,
        /// rectangle and margins, and adds a footer stamp whose text uses the page's number and the
        /// document's page count at the time of the call.
        /// </summary>
        private static void DesignPageWithPdfOptions(Aspose.Pdf.Document document, Aspose.Pdf.Page page, float leftMargin, float rightMargin, float topMargin, float bottomMargin, float footerHeight, float pageWidth, float pageHeight, bool paginator, String pageFooter, HorizontalPlacement pageNumberAlignment)
        {
            if (page != null)
            {
                
                // The parameters are value copies, so these conversions affect only this call, and
                // AddHeaderAndFooter can pass the same inch values for every page. Example: 8.5
                // inches becomes 612 points at 72 points per inch.
                pageWidth = new CyroTec.HtmlToOpenXml.Unit(CyroTec.HtmlToOpenXml.UnitMetric.Inch, pageWidth).ValueInPoint;
                pageHeight = new CyroTec.HtmlToOpenXml.Unit(CyroTec.HtmlToOpenXml.UnitMetric.Inch, pageHeight).ValueInPoint;
                leftMargin = new CyroTec.HtmlToOpenXml.Unit(CyroTec.HtmlToOpenXml.UnitMetric.Inch, leftMargin).ValueInPoint;
                topMargin = new CyroTec.HtmlToOpenXml.Unit(CyroTec.HtmlToOpenXml.UnitMetric.Inch, topMargin).ValueInPoint;
                rightMargin = new CyroTec.HtmlToOpenXml.Unit(CyroTec.HtmlToOpenXml.UnitMetric.Inch, rightMargin).ValueInPoint;
                bottomMargin = new CyroTec.HtmlToOpenXml.Unit(CyroTec.HtmlToOpenXml.UnitMetric.Inch, bottomMargin).ValueInPoint;

                page.Rect = new Aspose.Pdf.Rectangle(leftMargin, topMargin, pageWidth - rightMargin - leftMargin, pageHeight - topMargin - bottomMargin - footerHeight);
                page.SetPageSize(pageWidth, pageHeight);
                page.PageInfo.Margin = new Aspose.Pdf.MarginInfo(leftMargin, bottomMargin, rightMargin, topMargin);

                // If pageFooter is empty and paginator is false, the text stays empty, and an
                // empty stamp is still added below.
                String footerText = String.Empty;
                page.Footer = new Aspose.Pdf.HeaderFooter();
                page.Footer.Margin.Top = bottomMargin;

                if (!String.IsNullOrEmpty(pageFooter))
                {
                    // A custom footer takes precedence over paginator. Example: on page 3 of 5,
                    // "Page {page_number} of {total_pages}" becomes "Page 3 of 5". If document is
                    // null, the count is null and Replace removes that placeholder.
                    footerText = pageFooter
                        .Replace("{page_number}", page.Number.ToString())
                        .Replace("{total_pages}", document?.Pages.Count.ToString());
                }
                else if (paginator)
                {
                    // Default pagination text: page 3 of 5 gives "3 of 5", and a null document
                    // leaves "3 of ".
                    footerText = String.Format("{0} of {1}", page.Number, document?.Pages.Count);
                }

                Aspose.Pdf.HorizontalAlignment horizontalAlignment;
                switch (pageNumberAlignment)
                {
                    case HorizontalPlacement.Center:
                        horizontalAlignment = Aspose.Pdf.HorizontalAlignment.Center;
                        break;
                    case HorizontalPlacement.Right:
                        horizontalAlignment = Aspose.Pdf.HorizontalAlignment.Right;
                        break;
                    case HorizontalPlacement.Left:
                    // Left, and any HorizontalPlacement value not listed here, fall through to
                    // left alignment.
                    default:
                        horizontalAlignment = Aspose.Pdf.HorizontalAlignment.Left;
                        break;
                }

                Aspose.Pdf.TextStamp stamp = new Aspose.Pdf.TextStamp(footerText);
                // Places the stamp the page height less the bottom margin from the top, both in
                // points. Example: an 11-inch page with a half-inch margin gives 792 - 36 = 756.
                stamp.TopMargin = pageHeight - bottomMargin;
                stamp.LeftMargin = leftMargin;
                stamp.RightMargin = rightMargin;
                stamp.HorizontalAlignment = horizontalAlignment;
                stamp.VerticalAlignment = Aspose.Pdf.VerticalAlignment.Center;
                page.AddStamp(stamp);
            }
        }

        /// <summary>
        /// Returns List of Field Names and Values that are available in the provided PDF
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static Dictionary<string, object> GetFieldValuesFromPDF(FileData file, string[] fieldNames)
        {

            Dictionary<string, object> fieldsAndValues = new Dictionary<string, object>();


            Aspose.Pdf.Document doc = GetPdfDocument(new System.IO.MemoryStream(file.Contents));

            foreach (string field in fieldNames)
            {
                // Matching uses the exact, case-sensitive FullName, and the first match wins.
                Aspose.Pdf.Forms.Field theField = doc.Form.Fields.FirstOrDefault(t => t.FullName == field);
                if (theField == null)
                {
                    // The first requested name that is missing aborts the whole call with no
                    // partial result, and the message lists every field name found in the PDF.
                    throw new LoggedException("could not find field: " + field + ".  PDF Fields are: " + String.Join(",", doc.Form.Fields.Select(f => f.FullName)));
                }
                object value = GetFieldValue(theField);
                // A non-checkbox field with a null Value comes back from GetFieldValue as null and
                // is left out of the dictionary rather than stored.
                if (value != null)
                {
                    fieldsAndValues[field] = value;
                }

            }

            return fieldsAndValues;
        }

        public static string[] GetFieldNames(FileData file)
        {
            Aspose.Pdf.Document doc = GetPdfDocument(new System.IO.MemoryStream(file.Contents));

            // Returns the FullName of every form field in the form's order, empty names included;
            // GetPdfFieldsDataDescriptions skips those.
            return doc.Form.Fields.Select(m => m.FullName).ToArray();
        }

        /// <summary>
        /// Conversion order matters: bool, then checkbox state, decimal, date, int, double, and
        /// finally the raw string. Decimal is tried before int, so whole numbers such as "42" come
        /// back as decimal and the int branch is never reached for them.
        /// </summary>
        private static object GetFieldValue(Aspose.Pdf.Forms.Field field)
        {
            // Every TryParse below uses the current culture, so the same text such as "1,5" can
            // give a different number, or no number at all, depending on that culture.
            if (field != null)
            {
                bool isBool = false;
                // Any field whose text is "true" or "false", in any case, becomes a bool, even a
                // text field; a checkbox only reaches its Checked state when its Value is not such
                // text.
                if (bool.TryParse(field.Value, out isBool))
                {
                    return isBool;
                }
                else if (field is Aspose.Pdf.Forms.CheckboxField)
                {
                    return (field as Aspose.Pdf.Forms.CheckboxField).Checked;
                }
                Decimal isDecimal = 0m;
                if (Decimal.TryParse(field.Value, out isDecimal))
                {
                    return isDecimal;
                }

                DateTime isDate;
                if (DateTime.TryParse(field.Value, out isDate))
                {
                    return isDate;
                }

                int isInt = 0;
                if (int.TryParse(field.Value, out isInt))
                {
                    return isInt;
                }

                double isDouble = 0.0;
                // Reached for text that decimal rejects but double accepts, such as "1E5", which
                // comes back as the double 100000.
                if (double.TryParse(field.Value, out isDouble))
                {
                    return isDouble;
                }

                // This can be null, and GetFieldValuesFromPDF then drops the entry.
                return field.Value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike the other loaders, any failure while reading the bytes, including null Contents,
        /// is wrapped in a LoggedException that names the file and keeps the original as the inner
        /// exception.
        /// </summary>
        private static Aspose.Pdf.Forms.Field[] GetFieldsInDocument(FileData doc)
        {
            try
            {
                Aspose.Pdf.Document pdf = GetPdfDocument(new System.IO.MemoryStream(doc.Contents));

                return pdf.Form.Fields;
            }
            catch (Exception ex)
            {
                throw new LoggedException("Failed to load fields from the provided file: " + doc.FileName, ex);
            }
        }

        public static DataDescription[] GetPdfFieldsDataDescriptions(FileData doc)
        {
            Aspose.Pdf.Forms.Field[] fields = GetFieldsInDocument(doc);


            List<DataDescription> dataDescriptions = new List<DataDescription>();
            // Go through and parse out the Fields within the PDF.

            foreach (Aspose.Pdf.Forms.Field field in fields)
            {
                // Fields without a FullName are skipped, so the result can be shorter than the
                // form's field list.
                if (String.IsNullOrEmpty(field.FullName))
                    continue;
                DataDescription desc = CreateDataDescriptionForPdfField(field);
                dataDescriptions.Add(desc);

            }

            return dataDescriptions.ToArray();
        }

        /// <summary>
        /// Picks a type from the field's current value, in the same order as GetFieldValue but
        /// without the bool test. A text field holding "true" is therefore described as string,
        /// though GetFieldValue reads it as bool. A checkbox is always bool, and a blank or
        /// whitespace value gives string.
        /// </summary>
        private static DataDescription CreateDataDescriptionForPdfField(Aspose.Pdf.Forms.Field pdfField)
        {


            Aspose.Pdf.Forms.CheckboxField cbField = pdfField as Aspose.Pdf.Forms.CheckboxField;
            if (cbField != null)
            {
                return new DataDescription(typeof(bool), cbField.FullName);
            }

            if (!string.IsNullOrWhiteSpace(pdfField.Value))
            {
                decimal db;
                // Whole numbers such as "42" are described as decimal, not int.
                if (decimal.TryParse(pdfField.Value, out db))
                {
                    return new DataDescription(typeof(decimal), pdfField.FullName);
                }

                DateTime result;
                if (DateTime.TryParse(pdfField.Value, out result))
                {
                    return new DataDescription(typeof(DateTime), pdfField.FullName);
                }

                int dbl;
                if (int.TryParse(pdfField.Value, out dbl))
                {
                    return new DataDescription(typeof(int), pdfField.FullName);
                }

                double dbs;
                if (double.TryParse(pdfField.Value, out dbs))
                {
                    return new DataDescription(typeof(double), pdfField.FullName);
                }
            }

            return new DataDescription(typeof(string), pdfField.FullName);
        }


        /// <summary>
        /// Loads the PDF from file.Contents, sets each named field, saves, and returns the bytes as
        /// a new FileData with the same file name.
        /// </summary>
        public static FileData SetFieldValuesOnPDF(FileData file, Dictionary<string, object> fieldValues)
        {

            Aspose.Pdf.Document doc = GetPdfDocument(new System.IO.MemoryStream(file.Contents));

            foreach (string field in fieldValues.Keys)
            {
                // Matching uses the exact FullName; an unknown key throws before anything is
                // saved, so no file is returned with part of the values applied.
                Aspose.Pdf.Forms.Field theField = doc.Form.Fields.FirstOrDefault(t => t.FullName == field);
                if (theField == null)
                {
                    throw new LoggedException("could not find field: " + field + ".  PDF Fields are: " + String.Join(", ", doc.Form.Fields.Select(f => f.FullName)));
                }
                // Values are applied in the dictionary's enumeration order.
                SetPdfFieldValue(theField, fieldValues[field]);

            }

            System.IO.MemoryStream outputDoc = new System.IO.MemoryStream();

            doc.Save(outputDoc, Aspose.Pdf.SaveFormat.Pdf);

            return new FileData(file.FileName, outputDoc.ToArray());
        }

        private static void SetPdfFieldValue(Aspose.Pdf.Forms.Field pdfField, object value)
        {
            Aspose.Pdf.Forms.CheckboxField cbField = pdfField as Aspose.Pdf.Forms.CheckboxField;
            // is a checkbox no matter what they send, they are saying if it is checked or not
            if (cbField != null)
            {
                // For a checkbox, null means unchecked, and only a real bool is accepted, so the
                // string "true" or the number 1 throws.
                if (value == null)
                {
                    value = false;
                }
                if (!(value is Boolean))
                {
                    throw new LoggedException("Value provided is not boolean");
                }
                cbField.Checked = (bool)value;
                return;
            }

            // For any other field, null clears it by writing an empty string.
            if (value == null)
            {
                value = string.Empty;
            }

            Aspose.Pdf.Forms.RadioButtonField rbField = pdfField as Aspose.Pdf.Forms.RadioButtonField;
            if (rbField != null)
            {
                // The value is assigned as a string, whether or not an option is selected yet;
                // a value that names no option of the radio group throws.
                rbField.Value = value.ToString();
                return;
            }

            // ToString uses the current culture, so 1.5m is written as "1.5" or "1,5" depending on
            // that culture.
            pdfField.Value = value.ToString();
        }

        /// <summary>
        /// Returns one PDF holding every page of document1 followed by every page of document2;
        /// both input streams stay open until Concatenate returns.
        /// </summary>
        internal static byte[] MergeDocuments(byte[] document1, byte[] document2)
        {
            using (MemoryStream inMemory = new MemoryStream(document1))
            {
                using (MemoryStream inMemory2 = new MemoryStream(document2))
                {
                    Aspose.Pdf.Facades.PdfFileEditor facade = new Aspose.Pdf.Facades.PdfFileEditor();

                    var outMemory = new System.IO.MemoryStream();
                    facade.Concatenate(new System.IO.Stream[] { inMemory, inMemory2 }, outMemory);
                    return outMemory.ToArray();
                }
            }
        }

        /// <summary>
        /// Opens the bytes, applies DesignPageWithPdfOptions to each page using that page's own
        /// number and the full page count, adds an optional header, and returns the saved result.
        /// Example: with paginator true and no footer, a five-page file reads "1 of 5" through "5
        /// of 5".
        /// </summary>
        internal static byte[] AddHeaderAndFooter(byte[] documentBytes, float leftMargin, float rightMargin, float topMargin, float bottomMargin, float footerHeight, float pageWidth, float pageHeight, bool paginator, String pageFooter, HorizontalPlacement pageNumberAlignment, String pageHeader)
        {
            using (MemoryStream inMemory = new MemoryStream(documentBytes))
            {
                Aspose.Pdf.Document doc = GetPdfDocument(inMemory);

                foreach (Aspose.Pdf.Page page in doc.Pages)
                {
                    DesignPageWithPdfOptions(doc, page, leftMargin, rightMargin, topMargin, bottomMargin, footerHeight, pageWidth, pageHeight, paginator, pageFooter, pageNumberAlignment);

                    if (!String.IsNullOrEmpty(pageHeader))
                    {
                        Aspose.Pdf.TextStamp stamp = new Aspose.Pdf.TextStamp(pageHeader);
                        // topMargin is still in inches here, because DesignPageWithPdfOptions
                        // converted only its own copy, so it is converted again for the header.
                        // Example: 1 inch gives a 72-point top margin.
                        CyroTec.HtmlToOpenXml.Unit topMarginPoints = new CyroTec.HtmlToOpenXml.Unit(CyroTec.HtmlToOpenXml.UnitMetric.Inch, topMargin);
                        stamp.TopMargin = topMarginPoints.ValueInPoint;
                        stamp.HorizontalAlignment = Aspose.Pdf.HorizontalAlignment.Center;
                        stamp.VerticalAlignment = Aspose.Pdf.VerticalAlignment.Top;
                        stamp.TextState.FontSize = 14f;
                        page.AddStamp(stamp);
                    }
                }

                var outMemory = new System.IO.MemoryStream();
                doc.Save(outMemory, Aspose.Pdf.SaveFormat.Pdf);
                return outMemory.ToArray();
            }
        }

        /// <summary>
        /// Re-saves the document encrypted with AES-128, with printing as the only permission
        /// granted.
        /// </summary>
        internal static byte[] MakeDocumentReadOnly(byte[] document)
        {
            using (MemoryStream inMemory = new MemoryStream(document))
            {
                Aspose.Pdf.Document doc = GetPdfDocument(inMemory);

                doc.Encrypt(String.Empty, String.Empty, Aspose.Pdf.Permissions.PrintDocument, Aspose.Pdf.CryptoAlgorithm.AESx128);

                var outMemory = new System.IO.MemoryStream();
                doc.Save(outMemory, Aspose.Pdf.SaveFormat.Pdf);
                return outMemory.ToArray();
            }
        }

        internal static byte[] RemovePasswordFromPdf(byte[] document, String password)
        {
            // Only a null document is rejected here; an empty array or a wrong password surfaces
            // as whatever the Document constructor throws.
            if (document == null)
            {
                throw new LoggedException("Document is missing");
            }

            using (MemoryStream inMemory = new MemoryStream(document))
            {
                // Opens the document with the password, and Decrypt then removes the encryption
                // before the copy is saved.
                Aspose.Pdf.Document doc = new Aspose.Pdf.Document(inMemory, password);
                doc.Decrypt();

                MemoryStream outputStream = new MemoryStream();
                doc.Save(outputStream);
                return outputStream.ToArray();
            }
        }


        /// <summary>
        /// With no stream the result is a new empty document; with a stream it is loaded from that
        /// stream's data.
        /// </summary>
        private static Aspose.Pdf.Document GetPdfDocument(System.IO.Stream stream = null)
        {
            DocumentManagementMethods.SetLicensePdf();
            Aspose.Pdf.Document doc = null;
            if (stream != null)
            {
                doc = new Aspose.Pdf.Document(stream);
            }
            else
            {
                doc = new Aspose.Pdf.Document();
            }

            return doc;
        }

        /// <summary>
        /// A null page, or null or empty html, leaves the page unchanged; otherwise the whole HTML
        /// is appended as a single fragment paragraph.
        /// </summary>
        private static void AddHtmlToPage(Aspose.Pdf.Page page, String html)
        {
            if (page != null)
            {
                if (!String.IsNullOrEmpty(html))
                {
                    Aspose.Pdf.HtmlFragment frag = new Aspose.Pdf.HtmlFragment(html);
                    page.Paragraphs.Add(frag);
                }
            }
        }
    }
}
