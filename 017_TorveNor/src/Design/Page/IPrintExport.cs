/*
 * Holds two print-export contracts. One builds an export element from a print context, and the
 * other exposes a component id and its runtime data pairs.
 */
using TorveNor.Design.Page.Layouts;
using TorveNor.ServiceLayer.Services.ContextData;
namespace TorveNor.Design.Page
{
    public interface IPrintExport
    {
        ExportElement Export(PrintExportContext context);
    }
    public interface IPrintExportEx
    {
        string ComponentId { get; }
        DataPair[] RuntimeData { get; }
    }
}
