/*
 * Filter the registry returns for behavior type ComponentData.UserDefinedFormBehavior.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class UserDefinedFormBehaviorFilter : IEntitySearchFilter
    {
    }
}
