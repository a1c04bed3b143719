/*
 * Search filter the registry returns for the "ReportPage" sub-element type key, with no members.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Resource.Report;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class ReportPageSubElementTypeFilter : IEntitySearchFilter
    {
    }
}
