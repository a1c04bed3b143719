/*
 * Registers a report data source over FlowStateStorageData rows, listed under Infrastructure, and
 * turns off exposed actions in its constructor.
 */
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;

namespace TorveNor.Design.Flow.Service.Execution
{
    [AutoRegisterReportElement("Flow State Data Storage", new string[] { "Infrastructure" })]
    public class FlowStateDataStorageDataSource : BaseORMReportSource<FlowStateStorageData>
    {
        public FlowStateDataStorageDataSource()
        {
            this.ExposeActions = false;
        }
    }
}
