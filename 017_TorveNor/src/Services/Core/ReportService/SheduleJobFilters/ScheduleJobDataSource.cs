/*
 * Declares a report data source over JobSchedule entities on the generic ORM report source base,
 * marked Writable, with ExposeActions set to true in its constructor.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.ScheduledJob;

namespace TorveNor.Services.Core.ReportService.SheduleJobFilters
{
    #region Data Source

    [Writable]
    public class ScheduleJobDataSource : BaseORMReportSource<JobSchedule> 
    {
        public ScheduleJobDataSource()
        {
            this.ExposeActions = true;
        }
    }
    #endregion
}
