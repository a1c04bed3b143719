using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.RuleChaining
{
    /// <summary>
    /// Behavior of rule chains: flows built from input data, decision and knowledge steps that
    /// RuleChainEngine runs synchronously to work out facts. The chain's inputs are what its input
    /// data steps declare, so they are not entered as flow inputs.
    /// </summary>
    public class RuleChainingFlowBehavior : DefaultFlowBehavior
    {
        public const string RULE_CHAIN_NAME = "Rule Chain";

        public override string Name
        {
            get { return RULE_CHAIN_NAME; }
        }

        public override string BaseEntityName
        {
            get { return RULE_CHAIN_NAME; }
        }

        /// <summary>A chain runs as one synchronous flow, so it cannot wait on asynchronous steps.</summary>
        public override bool OnlySyncSteps
        {
            get { return true; }
        }

        public override bool ShowFlowInputs
        {
            get { return false; }
        }

        /// <summary>
        /// The inputs declared by the chain's input data steps come first; inputs defined on the
        /// flow itself are kept when no step declares the same name.
        /// </summary>
        public override DataDescription[] GetDeclaredFlowInputs(Flow f, DataDescription[] definedInputs)
        {
            List<DataDescription> inputs = new List<DataDescription>(RuleChainEngine.GetAllRuleChainInputs(f));
            HashSet<string> names = new HashSet<string>(inputs.Select(i => i.Name));
            foreach (DataDescription defined in definedInputs ?? new DataDescription[0])
            {
                if (defined != null && names.Add(defined.Name))
                    inputs.Add(defined);
            }
            return inputs.ToArray();
        }
    }
}
