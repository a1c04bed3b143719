/*
 * Adapts a rule table header so a flow editor can show and edit its anchor data mapping as the
 * only default input. The getter hands out the header's mapping, or a fresh one named
 * "AnchorData", and the setter writes back only a mapping that holds a value, clearing it
 * otherwise, then raises PropertyChanged. Outputs and outcome scenarios throw
 * NotSupportedException. The step's available data is the flow inputs of the header's rule.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace TorveNor.Design.Flow.Service.Edit
{
    public class RuleTableHeaderMappingWrapper : IFlowStepWrapper, INotifyPropertyChanged
    {
        private readonly TorveNor.Design.Flow.RuleTable.RuleTableHeader ruleTableHeader;

        /// <summary>
        /// A new instance on each read; its name "AnchorData" matches the default mapping's
        /// InputDataName, so GetDataDescriptionForMapping can resolve that mapping.
        /// </summary>
        public static TorveNor.Design.Flow.Mapping.DataDescription ExpectedInputData
        {
            get
            {
                return new TorveNor.Design.Flow.Mapping.DataDescription(typeof(object), "AnchorData");
            }
        }

        public RuleTableHeaderMappingWrapper(TorveNor.Design.Flow.RuleTable.RuleTableHeader ruleTableHeader)
        {
            this.ruleTableHeader = ruleTableHeader;
        }

        public TorveNor.Design.Flow.Mapping.DataDescription[] InputData
        {
            get
            {
                return new[] { ExpectedInputData };
            }
        }


        [TorveNor.Design.Properties.PropertyClassification(0, "Default Inputs")]
        public TorveNor.Design.Flow.Mapping.IInputMapping[] InputMapping
        {
            get
            {
                // A null header yields null; a header mapping that is missing or not a
                // SelectValueInputMapping is replaced by an unsaved default, so the editor always
                // gets one element.
                return
                    this.ruleTableHeader == null ? null : new TorveNor.Design.Flow.Mapping.InputImpl.SelectValueInputMapping[] {((ruleTableHeader.AnchorDataMapping as TorveNor.Design.Flow.Mapping.InputImpl.SelectValueInputMapping) ?? new TorveNor.Design.Flow.Mapping.InputImpl.SelectValueInputMapping() { InputDataName = "AnchorData" })};
            }
            set
            {
                // Only the first element is read; a null element, another mapping type, or
                // HasValue returning false all clear the header's mapping.
                if ((value[0] as TorveNor.Design.Flow.Mapping.InputImpl.SelectValueInputMapping)?.HasValue() ?? false)
                {
                    ruleTableHeader.AnchorDataMapping = value[0];
                }
                else
                {
                    ruleTableHeader.AnchorDataMapping = null;
                }
                // CallerMemberName fills in "InputMapping" as the changed property name.
                OnPropertyChanged();
            }
        }

        [TorveNor.Design.Properties.PropertyHidden]
        public TorveNor.Design.Flow.AbstractFlowStep InnerStep
        {
            get
            {
                return null;
            }
        }

        [TorveNor.Design.Properties.PropertyHidden]
        public TorveNor.Design.Flow.Mapping.OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Hidden from the property grid, so the editor does not read it.
                throw new NotSupportedException();
            }
        }

        [TorveNor.Design.Properties.PropertyHidden]
        public TorveNor.Design.Flow.Mapping.IOutputMapping[] OutputMapping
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

        public TorveNor.Design.Flow.Mapping.DataDescription GetDataDescriptionForMapping(object rawMapping)
        {
            if (rawMapping is TorveNor.Design.Flow.Mapping.IInputMapping mapping)
            {
                // Matches by name against InputData, e.g. a mapping with InputDataName
                // "AnchorData" resolves to ExpectedInputData, while any other name yields null.
                return ((this.InputData != null) ? this.InputData : (new TorveNor.Design.Flow.Mapping.DataDescription[0])).FirstOrDefault((TorveNor.Design.Flow.Mapping.DataDescription m) => ((m != null) && (m.Name == mapping.InputDataName)));
            }
            // Output or other non-input mappings are rejected here rather than returning null.
            throw new ArgumentException("Unknown mapping type.", "rawMapping");
        }

        public TorveNor.Design.Flow.Mapping.DataDescriptionInformation GetDataDescriptionInfo(TorveNor.Design.Flow.Mapping.DataDescription data)
        {
            return null;
        }

        public TorveNor.Design.Flow.Mapping.DataDescription[] GetDataDescriptionsForStep(TorveNor.Utilities.Data.DataDescriptionType dataDescriptionType)
        {
            // dataDescriptionType is not used; a null result from GetFlowInputs becomes an empty
            // array, and each call returns a new array.
            var dataDescriptions = new List<TorveNor.Design.Flow.Mapping.DataDescription>((ruleTableHeader.Rule.GetFlowInputs() ?? new TorveNor.Design.Flow.Mapping.DataDescription[0]));
            return dataDescriptions.ToArray();
        }

        public TorveNor.Design.Flow.Mapping.OutcomeScenarioInformation GetOutcomeScenarioInfo(TorveNor.Design.Flow.Mapping.OutcomeScenarioData data)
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
