/*
 * Builds the behaviour choices for the flow element kinds by calling BehaviorHelper with the
 * matching base type.
 */
using System;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.RuleChaining;
using TorveNor.ServiceLayer.Agent;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design
{
    static class FlowBehaviorHelper
    {
        public static TypeDisplayItem[] MakeUserSettableFlowBehaviorsList()
        {
            // The general flow list leaves out SimpleFlow, rule-chaining and agent flow behaviours
            // and anything derived from them; each of these has its own list below.
            return BehaviorHelper.MakeUserSettableBehaviorsList<IFlowBehavior>(new Type[] { typeof(SimpleFlow), typeof(RuleChainingFlowBehavior), typeof(AgentFlowBehavior) });
        }
        public static TypeDisplayItem[] MakeSimpleUserSettableFlowBehaviorsList()
        {
            return BehaviorHelper.MakeUserSettableBehaviorsList<SimpleFlow>();
        }

        public static TypeDisplayItem[] MakeUserSettableRuleChainBehaviorsList()
        {
            return BehaviorHelper.MakeUserSettableBehaviorsList<RuleChainingFlowBehavior>();
        }
        public static TypeDisplayItem[] MakeUserSettableAgentFlowBehaviorsList()
        {
            return BehaviorHelper.MakeUserSettableBehaviorsList<AgentFlowBehavior>();
        }
    }
}
