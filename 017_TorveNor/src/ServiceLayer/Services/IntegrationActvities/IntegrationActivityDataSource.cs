/*
 * Registers IntegrationActivity records as a report data source under the Infrastructure category,
 * with ExposeActions turned on for its rows.
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;

namespace TorveNor.ServiceLayer.Services.IntegrationActvities
{
    [AutoRegisterReportElement("Integration Activity", new string[] { "Infrastructure" })]
    public class IntegrationActivityDataSource : BaseORMReportSource<IntegrationActivity>
    {
        public IntegrationActivityDataSource() : base()
        {
            this.ExposeActions = true;
        }
    }
}
