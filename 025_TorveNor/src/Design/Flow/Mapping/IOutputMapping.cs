using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Mapping
{
    [Writable()]
    public interface IOutputMapping
    {
        /// <summary>
        /// Writes a result value into the overall flow data. The flow id, step id and step input
        /// data are passed for context.
        /// </summary>
        void DoMapping(string resultValueName, FlowStateData overallData, ResultData resultData, string flowId, string stepId, DataPair[] stepInputData);

        /// <summary>
        /// The scenario name ties this mapping to one outcome scenario of the step.
        /// </summary>
        string OutputScenarioName { get; set; }
        string OutputDataName { get; set; }
        string OutputDataTypeName { get; set; }
        bool OutputDataIsList { get; set; }

        DataDescription[] GetDataDescriptionForOutput();

        /// <summary>
        /// Checks to see if this outcome use the parameters name
        /// </summary>
        /// <param name="name">The name of the data to be used.</param>
        /// <returns>True if it uses the data with the passed in name, False if not.</returns>
        bool UsesData(string name);

        /// <summary>
        /// This returns the what the name should be changed to.
        /// </summary>
        /// <param name="fromName">The current name of the output.</param>
        /// <param name="toName">The replacement name.</param>
        void ChangeDataName(string fromName, string toName);
    }
    /// <summary>
    /// Optional extra interface for output mappings that are tied to one data description.
    /// </summary>
    public interface IOutputMappingWithLinkedData
    {
        DataDescription LinkedData { get; }
    }
}
