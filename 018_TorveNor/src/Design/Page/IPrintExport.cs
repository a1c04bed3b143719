/*
 * Lets an element produce its layout export element from a print export context.
 */
using TorveNor.Design.SubActions.UserInterface;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Page
{
    public interface IPrintExport
    {
        TorveNor.Design.Page.Layouts.ExportElement Export(PrintExportContext context);
    }
}
