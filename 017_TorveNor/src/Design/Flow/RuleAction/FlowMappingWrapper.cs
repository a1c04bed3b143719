/*
 * Adapts a RunFlowRuleAction, its target flow and the calling rule to the flow-step shape that
 * MappingConsumerContextProvider consumes. The target flow's inputs act as the step's inputs, and
 * the rule's data acts as the sources. Mappings are read from and written straight to the action,
 * so edits land in the action without copying. Outputs, outcomes and data information are not
 * supported and return null.
 */
using TorveNor.Design.Flow.Mapping;
using System.ComponentModel;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Contexts;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.RuleAction
{
    public class FlowMappingWrapper : IFlowStepWrapper, INotifyPropertyChanged
    {
        private RunFlowRuleAction ruleAction;
        private Flow flow;
        private IRule rule;

        public FlowMappingWrapper(RunFlowRuleAction ruleAction, Flow flow, IRule rule)
        {
            this.ruleAction = ruleAction;
            this.flow = flow;
            this.rule = rule;
        }

        public DataDescription[] InputData
        {
            get
            {
                // A flow without declared inputs yields an empty array rather than null.
                return this.flow.InputData ?? new DataDescription[0];
            }
        }

        public IInputMapping[] InputMapping
        {
            get
            {
                return this.ruleAction.InputMapping ?? new IInputMapping[0];
            }
            set
            {
                // Writes through to the action; the wrapper keeps no copy of the mappings.
                this.ruleAction.InputMapping = value;
            }
        }

        /// <summary>
        /// Declared for INotifyPropertyChanged but not raised within this class.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        
        public AbstractFlowStep InnerStep
        {
            get { return null; }
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get { return null; }
        }

        public IOutputMapping[] OutputMapping
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public DataDescription GetDataDescriptionForMapping(object rawMapping)
        {
            return null;
        }

        public DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
        {
            return null;
        }

        public DataDescription[] GetDataDescriptionsForStep(DataDescriptionType dataDescriptionType)
        {
            // Returns the rule's input data for every requested description type.
            return rule.GetAllInputData();
        }

        public OutcomeScenarioInformation GetOutcomeScenarioInfo(OutcomeScenarioData data)
        {
            return null;
        }
    }
}
