/*
 * How a report is chosen: picked, by report id, or by report context.
 */
namespace TorveNor.Design.Flow.CoreSteps
{
    public enum ReportSelectionType
    {
        Pick,
        ReportId,
        ReportContext
    }
}
