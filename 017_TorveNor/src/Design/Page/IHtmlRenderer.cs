/*
 * Renders one ExportElement into the HTML export container it is given.
 */
using TorveNor.Design.Form;
using TorveNor.Design.Page.Layouts;

namespace TorveNor.Design.Page
{
    public interface IHtmlRenderer
    {
        void Render(ExportElement element, HtmlExportContainer container);
    }
}
