/*
 * Filter the registry returns for behavior type ODBCMetadataFlowBehavior.
 */
namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class ODBCMetadataFlowBehaviorFilter : IEntitySearchFilter
    {
    }
}
