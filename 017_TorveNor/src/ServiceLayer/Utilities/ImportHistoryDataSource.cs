/*
 * Report data source over ImportHistoryData records, registered as the Import History report
 * element in the Infrastructure group.
 */
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Properties;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Utilities
{
    [AutoRegisterReportElement("Import History", new string[] { "Infrastructure" })]
    public class ImportHistoryDataSource : BaseORMReportSource<ImportHistoryData>
    {
        public ImportHistoryDataSource()
        {
            // Set in the constructor so every instance exposes actions on its rows.
            this.ExposeActions = true;
        }
    }
}
