/*
 * Formats a report can be output as: CSV or HTML.
 */
namespace TorveNor.Design.Report.Service.Utils
{
    public enum OutputReportType
    {
        CSV,
        HTML
    }
}
