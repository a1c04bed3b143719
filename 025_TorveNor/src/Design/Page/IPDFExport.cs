/*
 * Lets a page component return PDFSettings for PDF export.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Page
{ 
    public interface IPDFExport
    {
        PDFSettings GetSettings();
    }
}
