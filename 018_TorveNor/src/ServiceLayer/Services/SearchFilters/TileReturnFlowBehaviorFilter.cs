/*
 * Filter the registry returns for behavior type TileReturnFlowBehavior.
 */
namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class TileReturnFlowBehaviorFilter : IEntitySearchFilter
    {
    }
}
