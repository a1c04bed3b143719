/*
 * Flow step that walks an approval chain's levels one at a time. Each Run reads the input
 * collection, advances a stored position, and returns Next with that level's approvers, time to
 * approve and index, or Done once the levels run out. OutcomeScenarios and InputData declare those
 * outcomes, outputs and the single input collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    [Writable]
    [EmbeddedElement]
    [ValidationRules]
    [AutoRegisterStep("ForEach Approval Levels Step", "Collection", typeof(ApprovalData), true, new[] { "Integration", "Approvals" })]
    [ShapeImageAndColorProvider(null, "flow step images|for_each.svg")]
    public class ForEachApprovalLevelStep : BaseFlowAwareStep, ISyncStep, IDataConsumer
    {
        // These outcome and output names are shared by Run and OutcomeScenarios and must stay
        // identical in both.
        const string OUTCOME_DONE = "Done";
        const string OUTCOME_NEXT = "Next";
        const string OUTPUT_LEVEL_APPROVERS = "Level approvers";
        const string OUTPUT_TIME_TO_APPROVE = "Time to approve";
        const string OUTPUT_ITEM_INDEX = "Item index";
        internal const string INPUT_COLLECTION = "Collection";

        public DataDescription[] InputData
        {
            get => new [] {  new DataDescription( new QuameVex( typeof(ApprovalData)),INPUT_COLLECTION, true, false, true) };
        }

        /// <summary>
        /// Gives one approval level per run, the way the ForEach step walks its collection: the
        /// position is kept in the step's run data under the step id plus the flow tracking id,
        /// and Done clears it, so the step starts over when the flow reaches it again.
        /// </summary>
        public ResultData Run(StepStartData data)
        {
            // An input that is not an enumerable, null included, gives an empty array, and items
            // that are not ApprovalData are dropped; an empty collection returns Done on the first
            // run.
            ApprovalData[] levels = (data.Data[INPUT_COLLECTION] as System.Collections.IEnumerable)?.OfType<ApprovalData>().ToArray() ?? new ApprovalData[0];
            var runData = FlowEngine.GetFlowTrackingData(data.FlowTrackingID).GetFlowStepRunData(data.StepTrackingID, false);
            string stepSuffix = FlowStep.Id + data.FlowTrackingID;
            ForEachStepData position = runData.FlowDataAtStepStart.ContainsValue(stepSuffix) ? runData.FlowDataAtStepStart[stepSuffix] as ForEachStepData : null;
            // With three levels: the first run finds no position, so index 0; the next runs give 1
            // and 2; the fourth gives 3, which is not below 3, so the position is removed and Done
            // is returned.
            int index = position == null ? 0 : position.Index + 1;
            if (index < levels.Length)
            {
                // A new ForEachStepData is stored on each pass, recording the current index and
                // the collection length.
                runData.FlowDataAtStepStart[stepSuffix] = new ForEachStepData() { Count = levels.Length, Index = index };
                return new ResultData(OUTCOME_NEXT,
                    new KeyValuePair<string, object>(OUTPUT_LEVEL_APPROVERS, levels[index].Approvers),
                    new KeyValuePair<string, object>(OUTPUT_TIME_TO_APPROVE, levels[index].TimeToApprove),
                    new KeyValuePair<string, object>(OUTPUT_ITEM_INDEX, index));
            }
            runData.FlowDataAtStepStart.Remove(stepSuffix);
            return new ResultData(OUTCOME_DONE);
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> result = new List<OutcomeScenarioData>();
                result.Add(new OutcomeScenarioData(OUTCOME_NEXT,
                    new DataDescription(typeof(ApproverInfo), OUTPUT_LEVEL_APPROVERS, true),
                    new DataDescription(typeof(TimeSpan), OUTPUT_TIME_TO_APPROVE),
                    new DataDescription(typeof(int), OUTPUT_ITEM_INDEX)));
               
                // Done carries no outputs.
                result.Add(new OutcomeScenarioData(OUTCOME_DONE));

                return result.ToArray();
            }
        }
    }
}
