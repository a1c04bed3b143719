/*
 * Defines two print export contracts. One turns a context into an ExportElement; the other exposes
 * a component id and runtime data pairs.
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
