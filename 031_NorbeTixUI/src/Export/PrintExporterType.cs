/*
 * Print export formats; after Html = 0, PDF, XLS and CSV take 1 to 3.
 */
namespace NorbeTix.UI.Export
{
    public enum PrintExporterType
    {
        Html = 0,
        PDF,
        XLS,
        CSV
    };
}
