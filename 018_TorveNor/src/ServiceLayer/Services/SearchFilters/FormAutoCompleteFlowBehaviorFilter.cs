/*
 * Filter the registry returns for behavior type FormAutoCompleteFlowBehavior.
 */
namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class FormAutoCompleteFlowBehaviorFilter : IEntitySearchFilter
    {
    }
}
