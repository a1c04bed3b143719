/*
 * Starts a flow whose data is seeded from one step of an existing flow found through FlowEngine.
 * The flow id and step id are hidden string inputs, declared alongside folder and tracking id
 * inputs. At input time the step's input mappings are evaluated against the incoming data, and
 * then the step's configuration pairs are laid over the result. Unlike the edit behavior, nothing
 * is written back to the step when the flow ends. A missing step, or one that is not an
 * IConfigurationStep, throws.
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
    public class ConfigurableStartBehavior : DefaultFlowBehavior
    {
        /// <summary>
        /// Names of the hidden inputs. Each one is declared as a string input in
        /// ProcessInputDeclaration.
        /// </summary>
        public static string FLOW_ID = "__FLOW_ID___";
        public static string FLOW_STEP_ID = "__FLOW_STEP_ID___";
        public static string FOLDER_ID = "FolderId";
        public static string FLOW_TRACKING_ID = "FlowTrackingId";

        public override bool IsUserSettable => false;

        public override string Name => "Start Configurable Flow Data";

        public override bool ShowFlowInputs => false;

        /// <summary>
        /// Throws when either the flow or the step is missing, so callers never receive null.
        /// </summary>
        internal FlowStep GetFlowStep(string flowId, string stepId)
        {
            FlowStep result = FlowEngine.GetFlow(flowId)?.GetStepById(stepId);
            if (result == null)
            {
                throw new LoggedException("Could not find step " + stepId + " in flow session " + flowId);
            }
            return result;
        }

        public override void ProcessInputValues(Flow flow, FlowStateData data)
        {
            FlowStep step = GetFlowStep(data[FLOW_ID] as string, data[FLOW_STEP_ID] as string);
            // The step is resolved before base processing, so a bad id fails before any input is
            // touched.
            base.ProcessInputValues(flow, data);
            if (step.WrappedStep is IConfigurationStep)
            {
                // Each mapping is evaluated with the wrapped step as consumer. The type and list
                // flag come from the step's input of the same name. Without such an input, the
                // type is null and the flag is false. The result is stored back into data, so
                // later mappings are given data that already holds earlier results.
                foreach (IInputMapping mapping in step.InputMapping ?? new IInputMapping[0])
                {
                    data[mapping.InputDataName] = mapping.GetInputValue(
                            step.WrappedStep as IDataConsumer,
                            data,
                            step.InputData?.FirstOrDefault((d) => d.Name == mapping.InputDataName)?.Type,
                            step.InputData?.FirstOrDefault((d) => d.Name == mapping.InputDataName)?.IsList == true,
                            mapping.InputDataName,
                            null
                        );
                }

                // Runs after the mappings, so a configuration pair overrides a mapped value of the
                // same name.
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
            List<Flow> flows = FlowEditService.GetAllFlows(flow.Id.Split('.').FirstOrDefault(), true);
            // The four hidden inputs are appended on every call, without checking for existing
            // names.
            inputData = new List<DataDescription>(inputData)
            {
                new DataDescription(typeof(string), FLOW_ID),
                new DataDescription(typeof(string), FOLDER_ID),
                new DataDescription(typeof(string), FLOW_TRACKING_ID),
                new DataDescription(typeof(string), FLOW_STEP_ID),
            }.ToArray();
            // With no related flows, the list returns without the base declaration step.
            if (flows == null || flows.Count == 0)
            {
                return inputData;
            }

            foreach (Flow configurableFlow in flows)
            {
                // The same prefix lookup as the edit behavior: configuration values from every
                // related flow are added once by name, and the first flow seen wins.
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
    }
}
