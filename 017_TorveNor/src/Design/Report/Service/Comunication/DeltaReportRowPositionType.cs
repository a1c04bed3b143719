/*
 * Where a delta report row sits: unchanged, at the top, at the end, or below.
 */
namespace TorveNor.Design.Report.Service.Comunication
{
    public enum DeltaReportRowPositionType
    {
        Unchanged,
        Top,
        End,
        Below
    }
}
