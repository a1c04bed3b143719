/*
 * Copies the step result into the flow state under the same name it had in the result data, and
 * declares the linked data description as its only output.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Mapping.OutputImpl
{
    /// <summary>
    /// The PassThroughOutputMapping
    /// 
    /// Maps the mapped value directly into the data package
    /// </summary>
    [Writable]
    public sealed class PassThroughOutputMapping : OutputMappingBase, IOutputMappingWithLinkedData
    {
        #region IFlowAwareMapping
        [WritableValue]
        DataDescription data;
        public DataDescription LinkedData { get { return this.data; } }
        #endregion

        #region Construction
        public PassThroughOutputMapping() : base()
        {
        }
        /// <summary>
        /// Supplies the description returned by GetDataDescriptionForOutput.
        /// </summary>
        public PassThroughOutputMapping(DataDescription data)
        {
            this.data = data;
        }
        #endregion

        #region Methods
        public override void DoMapping(string resultValueName, FlowStateData overallData, ResultData resultData, string flowId, string stepId, DataPair[] stepInputData)
        {            
            // There is no renaming: the result's name becomes the flow variable name.
            overallData[resultValueName] = resultData[resultValueName];
        }
        public override DataDescription[] GetDataDescriptionForOutput()
        {
            // With the parameterless constructor, data stays null, so the returned array holds one
            // null entry.
            return new DataDescription[]{this.data};
        }

        public override bool UsesData(string name)
        {
            // No variable name is stored, so usage checks are always false and renames have
            // nothing to change.
            return false;
        }

        public override void ChangeDataName(string fromName, string toName)
        {
        }
        #endregion 
    }
}
