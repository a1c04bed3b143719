/*
 * Exposes the contexts currently held in this process's ReportViewContextStorage as an
 * Infrastructure report. Each call returns a fresh array of the local contexts; contexts known
 * only through the shared data are not listed.
 */
using TorveNor.Design.Report.Service.Comunication;

namespace TorveNor.Design.Report.Service.Utils
{
    /// <summary>
    /// Provides a report of the reporting contexts held by <see cref="ReportViewContextStorage"/>.
    /// </summary>
    [AutoRegisterReportElement("Active Reporting Contexts", "Infrastructure")]
    public class ReportViewContextStorageDataSource : ObjectCustomDataSource<ReportViewContext>
    {
        /// <summary>
        /// Gets objects related to this report.
        /// </summary>
        /// <returns>
        /// The objects.
        /// </returns>
        public override object[] GetObjectsForReport()
        {
            var contexts = ReportViewContextStorage.GetContexts();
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
