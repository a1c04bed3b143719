using TorveNor;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    /// <summary>
    /// Builds the editable input fields of a flow and attaches them to the settings form's
    /// provider.
    /// </summary>
    public class FlowDataHelper
    {
        private const string FLOW_INPUT_DATA = "Flow Input Data";
        private const string INPUTS_CATEGORY = "Input Data";

        /// <summary>
        /// Returns null when the provider is null, or when flowId is empty; otherwise returns the
        /// current input values.
        /// </summary>
        public static DataPair[] CreateFlowInputs(string flowId, CompositeContextProvider provider, DataPair[] inputData = null)
        {
            if (!string.IsNullOrEmpty(flowId))
            {
                if (provider == null)
                    return null;

                // An unknown flow gives an empty description set, so the returned inputs are empty
                // rather than null.
                var dataDescriptions = FlowEngine.GetFlow(flowId)?.InputData ?? new DataDescription[0];
                foreach (var dataDesc in dataDescriptions)
                {
                    // Set the input data to go into the Input Data category for display in the property grid.
                    if (dataDesc.Categories == null)
                        dataDesc.Categories = new string[] { INPUTS_CATEGORY };
                }

                var contextProvider = SelveNo.GetEditableDynamicObjectContextProvider(dataDescriptions, inputData, true);
                // The new provider is registered before it is attached, so the form can resolve
                // it.
                ContextProviderRegistration.RegisterContext(contextProvider);

                // If we already had inputs set, we need to remove them before re-adding.
                if (provider.ProviderExists(FLOW_INPUT_DATA))
                    provider.RemoveProvider(FLOW_INPUT_DATA);

                // Only one input provider per name can exist, which is why any old one is removed
                // first.
                provider.AddProvider(FLOW_INPUT_DATA, contextProvider);
                
                // Return the inputs as a DataPair[] since the Flow Input is what we want to pass when the job actually runs
                return contextProvider.Target.Data;
            }
            
            // If there is no flowId then just delete any previous inputs.
            if (provider != null && provider.ProviderExists(FLOW_INPUT_DATA))
                provider.RemoveProvider(FLOW_INPUT_DATA);

            return null;
        }

    }

}
