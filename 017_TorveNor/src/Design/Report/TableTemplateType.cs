/*
 * Template roles in a table: cell, intersection and summary.
 */
namespace TorveNor.Design.Report
{
    public enum TableTemplateType
    {
        CellTemplate,
        IntersectionTemplate,
        SummaryTemplate
    }
}
