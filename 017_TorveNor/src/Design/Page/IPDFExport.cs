/*
 * Supplies the PDF settings used when exporting.
 */
namespace TorveNor.Design.Page
{
    public interface IPDFExport
    {
		PDFSettings GetSettings();
    }
}
