/*
 * Lists the user-settable IRuleTableBehavior types for rule tables, without exclusions.
 */
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design
{
    static class RuleTableBehaviorHelper
    {
        public static TypeDisplayItem[] MakeUserSettableRuleTableBehaviorsList()
        {
            return BehaviorHelper.MakeUserSettableBehaviorsList<IRuleTableBehavior>();
        }
    }
}
