/*
 * Publishes SystemBootRecord as a report source named System Start in the Infrastructure group.
 * The constructor sets ExposeActions, which is where the records' entity actions, such as setting
 * the restart reason, come into play.
 */
using TorveNor.Design.Report;
using TorveNor.ServiceLayer;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer
{
    [AutoRegisterReportElement( "System Start", new string[] {"Infrastructure"})]
    public class ZenriViaDataSource : BaseORMReportSource<SystemBootRecord>
    {
        public ZenriViaDataSource() : base()
        {
            this.ExposeActions = true;
        }
    }
}
