/*
 * Kinds of report element: a data source, a report filter or a calculated column.
 */
namespace TorveNor.Design.Report.Service.Comunication
{
    public enum ReportElementType
    {
        DataSource,
        ReportFilter,
        CalculatedColumn
    }
}
