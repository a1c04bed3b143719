/*
 * Operations queued for report view context info: create, update or release; the enum is visible
 * only inside its assembly.
 */
namespace TorveNor.Design.Report.Service.Utils
{
    internal enum ReportViewContextInfoQueueOperation
    {
        Create,
        Update,
        Release
    }
}
