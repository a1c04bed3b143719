/*
 * Lists user-settable IRuleBehavior types for rules, leaving out DefaultTruthTableBehaviour and
 * its subclasses, which the truth table list uses.
 */
using System;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design
{
    static class RuleBehaviorHelper
    {
        public static TypeDisplayItem[] MakeUserSettableRuleBehaviorsList()
        {
            return BehaviorHelper.MakeUserSettableBehaviorsList<IRuleBehavior>(new Type[] { typeof(DefaultTruthTableBehaviour) }); 
        }
    }
}
