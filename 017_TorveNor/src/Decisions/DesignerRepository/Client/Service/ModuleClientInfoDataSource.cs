/*
 * Registers stored ModuleClientInfo rows as the "Repository Module Info" report source under
 * Infrastructure. All query behaviour is inherited from the ORM base class.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer;

namespace Decisions.DesignerRepository.Client.Service
{
    [Writable]
    [AutoRegisterReportElement("Repository Module Info", "Infrastructure")]
    public class ModuleClientInfoDataSource : BaseORMReportSource<ModuleClientInfo>
    {
    }
}
