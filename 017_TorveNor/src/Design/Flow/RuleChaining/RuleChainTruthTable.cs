using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow.RuleChaining
{
    /// <summary>
    /// Truth-table rule for rule chaining that is fixed in place.
    /// </summary>
    public class RuleChainTruthTable : RuleChainRule, ITruthTableBehavior
    {
        public override string Name
        {
            get
            {
                return "Rule Chain Truth Table";
            }
        }

        /// <summary>
        /// Behavior and rule type are locked so this rule cannot be switched to another kind.
        /// </summary>
        public override bool CanChangeBehavior
        {
            get { return false; }
        }

        public override bool CanChangeRuleType
        {
            get { return false; }
        }
    }
}
