using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data.ObjectComparison;
using System;

namespace TorveNor.Design.Flow.Mapping.OutputImpl
{
    /// <summary>
    /// Contains an implementation of a default mapping that simply puts the data into the new data context
    /// </summary>
    [Writable]
    public abstract class OutputMappingBase : IOutputMapping, IObjectComparisonEquals, IObjectComparisonDescriptor
    {
        #region Construction
        public OutputMappingBase()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// ScenarioName (property)
        /// </summary>
        [WritableValue]
        public string OutputScenarioName { get; set; }

        /// <summary> 
        /// DataName (property) 
        /// </summary>
        [WritableValue]
        public string OutputDataName { get; set; }

        /// <summary> 
        /// DataType (property) 
        /// </summary>
        [WritableValue]
        public string OutputDataTypeName { get; set; }

        /// <summary> 
        /// DataIsList (property) 
        /// </summary>
        [WritableValue]
        public bool OutputDataIsList { get; set; }
        #endregion
        #region IOutputMapping methods
        public abstract void DoMapping(string resultValueName, FlowStateData overallData, ResultData resultData, string flowId, string stepId, DataPair[] stepInputData);
        public abstract DataDescription[] GetDataDescriptionForOutput();
        public abstract bool UsesData(string name);
        public abstract void ChangeDataName(string fromName, string toName);
        #endregion

        #region IObjectComparisonDescriptor Members

        /// <summary>
        /// Two mappings count as the same object when their output data names are equal; the
        /// scenario name is not compared.
        /// </summary>
        public bool IsSameObject(object o)
        {
            if(o is IOutputMapping)
            {
                return (o as IOutputMapping).OutputDataName == this.OutputDataName;
            }
            return false;
        }

        /// <summary>
        /// The descriptor
        /// </summary>
        public string Descriptor
        {
            get 
            {
                // Used to label this mapping in object comparison results.
                return "Output Mapping: " + this.OutputScenarioName + "/" + this.OutputDataName;
            }
        }
        #endregion

        #region Public Static

        /// <summary>
        /// This is a switch that might seems a bit hacky, but we need a way to propogate
        /// not being able to use the flow data when validating the mappings.
        /// This will allow us to switch the validation method for the flow.
        /// </summary>
        [ThreadStatic]
        internal static bool ReRunFlowValidation;

        #endregion

    }
}
