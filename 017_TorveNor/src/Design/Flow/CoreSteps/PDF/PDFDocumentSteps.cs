using TorveNor.Design.Flow;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.CoreSteps.PDF
{
    /// <summary>
    /// Provides a number of functions for interacting with PDF files
    /// </summary>
    [ShapeImageAndColorProvider(null, "flow step images|type_pdf.svg")]
    [AutoRegisterMethodsOnClass(true, new string[] { "Data", "PDF" })]
    public class PDFDocumentSteps
    {            
        /// <summary>
        /// Merge two PDF documents into a single PDF document
        /// </summary>
        /// <param name="document1">
        /// The first PDF document
        /// </param>
        /// <param name="document2">
        /// The second PDF document
        /// </param>
        /// <returns>
        /// The merged PDF document
        /// </returns>
        public static byte[] MergePDFDocuments(byte[] document1, byte[] document2)
        {
            // Exposed as a flow step through AutoRegisterMethodsOnClass, so the parameter names
            // become the step's inputs. The merge itself is done in PDFUtility, which receives the
            // documents in the given order.
            return PDFUtility.MergeDocuments(document1,document2); 
        }

        /// <summary>
        /// Make a PDF document read-only
        /// </summary>
        /// <param name="document">
        /// The PDF document
        /// </param>
        /// <returns>
        /// The read-only PDF document
        /// </returns>
        public static byte[] MakePDFDocumentReadOnly(byte[] document)
        {
            // Takes and returns raw PDF bytes. The caller's array is passed straight to
            // PDFUtility.
            return PDFUtility.MakeDocumentReadOnly(document);
        }

        /// <summary>
        /// Removes a password from the PDF document if the specified password is the correct opening password
        /// or if there is no opening password set (this means the document is already edit-enabled)
        /// </summary>
        /// <param name="document">
        /// The PDF document
        /// </param>
        /// <param name="password">
        /// The password of the document
        /// </param>
        /// <returns>
        /// The edit-enabled PDF document
        /// </returns>
        public static byte[] RemovePasswordFromPdf(byte[] document, string password)
        {
            // Both arguments are passed unchanged to PDFUtility.
            return PDFUtility.RemovePasswordFromPdf(document, password);
        }

    }
}
