/*
 * Passes an element to its own HTML renderer; a null element, or one without a renderer, yields a
 * single non-breaking space instead, so callers always receive some content.
 */
using TorveNor.Design.Page.Layouts;

namespace TorveNor.Design.Page.HTML
{
    internal static class HtmlRenderHelper
    {
        internal static void Render(ExportElement element, HtmlExportContainer container)
        {
            IHtmlRenderer renderer = element?.HtmlRenderer;
            if (renderer == null)
            {
                container.AddHtmlContent("&nbsp;");
                return;
            }
            renderer.Render(element, container);
        }
    }
}
