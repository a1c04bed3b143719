using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Email;

namespace TorveNor.Services.Core.ReportService.SQLFilters
{
}
