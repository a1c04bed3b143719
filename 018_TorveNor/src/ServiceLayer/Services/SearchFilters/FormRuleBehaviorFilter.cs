/*
 * Filter the registry returns for behavior type Form.FormRuleBehavior.
 */
using TorveNor.Design.Form;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class FormRuleBehaviorFilter : IEntitySearchFilter
    {
    }
}
