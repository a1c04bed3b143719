/*
 * Writes an empty div styled page-break-after:always, so printing starts a new page after this
 * point; the element passed in is never inspected, and one shared instance serves all calls.
 */
using TorveNor.Design.Page.Layouts;

namespace TorveNor.Design.Page.HTML
{
    public sealed class HtmlPageBreakRenderer : IHtmlRenderer
    {
        private static HtmlPageBreakRenderer instance = new HtmlPageBreakRenderer();

        private HtmlPageBreakRenderer() { }

        public static HtmlPageBreakRenderer Instance
        {
            get { return instance; }
        }

        public void Render(ExportElement element, HtmlExportContainer container)
        {
            container.AddHtmlContentLine("<div style=\"page-break-after:always;\"></div>");
        }
    }
}
