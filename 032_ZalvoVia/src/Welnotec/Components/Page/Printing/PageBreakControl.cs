/*
 * A form component with no settings of its own that emits a page break element when a page is
 * exported for printing.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Page;
using TorveNor.Design.Page.Layouts;
using NorbeTix.UI.Forms;

namespace Welnotec.Components.Page.Printing
{
    [Writable]
    public class PageBreakControl : SilverFormComponentBase, IPrintExport
    {
        /// <summary>
        /// The context is ignored, and each call returns a new page break.
        /// </summary>
        public ExportElement Export(PrintExportContext context)
        {
            return new ExportPageBreak();
        }
    }

}
