/*
 * Filter the registry returns for behavior type ReportInlinefieldFlowBehavior.
 */
using TorveNor.Design.Report.InlineFields;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class ReportInlinefieldFlowBehaviorFilter : IEntitySearchFilter
    {
    }
}
