using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.Data;
using Microsoft.Extensions.DependencyInjection;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Configuration;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Mapping;

[Writable]
public interface IOutputMapping
{
    /// <summary>
    /// Writes the result value named resultValueName into overallData. stepInputData holds the
    /// step's inputs for mappings that need them.
    /// </summary>
    void DoMapping(string resultValueName, FlowStateData overallData, ResultData resultData, string flowId, string stepId, DataPair[] stepInputData);

    /// <summary>
    /// This is the only way to tell what name the scenarios are stored under in the persisted step
    /// </summary>
    string OutputScenarioName { get; set; }

    /// <summary>
    /// Describe the data this output mapping provides after it has successfully run
    /// </summary>
    string OutputDataName
    {
        get;
        set;
    }

    /// <summary>
    /// Describe the data this output mapping provides after it runs 
    /// </summary>
    string OutputDataTypeName
    {
        get;
        set;
    }

    bool OutputDataIsList
    {
        get;
        set;
    }

    /// <summary>
    /// Must agree with OutputDataName, OutputDataTypeName and OutputDataIsList so later steps see
    /// the same data.
    /// </summary>
    DataDescription[] GetDataDescriptionForOutput();

    bool UsesData(string name);

    void ChangeDataName(string fromName, string toName);
}

public interface IOutputMappingWithLinkedData
{
    /// <summary>
    /// The data this output is tied to, so it can be renamed or removed together with that data.
    /// </summary>
    DataDescription LinkedData { get; }
}
