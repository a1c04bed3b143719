using System;
using TorveNor.Design.Page.Layouts;
using PdfSharp.Drawing;

namespace TorveNor.Design.Page.PDF
{
    /// <summary>
    /// Draws the content of a page template. It hands everything on to the renderer of the
    /// template's content; a page template grid tells template content from its other cells by
    /// this type, since only template content that overflows holds the page.
    /// </summary>
    public sealed class PDFTemplateContentRenderer : IPDFRenderer
    {
        private IPDFRenderer inner;

        public PDFTemplateContentRenderer(ExportTemplateContent templateContent)
        {
            if (templateContent == null)
            {
                throw new ArgumentNullException("templateContent");
            }

            this.inner = templateContent.Content == null ? null : templateContent.Content.PDFRenderer;
        }

        public void Reset(PrintContext context)
        {
            if (this.inner != null)
            {
                this.inner.Reset(context);
            }
        }

        public double MeasureHeight(double availableWidth, XGraphics canvas, PrintContext context)
        {
            return this.inner == null ? 0d : this.inner.MeasureHeight(availableWidth, canvas, context);
        }

        public XSize Measure(double availableWidth, XGraphics canvas, PrintContext context)
        {
            return this.inner == null ? new XSize(0, 0) : this.inner.Measure(availableWidth, canvas, context);
        }

        public PDFRendererResult Render(XRect area, XGraphics canvas, PrintContext context)
        {
            return this.inner == null ? PDFRendererResult.Empty : this.inner.Render(area, canvas, context);
        }
    }
}
