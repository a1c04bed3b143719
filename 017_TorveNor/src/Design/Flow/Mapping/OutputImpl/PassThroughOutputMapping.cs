/*
 * Output mapping that copies the step result unchanged into flow state under the result's own
 * name, and describes its output with one stored data description.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;


namespace TorveNor.Design.Flow.Mapping.OutputImpl
{
    [Writable]
    public sealed class PassThroughOutputMapping : OutputMappingBase, IOutputMappingWithLinkedData
    {
        /// <summary>
        /// Stored description returned as the only output; it stays null when the parameterless
        /// constructor is used and storage supplies none.
        /// </summary>
        [WritableValue]
        private DataDescription data;

        public PassThroughOutputMapping()
            : base()
        {
        }

        public PassThroughOutputMapping(DataDescription data)
            : base()
        {
            this.data = data;
        }

        #region IOutputMappingWithLinkedData Members

        public DataDescription LinkedData
        {
            get { return this.data; }
        }

        #endregion

        public override void DoMapping(string resultValueName, FlowStateData overallData, ResultData resultData,
                                       string flowId, string stepId, DataPair[] stepInputData)
        {
            // The value goes in under resultValueName itself, so the flow state name always equals
            // the result name.
            overallData[resultValueName] = resultData[resultValueName];
        }


        public override DataDescription[] GetDataDescriptionForOutput()
        {
            return new DataDescription[] { this.data};
        }

        /// <summary>
        /// Reports no use of any name, so data renames never change this mapping.
        /// </summary>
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
