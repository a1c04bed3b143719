/*
 * Exposes the statistics history of ReportViewContextInfoQueue as a report listed under
 * Infrastructure. Each call returns a fresh snapshot of the queued entries, oldest first,
 * including contexts already released but not yet evicted from the queue.
 */
using TorveNor.Design.Report.Service.Comunication;

namespace TorveNor.Design.Report.Service.Utils
{
    /// <summary>
    /// Provides a report of active reporting contexts as per <see cref="ReportViewContextStorage"/>.
    /// </summary>
    /// <remarks>
    /// The report displays not only active reporting contexts, but also those that were deactivated recently.
    /// </remarks>
    [AutoRegisterReportElement("Report Execution Statistics", "Infrastructure")]
    public class ReportViewContextStatisticsDataSource : ObjectCustomDataSource<ReportViewContextInfo>
    {
        /// <summary>
        /// Gets objects related to this report.
        /// </summary>
        /// <returns>
        /// The objects.
        /// </returns>
        public override object[] GetObjectsForReport()
        {
            var contexts = ReportViewContextInfoQueue.Instance.GetQueuedValues();
            return contexts;
        }

        public override bool FlattenRelatedObjects
        {
            get
            {
                return false;
            }
        }
    }
}
