/*
 * IEntitySearchFilter implementation that BaseFolderSearchFilter extends, declaring no members
 * itself.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class DefaultEntitySearchFilter : IEntitySearchFilter
    {        
    }
}
