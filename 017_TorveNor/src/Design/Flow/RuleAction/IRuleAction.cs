/*
 * Writable rule action contract with fixed id, title and category, a per-rule name and
 * applicability check, and RunAction over flow state data; two optional add-ons cover
 * initialization and extra outputs.
 */
using System;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.RuleAction;

[Writable]
public interface IRuleAction
{
    string Id
    {
        get;
    }

    string Title
    {
        get;
    }

    string Category
    {
        get;
    }

    String GetName(IRule rule);

    bool Applies(IRule rule);

    void RunAction(IRule rule, string ruleTrackingId, FlowStateData data);
}

public interface IRuleInitializableAction
{
    void Initialize(IRule rule);
}

public interface IAddOutputRuleAction
{
    DataDescription[] GetAdditionalOutputs(IRule rule);

    /// <summary>
    /// Reads one extra output by name, matching an entry from GetAdditionalOutputs.
    /// </summary>
    object GetAdditionOutputValue(IRule rule, FlowStateData overallData, String dataName);
}
