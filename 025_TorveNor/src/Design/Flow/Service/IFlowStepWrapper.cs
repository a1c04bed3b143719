/*
 * Wraps an AbstractFlowStep with property change notification. It exposes the step's input and
 * output data descriptions, its settable mappings, and metadata lookups per data description and
 * outcome scenario. IFlowAwareMapping.GetValidationIssues takes this wrapper, so a mapping can
 * inspect the step it belongs to.
 */
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepRegistration;
using TorveNor.Design.ProviderEditor;
using TorveNor.Utilities.Data;
using System;
using System.ComponentModel;
using System.Windows;

namespace TorveNor.Design.Flow.Service
{
    public interface IFlowStepWrapper : INotifyPropertyChanged
    {
        DataDescription[] InputData { get; }
        IInputMapping[] InputMapping { get; set; }

        DataDescriptionInformation GetDataDescriptionInfo(DataDescription data);

        OutcomeScenarioInformation GetOutcomeScenarioInfo(OutcomeScenarioData data);

        AbstractFlowStep InnerStep { get; }

        OutcomeScenarioData[] OutcomeScenarios { get; }

        IOutputMapping[] OutputMapping { get; set; }

        DataDescription[] GetDataDescriptionsForStep(DataDescriptionType dataDescriptionType);

        DataDescription GetDataDescriptionForMapping(Object rawMapping);
    }
}
