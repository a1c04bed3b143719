/*
 * Fans a flow out to every connected outcome path at once. The step keeps outboundConnectionList,
 * the outcome names of its current outbound connections. OutcomeConnectionsChanged refreshes it,
 * AddedToFlow also runs that refresh, and Read and Save persist the list. Start emits one result
 * per name, and OutcomeScenarios offers those names plus one unused "Path N" name. Validation
 * allows only one branch-type step per flow and warns on a direct branch-to-merge connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer.Utilities;
namespace TorveNor.Design.Flow.CoreSteps
{
	[EmbeddedElement]
	[ShapeImageAndColorProvider(null, "flow step images|branch.svg")]
	[Writable]
    [AutoRegisterStep("Branch Step", new String[]{ "Flow Management" })]
	public class BranchStep : BaseFlowAwareStep, IAsyncStep, IFlowAwareValidationStep, IWritable, IValidationSource, IAddedToFlow, IDynamicOutcomeStep
	{
		#region Overrides

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
                String defaultConnection = null;
                int defaultCounter = 1;
                // Finds the lowest unused "Path N": with "Path 1" and "Path 3" connected, it tries
                // 1, then stops at 2 and offers "Path 2".
                while (defaultConnection == null)
                {
                    if (!this.outboundConnectionList.Contains("Path "+defaultCounter.ToString()))
                    {
                        defaultConnection = "Path " + defaultCounter.ToString();
                    }
                    defaultCounter++;
                }


                List<OutcomeScenarioData> outcomes = new List<OutcomeScenarioData>();
                // The unused name comes first, followed by each connected name.
                outcomes.Add(new OutcomeScenarioData(defaultConnection));
                foreach (String outboundDescriptors in this.outboundConnectionList)
                {
                    outcomes.Add(new OutcomeScenarioData(outboundDescriptors));
                }
				return outcomes.ToArray();
			}
		}
        #endregion

        private List<String> outboundConnectionList = new List<string>();
        public void OutcomeConnectionsChanged()
        {
            // Rebuilt from scratch from the Flow's current connections, so Flow and FlowStep must
            // already be set; OutcomeScenarios is announced afterwards.
            this.outboundConnectionList = new List<String>();
            StepConnection[] stepConnections = this.Flow.GetOutboundConnectionsFromStep(this.FlowStep);
            foreach (StepConnection stepConnection in stepConnections)
            {
                this.outboundConnectionList.Add(stepConnection.FromOutcomeName);
            }
            this.OnPropertyChanged("OutcomeScenarios");
        }

        public ValidationIssue[] GetValidationIssues(ValidationIssue[] flowStepValidationIssues)
		{
            List<ValidationIssue> validationIssues = new List<ValidationIssue>();
            foreach (var issue in flowStepValidationIssues)
            {
                // Drops issues about unconnected elements, such as the spare Path N outcome, and
                // keeps every other issue.
                if(!issue.Reason.Contains("is not connected."))
                {
                    validationIssues.Add(issue);
                }
            }
            return validationIssues.ToArray();
            
		}

        public void Start(StepStartData data)
        {
            List<ResultData> results = new List<ResultData>();

            foreach (String outboundDescriptors in this.outboundConnectionList)
            {
                // Every connected name yields a result, so all paths run; a name listed twice
                // yields two results.
                results.Add(new ResultData(outboundDescriptors));
            }
            FlowEngine.CurrentEngine.Done(data.FlowTrackingID, data.StepTrackingID, results.ToArray());
        }

        public void Read(ReadStream stream)
        {
            // A missing key and a stored null both load as an empty list.
            if (stream.ContainsValue("outboundConnectionList")) 
                this.outboundConnectionList = new List<string>(stream.GetValue<string[]>("outboundConnectionList") ?? new string[0]);
            else
                this.outboundConnectionList = new List<string>();
        }

        public void Save(WriteStream stream)
        {
            // A null list saves as an empty array, so Read gets an array back.
            stream.Add("outboundConnectionList", this.outboundConnectionList == null ? new string[0] : this.outboundConnectionList.ToArray());
        }

        public ValidationIssue[] GetValidationIssues()
		{
            List<ValidationIssue> validationIssues = new List<ValidationIssue>();
            // The Where also matches this step, so the Any counts only other BranchStep or
            // BranchForEachStep instances.
            if (this.Flow.Steps.Where(s => s.WrappedStep is BranchStep || s.WrappedStep is BranchForEachStep).Any(ss => ss.WrappedStep != this))
            {
                validationIssues.Add(new ValidationIssue(this, "Only one branch step is allowed per flow "));
            }

            if (this.Flow.StepConnections != null)
            {
                foreach (var stepConnection in this.Flow.StepConnections)
                {
                    // Checks every connection in the flow, not only this step's, adding one
                    // warning per matching connection.
                    if (stepConnection.ToStep.WrappedStep is MergeStep && (stepConnection.FromStep.WrappedStep is BranchStep || stepConnection.FromStep.WrappedStep is BranchForEachStep))
                    {
                        validationIssues.Add(new ValidationIssue(this, "Do not connect branch directly to merge", "You should never connect a branch step directly to a merge step",BreakLevel.Warning));
                    }
                }
            }
            return validationIssues.ToArray();
        }

        public void AddedToFlow()
        {
            if (this.FlowStep != null)
                this.FlowStep.OnlyShowLinksOnHover = true;

            // Loads the outcome names of connections already present when the step is added.
            this.OutcomeConnectionsChanged();
        }

        public void RemovedFromFlow()
        {
        }
	}
}
