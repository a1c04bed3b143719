/*
 * Filter the registry returns for behavior type SubDialogDataFlowBehaviour.
 */
namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class SubDialogDataFlowBehaviourFilter : IEntitySearchFilter
    {
    }
}
