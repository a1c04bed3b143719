/*
 * Registry maps behavior ReportIconFlowBehavior to this "Behaviour"-spelled filter name.
 */
using TorveNor.Design.Flow;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{    
    public class ReportIconFlowBehaviourFilter : IEntitySearchFilter
    {

    }
}
