/*
 * Supplies mapping context data for a rule set by looking up folder data for the context's element
 * id.
 */
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.RuleSet;
namespace Decisions.FlowSets
{
    public class RuleSetMappingContextHandler : IMappingContextHandler
    {
        public object GetFromContext(MappingContext context)
        {
            // Without an element id there is nothing to look up, so this returns null instead of
            // calling the utility.
            if (string.IsNullOrEmpty(context.ElementId))
            {
                return null;
            }
            return RuleSetUtility.GetFolderData(context.ElementId);
        }
    }
}
