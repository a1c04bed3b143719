/*
 * Search filter the registry returns for sub-element "Text" without empties.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;


namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class TextSubElementTypeFilter : IEntitySearchFilter
    {
    }
}
