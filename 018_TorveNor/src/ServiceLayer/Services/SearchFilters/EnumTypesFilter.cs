/*
 * Entity search filter type implementing IEntitySearchFilter, declaring no members itself.
 */
using TorveNor.ServiceLayer.Services.Parameters;
using TorveNor.ServiceLayer.Services.Type;
namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class EnumTypesFilter : IEntitySearchFilter
    {
    }
}
