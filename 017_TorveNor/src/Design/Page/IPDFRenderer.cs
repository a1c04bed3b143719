/*
 * Contract for a PdfSharp renderer: reset for a print context, measure height or size at an
 * available width, then draw into an XRect.
 */
using TorveNor.Design.Page.PDF;
using PdfSharp.Drawing;

namespace TorveNor.Design.Page
{
    public interface IPDFRenderer
    {
        void Reset(PrintContext context);

        double MeasureHeight(double availableWidth, XGraphics canvas, PrintContext context);

        XSize Measure(double availableWidth, XGraphics canvas, PrintContext context);

        PDFRendererResult Render(XRect area, XGraphics canvas, PrintContext context);
    }
}
