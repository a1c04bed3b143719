/*
 * A context for editing one rule step. It combines reflection over the wrapped step and the step
 * itself with the step's mapping consumer context. The constructor snapshots the wrapped step and
 * anchor data. Update compares them against the step and rebuilds every child context when either
 * differs.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Contexts;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Internal.Commands;

namespace TorveNor.Design.Flow.Service
{
    public class RuleStepContextProvider : RuleContextProvider, IUpdatableContextProvider
    {
        private readonly RuleStep ruleStep;
        private object wrappedStep;
        private DataDescription anchorData;

        public RuleStepContextProvider(Rule rule, RuleStep step) : base(rule)
        {
            this.ruleStep = step;
            BuildContext();
        }

        public override void ValueChanged(IContextProviderCommand command)
        {
            base.ValueChanged(command);
            fxl.SetChanged();
        }

        /// <summary>
        /// The wrapped step is compared by reference and the anchor data with FullEqual. Returns
        /// true only when the children were rebuilt.
        /// </summary>
        public bool Update()
        {
            if (wrappedStep != ruleStep.WrappedStep
                || !DataDescription.FullEqual(anchorData, ruleStep.AnchorData))
            {
                RemoveChildContexts();
                BuildContext();
                return true;
            }
            return false;
        }

        private void BuildContext()
        {
            wrappedStep = ruleStep.WrappedStep;
            anchorData = ruleStep.AnchorData;
            // A step with no wrapped step gets only its own reflection and mapping contexts.
            if (ruleStep.WrappedStep != null)
            {
                AddProvider(new ReflectionContextProvider(wrappedStep));
            }
            AddProvider(new ReflectionContextProvider(ruleStep));
            MappingConsumerContextProvider consumerProvider = new MappingConsumerContextProvider(ruleStep, true, anchorData);

            // Only the last step of a truth table row gets the filtered mapping view. All other
            // steps see the full consumer context.
            if (!fxl.IsTruthTable || !ruleStep.IsLast)
            {
                AddProvider(consumerProvider);
                return;
            }

            AddProvider(new FilteredContextProvider(
                TruthTableLastItemInRowContextFilter,
                consumerProvider,
                false
            ));
        }

        /// <summary>
        /// Hides the Inputs/Specified Outcome Data branch and shows everything else, including
        /// shorter paths.
        /// </summary>
        private bool TruthTableLastItemInRowContextFilter(IContextProvider provider, string[] path)
        {
            if (path.Length >= 2 && path[0] == "Inputs" && path[1] == "Specified Outcome Data")
            {
                return false;
            }
            return true;
        }
    }
}
