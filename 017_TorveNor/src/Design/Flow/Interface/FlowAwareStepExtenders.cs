using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Interface
{
    /// <summary>
    /// Extension helpers for steps that know which flow step they belong to.
    /// </summary>
    internal static class FlowAwareStepExtenders
    {
        /// <summary>
        /// Attempts to find the data source associated with the step
        /// </summary>
        /// <param name="step">Step whose available flow data is searched</param>
        /// <param name="dataPath">Data path within the step used to find the data descriptions</param>
        internal static DataDescription FindFlowData(this IFlowAwareStep step, string dataPath)
        {
            // Without a flow step there is no flow data to search, so null is returned rather than
            // throwing.
            if (step == null || step.FlowStep == null)
            {
                return null;
            }
            // Gathers every readable data description available to the flow step, then resolves
            // the path among them.
            List<DataDescription> allAvailableData = new List<DataDescription>(FlowUtilities.GetDataDescriptionsForStep(step.FlowStep, DataDescriptionType.Read, true));

            DataDescription sourceData = DataUtilities.GetDataDescription(allAvailableData.ToArray(), dataPath, DataDescriptionType.Read, true);

            return sourceData;
        }
    }
}
