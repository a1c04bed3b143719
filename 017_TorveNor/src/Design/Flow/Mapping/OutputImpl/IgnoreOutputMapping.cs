/*
 * Output mapping that discards a step result: mapping writes nothing to the flow state, it
 * describes no output data, reports no use of any data name, and renames leave it unchanged.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Mapping.OutputImpl
{
    [Writable]
    public sealed class IgnoreOutputMapping : OutputMappingBase
    {
        public IgnoreOutputMapping()
            : base()
        {
        }

        /// <summary>
        /// PropertiesOutputMapping skips sub-mappings of this type before reading the member, so it
        /// never calls this method.
        /// </summary>
        public override void DoMapping(string resultValueName, FlowStateData overallData, ResultData resultData,
                                       string flowId, string stepId, DataPair[] stepInputData)
        {
            // load up nothing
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
            // Nothing to do
        }
    }
}
