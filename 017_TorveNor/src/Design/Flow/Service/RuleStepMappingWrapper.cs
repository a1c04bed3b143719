using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Service
{
    /// <summary>
    /// Presents a rule step's anchor-data mapping as a flow step with one input and no outputs or
    /// outcomes, so the mapping editor can edit it.
    /// </summary>
    public class RuleStepMappingWrapper : IFlowStepWrapper, INotifyPropertyChanged
    {
        private readonly RuleStep step;

        /// <summary>
        /// Builds a new instance on each read; its name must stay equal to the default mapping's
        /// InputDataName.
        /// </summary>
        public static DataDescription ExpectedInputData
        {
            get
            {
                return new DataDescription(typeof(object), RuleStep.DataName);
            }
        }

        /// <summary>
        /// Property grid path of the anchor mapping's path editor: category / input / input__path.
        /// </summary>
        public static string[] Path
        {
            get
            {
                return new[] { "Default Inputs", RuleStep.DataName, RuleStep.DataName + "__path" };
            }
        }

        public RuleStepMappingWrapper(RuleStep step)
        {
            this.step = step;
        }

        public DataDescription[] InputData
        {
            get
            {
                return new[] { ExpectedInputData };
            }
        }

        [PropertyClassification(0, "Default Inputs")]
        public IInputMapping[] InputMapping
        {
            get
            {
                // Always one entry, or null without a step. With no stored mapping a fresh default
                // is shown, whose InputDataName matches ExpectedInputData.Name.
                return this.step == null ? null : new IInputMapping[] { this.step.AnchorDataMapping ?? new SelectValueInputMapping() { InputDataName = RuleStep.DataName } };
            }
            set
            {
                // Only the first entry is read. A select-value mapping without a value clears the
                // stored mapping.
                var mapping = value?.FirstOrDefault();
                if (mapping is SelectValueInputMapping selectValue && !selectValue.HasValue())
                {
                    mapping = null;
                }
                this.step.AnchorDataMapping = mapping;
                OnPropertyChanged();
            }
        }

        [PropertyHidden]
        public AbstractFlowStep InnerStep
        {
            get
            {
                return this.step;
            }
        }

        [PropertyHidden]
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        [PropertyHidden]
        public IOutputMapping[] OutputMapping
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public DataDescription GetDataDescriptionForMapping(object rawMapping)
        {
            if (rawMapping is IInputMapping mapping)
            {
                // Matches by name; an unknown name yields null rather than throwing.
                return this.InputData.FirstOrDefault(m => m != null && m.Name == mapping.InputDataName);
            }
            throw new ArgumentException("Unknown mapping type.", "rawMapping");
        }

        public DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
        {
            return null;
        }

        public DataDescription[] GetDataDescriptionsForStep(DataDescriptionType dataDescriptionType)
        {
            // The dataDescriptionType is ignored: the anchor reads what the rule step can read.
            return new List<DataDescription>(this.step.GetRuleStepInputs() ?? new DataDescription[0]).ToArray();
        }

        public OutcomeScenarioInformation GetOutcomeScenarioInfo(OutcomeScenarioData data)
        {
            return null;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
