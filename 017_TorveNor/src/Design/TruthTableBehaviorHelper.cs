/*
 * Lists user-settable truth table behaviours found for DefaultTruthTableBehaviour, excluding
 * RuleTableBehavior and any type derived from it.
 */
using System;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.RuleTable;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design
{
    static class TruthTableBehaviorHelper
    {
        public static TypeDisplayItem[] MakeUserSettableTruthTableBehaviorsList()
        {
            return BehaviorHelper.MakeUserSettableBehaviorsList<DefaultTruthTableBehaviour>(new Type[] { typeof(RuleTableBehavior) });
        }
    }
}
