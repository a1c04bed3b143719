/*
 * Offers JobSchedule entities as a writable report source through the generic ORM base class, and
 * turns on action exposure when constructed.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.ScheduledJob;

namespace TorveNor.Services.Core.ReportService.SheduleJobFilters
{
    [Writable]
    public class ScheduleJobDataSource : BaseORMReportSource<JobSchedule>
    {

        public ScheduleJobDataSource()
        {
            ExposeActions = true;
        }
    }
}
