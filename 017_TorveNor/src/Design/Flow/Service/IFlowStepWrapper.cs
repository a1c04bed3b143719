using System;
using TorveNor.Design.Flow.Mapping;
using System.ComponentModel;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using Microsoft.Extensions.DependencyInjection;
using TorveNor.Design.Flow.Mapping.InputImpl;
using Microsoft.Extensions.Configuration;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Service;

public enum FlowServiceNotificationType
{
    Add,
    Delete,
    Update
}

/// <summary>
/// Design-time view of a flow step, exposing its data and mappings and raising change
/// notifications.
/// </summary>
public interface IFlowStepWrapper : INotifyPropertyChanged
{
    DataDescription[] InputData { get; }

    DataDescriptionInformation GetDataDescriptionInfo(DataDescription data);

    OutcomeScenarioInformation GetOutcomeScenarioInfo(OutcomeScenarioData data);

    /// <summary>
    /// Use this if you need to get to the actual step the wrapper is wrapping
    /// No extra information is stored on the step, though--so this property doesn't
    /// get you any information about its flow/etc...unless the step is IFlowAware
    /// 
    /// At that point though you shouldn't be using the wrapper anyway since it's a hybrid
    /// design/runtime object
    /// </summary>
    AbstractFlowStep InnerStep { get; }

    OutcomeScenarioData[] OutcomeScenarios { get; }

    IInputMapping[] InputMapping { get; set; }

    IOutputMapping[] OutputMapping { get; set; }

    DataDescription[] GetDataDescriptionsForStep(DataDescriptionType dataDescriptionType);

    /// <summary>
    /// rawMapping is an input or output mapping object, so it is typed as object.
    /// </summary>
    DataDescription GetDataDescriptionForMapping(Object rawMapping);
}
