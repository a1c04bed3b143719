/*
 * An output mapping that discards the step result. Mapping writes nothing, and the mapping
 * declares no output data, reports no variable use and has nothing to rename.
 * PropertiesOutputMapping skips sub-mappings of this type without calling them.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Mapping.OutputImpl
{
    /// <summary>
    /// Represents an output mapping that ignores its data.
    /// </summary>
    [Writable]
    public sealed class IgnoreOutputMapping : OutputMappingBase
    {
        public IgnoreOutputMapping()
            : base()
        {
        }

        public override void DoMapping(string resultValueName, FlowStateData overallData, ResultData resultData, string flowId, string stepId, DataPair[] stepInputData)
        {
        }
        public override DataDescription[] GetDataDescriptionForOutput()
        {
            return new DataDescription[0];
        }

        public override bool UsesData(string name)
        {
            return false;
        }

        public override void ChangeDataName(string fromName, string toName)
        {
        }
    }
}
