/*
 * Marks the search-filter interface with no members or behavior of its own.
 */
namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class DefaultEntitySearchFilter : IEntitySearchFilter
    {
    }
}
