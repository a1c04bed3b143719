/*
 * Filter the registry returns for behavior type CustomEmailParsingFlowBehavior.
 */
using TorveNor.Design.Flow.CoreSteps;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class CustomEmailParsingFlowBehaviorFilter : IEntitySearchFilter
    {
    }
}
