/*
 * Filter the registry returns for behavior type ComponentData.DataRepeaterFormBehavior.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class DataRepeaterFormBehaviorFilter : IEntitySearchFilter
    {
    }
}
