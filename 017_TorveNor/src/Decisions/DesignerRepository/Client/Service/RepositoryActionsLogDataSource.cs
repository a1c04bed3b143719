/*
 * Registers stored RepositoryActionsLog rows as the "Repository Actions Log" report source under
 * Infrastructure. All query behaviour is inherited from the ORM base class.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;

namespace Decisions.DesignerRepository.Client.Service
{
    [Writable]
    [AutoRegisterReportElement("Repository Actions Log", "Infrastructure")]
    public class RepositoryActionsLogDataSource : BaseORMReportSource<RepositoryActionsLog>
    {
    }
}
