/*
 * Shared base for output mappings, which copy a step's result into flow state data: it holds the
 * stored scenario name, data name, type name and list flag, and identifies mappings by data name
 * for object comparison. Subclasses supply the mapping, output description, data-use check and
 * rename.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.Data.ObjectComparison;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Mapping.OutputImpl
{
    [Writable]
    public abstract class OutputMappingBase : IOutputMapping, IObjectComparisonEquals, IObjectComparisonDescriptor
    {
        public OutputMappingBase()
        {
        }

        [WritableValue]
        public String OutputScenarioName { get; set; }

        [WritableValue]
        public String OutputDataName { get; set; }

        [WritableValue]
        public String OutputDataTypeName { get; set; }

        [WritableValue]
        public bool OutputDataIsList { get; set; }

        #region IObjectComparisonEquals, IObjectComparisonDescriptor
        /// <summary>
        /// Two mappings match when their OutputDataName strings are equal, whatever their concrete
        /// types; two null names also match.
        /// </summary>
        public bool IsSameObject(object o)
        {
            return (o is IOutputMapping) && ((o as IOutputMapping).OutputDataName == OutputDataName);
        }

        /// <summary>
        /// For example, scenario "Done" and data "total" give "Output Mapping: Done/total".
        /// </summary>
        public string Descriptor
        {
            get
            {
                return "Output Mapping: " + OutputScenarioName + "/" + OutputDataName;
            }
        }
        #endregion

        public abstract void DoMapping(String resultValueName, FlowStateData overallData, ResultData resultData,
                                       String flowId, String stepId, DataPair[] stepInputData);
        public abstract DataDescription[] GetDataDescriptionForOutput();

        public abstract bool UsesData(string name);

        public abstract void ChangeDataName(string fromName, string toName);

        /// <summary>
        /// Per-thread flag that sub-mapping setters raise when a mapping's shape changes; each
        /// thread sees its own copy, and the code here only ever sets it to true.
        /// </summary>
        [ThreadStatic]
        internal static bool ReRunFlowValidation = false; 
    }
}
