/*
 * Exports a page template placeholder for print: Export builds an ExportTemplateContent whose
 * width and height come from the component's requested size, truncated to whole pixels.
 */
using TorveNor.Design.Form;
using TorveNor.Design.Page;
using TorveNor.Design.Page.Layouts;
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Forms.Containers
{
    public sealed class PageTemplateContent : SilverFormComponentBase, IPrintExport
    {
        public ExportElement Export(PrintExportContext context)
        {
            return new ExportTemplateContent()
            {
                Width = ExportDimension.FromPixels((int)RequestedWidth),
                Height = ExportDimension.FromPixels((int)RequestedHeight),
            };
        }
    }
}
