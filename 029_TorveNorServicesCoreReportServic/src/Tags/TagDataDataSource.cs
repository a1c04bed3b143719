/*
 * Declares a writable report source over TagData entities, and its constructor switches action
 * exposure off.
 */
namespace TorveNor.Services.Core.ReportService.Tags
{
    using TorveNor.Design.ConfigurationStorage.Attributes;

    [Writable]
    public class TagDataDataSource : TorveNor.Design.Report.Service.ORMFilters.BaseORMReportSource<TorveNor.ServiceLayer.Services.Tagging.TagData>
    {
        public TagDataDataSource()
        {
            ExposeActions = false;
        }
    }
}
