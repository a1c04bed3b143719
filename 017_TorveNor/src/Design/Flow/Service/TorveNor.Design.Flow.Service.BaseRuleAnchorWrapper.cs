/*
 * Wraps a converter input mapping so a converter flow can be chosen and its inputs mapped through
 * the flow-step wrapper interface. ConverterMapping is the only shared state: ConverterFlowId
 * reads from it, setting that id replaces it, and InputData and InputMapping are read from the
 * current mapping. Subclasses supply the data-description lookups.
 */
namespace TorveNor.Design.Flow.Service;

using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;
using System;
using System.ComponentModel;
using System.Linq;

internal abstract class BaseRuleAnchorWrapper : IFlowStepWrapper, INotifyPropertyChanged, IValidationSource
{
    internal BaseRuleAnchorWrapper(RunConverterInputMapping converterMapping)
    {
        // A null mapping becomes an empty one, so later members dereference ConverterMapping
        // without null checks.
        this.ConverterMapping = converterMapping ?? new RunConverterInputMapping();
    }

    internal RunConverterInputMapping ConverterMapping
    {
        get;
        private set;
    }

    [TorveNor.Design.Flow.CoreSteps.ConverterFlowIdPicker]
    public string ConverterFlowId
    {
        get => MappingUtility.GetConverterFlowId(this.ConverterMapping);
        set
        {
            // The old mapping object, with its input mappings, is no longer referenced; the data
            // description returned alongside the new mapping is ignored.
            this.ConverterMapping = RuleUtilities.CreateConverterAnchorMapping(value, out DataDescription _);

            this.OnPropertyChanged(nameof(ConverterFlowId));
            // Both properties are read through ConverterMapping, so listeners learn they changed
            // too.
            this.OnPropertyChanged(nameof(InputData));
            this.OnPropertyChanged(nameof(InputMapping));
        }
    }

    [PropertyHidden]
    public DataDescription[] InputData => RuleUtilities.GetConverterInputs(this.ConverterMapping);

    [PropertyHidden]
    public IInputMapping[] InputMapping
    {
        get => this.ConverterMapping.ConverterFlowMappings;
        set
        {
            // Writes into the current mapping object and raises no change notification.
            this.ConverterMapping.ConverterFlowMappings = value;
        }
    }

    public DataDescriptionInformation? GetDataDescriptionInfo(DataDescription data)
    {
        return null;
    }

    public OutcomeScenarioInformation? GetOutcomeScenarioInfo(OutcomeScenarioData data)
    {
        return null;
    }

    [PropertyHidden]
    public AbstractFlowStep InnerStep => null;

    /// <summary>
    /// Reading OutcomeScenarios, or either accessor of OutputMapping, throws NotSupportedException.
    /// </summary>
    [PropertyHidden]
    public OutcomeScenarioData[] OutcomeScenarios => throw new NotSupportedException();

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

    public abstract DataDescription[] GetDataDescriptionsForStep(DataDescriptionType dataDescriptionType);

    public abstract DataDescription GetDataDescriptionForMapping(object? rawMapping);

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public ValidationIssue[] GetValidationIssues()
    {
        // Only issues whose reference property is ConverterFlowId are kept, so issues tied to
        // other properties are left out of this wrapper's result.
        return ValidationUtilities.ChangeReferenceProperty(
            this.ConverterMapping.GetValidationIssues(this, RuleStepMappingWrapper.ExpectedInputData)
                .Where(item => item.ReferenceProperty == nameof(ConverterFlowId)),
            nameof(ConverterFlowId)).ToArray();
    }
}
