/*
 * Runs a flow as an editor for one step's configuration inside a flow edit session. The edit
 * session id and step id travel as hidden string inputs, which ProcessInputDeclaration adds.
 * ProcessInputValues uses them to find the step and seeds the flow data with the step's
 * configuration pairs. OnFlowEnded reads the same ids from the final flow state and writes that
 * state back to the step, unless the first result path is "Cancel". Declared inputs also gather
 * the configuration values of every flow returned for the same id prefix.
 */
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow
{
    public class ConfigurableEditFlowBehavior : DefaultFlowBehavior
    {
        /// <summary>
        /// Both ids are read back with "as string", so a value of any other type arrives as null.
        /// The step key has the same text as ConfigurableStartBehavior.FLOW_STEP_ID.
        /// </summary>
        public static string FLOW_EDIT_SESSION_ID = "__FLOW_EDIT_SESSION___";
        public static string FLOW_STEP_ID = "__FLOW_STEP_ID___";
        
        public override bool IsUserSettable => false;

        public override string Name => "Edit Configurable Flow Data";

        public override bool ShowFlowInputs => false;

        /// <summary>
        /// Reads the flow from the edit session, passing false as the second argument. A missing
        /// session throws. A missing step is not checked here, and callers treat a null result as
        /// nothing to do.
        /// </summary>
        internal FlowStep GetFlowStep(string sessionId, string stepId)
        {
            Flow flow = FlowEditService.GetFlowFromSession(sessionId, false);
            if (flow == null)
            {
                throw new LoggedException("Could not find flow session " + sessionId);
            }
            return flow.GetStepById(stepId);
        }

        public override void ProcessInputValues(Flow flow, FlowStateData data)
        {
            FlowStep step = GetFlowStep(data[FLOW_EDIT_SESSION_ID] as string, data[FLOW_STEP_ID] as string);
            // Returning here also skips the base input processing.
            if (step == null)
            {
                return;
            }
            base.ProcessInputValues(flow, data);
            // Base processing runs first, so a configuration pair replaces any same-named value it
            // set. If base sets Color=red and the configuration holds Color=blue, the data ends
            // with blue.
            if (step.WrappedStep is IConfigurationStep)
            {
                // A null configuration result iterates over an empty array instead of failing.
                foreach (DataPair pair in (step.WrappedStep as IConfigurationStep)?.GetConfigurationData() ?? new DataPair[0])
                {
                    data[pair.Name] = pair.OutputValue;
                }
            }
            else
            {
                throw new LoggedException("Step " + step.Name + " is not an IConfigurationStep");
            }
        }

        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            // Uses the part of the flow id before the first dot, so "Reports.Edit" looks up
            // "Reports". An id with no dot is used whole.
            List<Flow> flows = FlowEditService.GetAllFlows(flow.Id.Split('.').FirstOrDefault(), true);
            // The two hidden inputs are added only when the session input is missing, so repeated
            // calls do not duplicate them.
            if (inputData.FirstOrDefault((i) => i.Name == FLOW_EDIT_SESSION_ID) == null)
            {
                inputData = new List<DataDescription>(inputData)
                {
                    new DataDescription(typeof(string), FLOW_EDIT_SESSION_ID),
                    new DataDescription(typeof(string), FLOW_STEP_ID),
                }.ToArray();
            }
            
            // With no related flows, the base declaration step is skipped.
            if (flows == null || flows.Count == 0)
            {
                return inputData;
            }

            foreach (Flow configurableFlow in flows)
            {
                // Adds each configuration value whose name is not yet declared. On duplicate
                // names, the first flow seen wins.
                foreach (PlaceholderData mainInput in new ConfigurableFlowSharedDataEditor(configurableFlow).ConfigurationValues)
                {
                    if (inputData.FirstOrDefault(i => i.Name == mainInput.DataName) == null)
                    {
                        inputData = inputData
                            .Concat(new DataDescription[] { new DataDescription(mainInput.DataType, mainInput.DataName, mainInput.IsArray, false, false) })
                            .ToArray();
                    }
                }
            }
            return base.ProcessInputDeclaration(flow, inputData);
        }

        public override void OnFlowEnded(Flow f, PrimaryFlowTrackingData data, AbstractResultState result)
        {
            // The ids come from the last recorded flow state, not the initial inputs.
            FlowStep step = GetFlowStep(data.LastFlowStateData[FLOW_EDIT_SESSION_ID] as string, data.LastFlowStateData[FLOW_STEP_ID] as string);
            if (step == null)
            {
                return;
            }
        
            // A result that is not a CompletedResult, or has no results, gives null here. Null is
            // not "Cancel", so the data is still saved.
            string CancelPath = (result as CompletedResult)?.Results?.FirstOrDefault()?.ResultPath;
            if (CancelPath != "Cancel")
            {
                IConfigurationStep configStep = step.WrappedStep as IConfigurationStep;
                // Every value in the final state is handed over, including the two hidden id
                // entries.
                configStep?.SetConfigurationData(
                    data.LastFlowStateData.ToDataPairs()
                );
            }

            base.OnFlowEnded(f, data, result);
        }

        /// <summary>
        /// Nothing is added beyond the base behavior.
        /// </summary>
        public override void OnBehaviorAssigned(Flow f)
        {
           
            base.OnBehaviorAssigned(f);
        }
    }
}
