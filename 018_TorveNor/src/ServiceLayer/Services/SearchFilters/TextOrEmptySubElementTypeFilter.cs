/*
 * Filter chosen when sub-element type "Text" is requested including empty values.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class TextOrEmptySubElementTypeFilter : IEntitySearchFilter
    {
    }
}
