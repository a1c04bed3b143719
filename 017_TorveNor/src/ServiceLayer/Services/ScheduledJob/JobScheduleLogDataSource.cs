/*
 * Exposes JobScheduleLog records as the "Scheduled Job Log" report source, with all behaviour
 * inherited from the generic ORM report base.
 */
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    [AutoRegisterReportElement("Scheduled Job Log", "Infrastructure")]
    [Writable]
    public class JobScheduleLogDataSource : BaseORMReportSource<JobScheduleLog>
    {
    }
}
