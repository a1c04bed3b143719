/*
 * The kind of change a delta report row carries: changed, added or removed.
 */
namespace TorveNor.Design.Report.Service.Comunication
{
    public enum DeltaReportRowType
    {
        Changed,
        Added,
        Removed
    }
}
