/*
 * Defines a flow step meant to run a linked flow through an agent, plus a handler for the agent's
 * replies. RunAgentFlow adds an agent id input to the inputs it inherits, but its Start always
 * throws, so the step cannot be started here. RunAgentFlowResultHandler resumes the waiting flow
 * when a result arrives and ignores every other notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Agent;
using TorveNor.ServiceLayer.Services.Agent;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps
{
    [AutoRegisterStep("Run Agent Flow", new string[] { "Designer Entities", "Flows", "Advanced" })]
    public class RunAgentFlow : BaseLinkedFlowStep, IAsyncStep
    {
        const string AGENT_ID_INPUT = "Agent Id";
        
        [WritableValue]
        bool storeFlow;

        public void Start(StepStartData data)
        {
            // Starting always fails with a BusinessRuleException before any agent work is done.
            throw new BusinessRuleException("Running Flows via the Agent is not supported in this Version");
        }

        public override DataDescription[] InputData
        {
            get
            {
                List<DataDescription> inputData = new List<DataDescription>();

                inputData.AddRange(base.InputData);

                // The agent id is chosen with a folder picker over agent data and is listed after
                // the inherited inputs.
                inputData.Add(new DataDescription(typeof(string), AGENT_ID_INPUT) { EditorAttribute = new FolderPickerEditorAttribute(typeof(AgentData).FullName, "AGENT FOLDER", "Agents", PickerFolderVisibility.Visible) });
                
                return inputData.ToArray();
            }
        }
    }
    
    public class RunAgentFlowResultHandler : IAgentResultsHandler
    {
        public void PostResult(AgentInstructions instructions, AgentInstructionsResult r)
        {
            // Reads the flow and step tracking ids back from the instruction data by entry name.
            string topFlowTrackingId = instructions.Data.FirstOrDefault(d => d.Name == "FlowTrackingId").OutputValue as string;

            string stepId = instructions.Data.FirstOrDefault(d => d.Name == "StepTrackingId").OutputValue as string;

            // Finds the engine through the top-level tracking id derived from the stored one, then
            // reports the step Done with the agent's outputs as name/value pairs.
            FlowEngine sourceEngine = FlowEngine.GetEngine(FlowEngine.GetTopFlowTrackingId(topFlowTrackingId), true);

            sourceEngine.Done(topFlowTrackingId, stepId, new ResultData("Done", r.Data.Select(d => new KeyValuePair<string, object>(d.Name, d.OutputValue)).ToArray()));
        }
        
        // no op
        public void PostTimeout(AgentInstructions instructions)
        {
        }
        
        // no op
        public void PostError(AgentInstructions instructions, string errorDetails)
        {
        }

        /// <summary>
        /// Start, end and status notifications need no action for this step, so they are left
        /// empty.
        /// </summary>
        public void PostStart(AgentInstructions instructions)
        {
        }

        public void PostEnd(AgentInstructions instructions)
        {
        }

        public void PostStatus(AgentInstructions instructions, DateTime statusDateTime, string statusMessage)
        {
        }
    }
}
