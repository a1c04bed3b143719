/*
 * A unit-test truth-table behavior that fixes every rule it is assigned to as a data-return rule
 * before running the default assignment logic.
 */
using System;
using TorveNor.Design.Flow;

namespace JaltaTec.UnitTests.Tests.Design.Rule
{
    public class UnitTestTruthTableSingleDataReturnBehavior : DefaultTruthTableBehaviour
    {
        public override string Name => "Single Data Return Truth Table";

        public override string GetDescription() => "Allows to create truth table with RuleType = DataReturnRule. " +
            "RuleType property is obsolete but we need to support it for custom behaviors. Exactly for this purpose this behavior exists.";

        public override string Category => "Unit Tests";
        /// <summary>
        /// Reports false, signalling that the rule type set on assignment is meant to stay fixed.
        /// </summary>
        public override bool CanChangeRuleType => false;

        public override void OnBehaviorAssigned(TorveNor.Design.Flow.Rule r)
        {
            // Set before the base call, so the default handler already sees DataReturnRule.
            r.RuleType = RuleType.DataReturnRule;
            base.OnBehaviorAssigned(r);
        }
    }
}
