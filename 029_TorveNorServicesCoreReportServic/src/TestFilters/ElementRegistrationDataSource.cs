/*
 * Offers ElementRegistration entities as a writable report source through the generic ORM base
 * class, with action exposure turned on in its constructor.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System.Data.SqlClient;

namespace TorveNor.Services.Core.ReportService.TestFilters
{
    [Writable]
    public class ElementRegistrationDataSource : TorveNor.Design.Report.Service.ORMFilters.BaseORMReportSource<TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration>
    {
        public ElementRegistrationDataSource()
        {
            ExposeActions = true;
        }
    }
}
