/*
 * Filter the registry returns for behavior type FormValidationFlowBehavior.
 */
namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class FormValidationFlowBehaviorFilter : IEntitySearchFilter
    {
    }
}
