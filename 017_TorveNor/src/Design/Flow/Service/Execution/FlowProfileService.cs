/*
 * Starts a flow in profiling mode on a background job and returns a tracking id at once, so the
 * caller can wait for the result event on that id. The public method checks the flow id and fills
 * in a tracking id when none is given. It then loads the flow and builds its input dictionary
 * through the private helper, which layers direct inputs, context data, unit test data and sample
 * data in that order. The queued job starts the flow, turns the returned instruction into a
 * ProfileFlowDataEvent and sends it through ClientEventsService, keyed on the same tracking id.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Service.Execution
{
    [AutoRegisterService("FlowProfileService", typeof(IFlowProfileService))]
    public class FlowProfileService : IFlowProfileService
    {
        public string ProfileFlowWithDataAndTrackingId(AbstractUserContext userContext, FlowProfileParameters profileParameters)
        {
            if (string.IsNullOrEmpty(profileParameters.FlowId))
            {
                throw new ArgumentNullException("profileParameters", "Flow Id cannot be null");
            }

            // A generated id is written back into the caller's parameters, so the queued job, the
            // job name, the sent event and the return value all share it; a whitespace-only id is
            // kept as given.
            if (string.IsNullOrEmpty(profileParameters.TrackingId))
            {
                profileParameters.TrackingId = Guid.NewGuid().ToString();
            }

            Flow flow;
            if (profileParameters.ForSession)
            {
                flow = FlowEngine.LoadFlowByID(profileParameters.FlowId, false, true, true);
            }
            else
            {
                flow = FlowEngine.GetFlow(profileParameters.FlowId);
            }

            Dictionary<string, object> inputs = GetFlowInputsFromProfileParameters(profileParameters, flow);
            // A profiler entry already supplied by any input source is kept; otherwise the key is
            // added with itself as the value.
            if (!inputs.ContainsKey(FlowEngine.RUN_FLOW_PROFILER))
            {
                inputs[FlowEngine.RUN_FLOW_PROFILER] = FlowEngine.RUN_FLOW_PROFILER;
            }

            ThreadJobService.AddToQueue(DateUtilities.Now(), new DefaultThreadJob(new SimpleDelegate(() =>
            {
                using (DisposableUserContext jobContext = new DisposableUserContext(userContext))
                {
                    FlowExecutionStateInstruction instruction = null;
                    // The instruction is assigned inside this callback and read right after, so
                    // the lines below need the callback to have run before RememberToRecentResult
                    // returns.
                    FlowEngine.RememberToRecentResult(profileParameters.RememberToRecents, () =>
                    {
                        instruction = FlowExecutionService.StartFlowWithData(jobContext, flow, TorveNor.Utilities.Data.Extenders.ToDataPairArray(inputs), profileParameters.TrackingId, false);
                    });

                    ProfileFlowDataEvent profileEvent = new ProfileFlowDataEvent { FlowTrackingId = instruction.FlowTrackingId };
                    IFormInstructionWithStepTrackingId stepInstruction = instruction as IFormInstructionWithStepTrackingId;
                    profileEvent.StepTrackingId = stepInstruction != null ? stepInstruction.StepTrackingId : string.Empty;
                    profileEvent.InstructionTypeName = instruction.GetType().Name;
                    ExceptionResultInstruction exceptionInstruction = instruction as ExceptionResultInstruction;
                    profileEvent.ExceptionMessage = exceptionInstruction != null ? exceptionInstruction.ExceptionMessage : "";

                    ClientEventsService.SendEvent(profileParameters.TrackingId, profileEvent);
                }
            })), "Flow Profiling - " + profileParameters.TrackingId);

            return profileParameters.TrackingId;
        }

        /// <summary>
        /// Later sources overwrite earlier ones by name: with InputData x=1, unit test input x=2
        /// and sample x=3, the flow gets x=3. Whitespace-only context, unit test and sample ids
        /// count as absent.
        /// </summary>
        private static Dictionary<string, object> GetFlowInputsFromProfileParameters(FlowProfileParameters parameters, Flow flow)
        {
            Dictionary<string, object> inputs = TorveNor.Utilities.Data.Extenders.ToDictionary(parameters.InputData ?? new DataPair[0]);

            if (!string.IsNullOrWhiteSpace(parameters.ContextId))
            {
                DebugParametersUtil.ProcessInputDataFromContext(inputs, parameters.ContextId, flow.GetFlowInputs());
            }

            if (!string.IsNullOrWhiteSpace(parameters.UnitTestId))
            {
                FlowUnitTestData unitTestData = UnitTestHelper.GetUnitTestExtensionData<FlowUnitTestData>(parameters.UnitTestId, true);
                // A unit test id without extension data aborts the run, while a sample id without
                // data is skipped further down.
                if (unitTestData == null)
                {
                    throw new BusinessRuleException("Provided unit test doesn't have any data.");
                }

                foreach (DataPair pair in UnitTestHelper.CloneUnitTestData(unitTestData.Inputs))
                {
                    inputs[pair.Name] = pair.OutputValue;
                }
            }

            if (!string.IsNullOrWhiteSpace(parameters.SampleId))
            {
                DataPair[] sampleData = SamplingDataHelper.GetSamplingData(parameters.SampleId, flow, true);
                if (sampleData != null)
                {
                    foreach (DataPair pair in UnitTestHelper.CloneUnitTestData(sampleData))
                    {
                        inputs[pair.Name] = pair.OutputValue;
                    }
                }
            }

            return inputs;
        }
    }
}
