/*
 * Joins parallel branches within a flow run. When a branch reaches the merge, Start collects the
 * running and queued steps whose flow tracking id begins with this flow's id, under a lock on the
 * top tracking data. Merge pushes this branch's data into the other active steps and absorbs the
 * data of other waiting merge steps, removing their run data. The step reports "Done" only when
 * every other collected step is a merge step, or when none remain. Otherwise it stays pending, and
 * a later arriving merge absorbs it. The step's execution order is the highest a ushort allows.
 */
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Image;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow
{
    [Writable]
    public class SimpleMergeStep : BaseSimpleBranchMergeStep, IAsyncStep, IStep, IDataProducer, IFlowEntity, IStepWithDefaultShapeSettings, IOrderedExecutionStep
    {
        /// <summary>
        /// Kept in the field shared with the string constructor. Start and Merge do not read it.
        /// </summary>
        [WritableValue]
        private String forBranchStep;

        public String ForBranchStep
        {
            get { return forBranchStep; }
            set { forBranchStep = value; }
        }

        public SimpleMergeStep() { }

        public SimpleMergeStep(String forBranchStep)
        {
            this.forBranchStep = forBranchStep;
        }


        /// <summary>
        /// The only outcome path: it is declared in OutcomeScenarios and reported to StoreFlow and
        /// Done.
        /// </summary>
        private static String OUTPUT_MERGE_COMPLETE_PATH = "Done";


        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[] { new OutcomeScenarioData(OUTPUT_MERGE_COMPLETE_PATH) };
            }
        }

        /// <summary>
        /// Decides whether this branch completes the merge. Example: with two branches, if the
        /// other is already waiting at a merge step, both counts are 1, so this step merges and
        /// finishes. If the other branch still runs a normal step, the counts are 1 and 0, so this
        /// step merges and waits.
        /// </summary>
        public void Start(StepStartData data)
        {
            // The lock covers both gathering the step lists and changing them in Merge, so merge
            // starts that share this tracking object do not interleave.
            lock (FlowEngine.CurrentEngine.GetTopFlowTrackingData())
            {
                var currentSteps = new List<RunningStepData>();
                if (FlowEngine.CurrentEngine.GetTopFlowTrackingData().GetCurrentSteps() != null)
                {
                    currentSteps.AddRange(FlowEngine.CurrentEngine.GetTopFlowTrackingData().GetCurrentSteps());

                }
                if (FlowEngine.CurrentEngine.GetTopFlowTrackingData().GetAllQueuedSteps() != null)
                {
                    // Queued steps are wrapped as running-step records so GetSteps treats them
                    // like started ones. Each wrap increments totalStepCount, even for steps the
                    // filter below drops.
                    foreach (var stepdata in FlowEngine.CurrentEngine.GetTopFlowTrackingData().GetAllQueuedSteps())
                    {
                        currentSteps.Add(new RunningStepData(stepdata.Flow, stepdata.Step, stepdata.FlowTrackingId, stepdata.StepTrackingId, stepdata.Step.Id,
                                                             stepdata.Data, FlowEngine.CurrentEngine.GetTopFlowTrackingData().totalStepCount++, stepdata.GetTrackingData()));
                    }
                }
                // Keeps steps whose flow tracking id starts with this one. For id "F1", both "F1"
                // and any id beginning with "F1" are kept.
                currentSteps.RemoveAll((cs) =>
                {
                    return !cs.FlowTrackingId.StartsWith(data.FlowTrackingID);
                });
                if (GetSteps(currentSteps, data.StepTrackingID, data.FlowTrackingID, false).Length != 0)
                {
                    var trackingData = FlowEngine.CurrentEngine.GetTrackingDataForFlowID(data.FlowTrackingID);
                    // Prefers the data snapshot taken when this step started, and falls back to
                    // the flow's last state data.
                    var stepData = trackingData.GetFlowStepRunData(data.StepTrackingID, false).FlowDataAtStepStart;
                    if (stepData == null)
                    {
                        stepData = trackingData.LastFlowStateData;
                    }
                    // Compares all other steps with the merge steps among them; equal counts mean
                    // only merges remain.
                    if (GetSteps(currentSteps, data.StepTrackingID, data.FlowTrackingID, false).Length == GetSteps(currentSteps, data.StepTrackingID, data.FlowTrackingID, true).Length)
                    {
                        Merge(stepData, currentSteps, data.StepTrackingID, data.FlowTrackingID);
                        // The flow is stored again only when it has been stored before, and here
                        // with the Done result.
                        if(FlowEngine.CurrentEngine.GetTopFlowTrackingData().HasBeenStored)
                        {
                            FlowEngine.CurrentEngine.StoreFlow(true, new ResultData(OUTPUT_MERGE_COMPLETE_PATH, new Dictionary<String, object>()));
                        }
                        FlowEngine.CurrentEngine.Done(data.FlowTrackingID, data.StepTrackingID, new ResultData[]{
                            new ResultData(OUTPUT_MERGE_COMPLETE_PATH, new Dictionary<String, object>())
                        });
                        return;
                    }
                    else
                    {
                        // Other waiting merges are absorbed and removed, and this step is left
                        // pending without Done, so it becomes the one later arrivals merge into.
                        // The store passes no result.
                        Merge(stepData, currentSteps, data.StepTrackingID, data.FlowTrackingID);
                        if (FlowEngine.CurrentEngine.GetTopFlowTrackingData().HasBeenStored)
                        {
                            FlowEngine.CurrentEngine.StoreFlow(true, null);
                        }
                    }
                }
                else
                {
                    // No other step remains, so this branch is the last one and completes the
                    // merge.
                    var trackingData = FlowEngine.CurrentEngine.GetTrackingDataForFlowID(data.FlowTrackingID);
                    var stepData = trackingData.GetFlowStepRunData(data.StepTrackingID, false).FlowDataAtStepStart;
                    if (stepData == null)
                    {
                        stepData = trackingData.LastFlowStateData;
                    }
                    Merge(stepData, currentSteps, data.StepTrackingID, data.FlowTrackingID);
                    if (FlowEngine.CurrentEngine.GetTopFlowTrackingData().HasBeenStored)
                    {
                        FlowEngine.CurrentEngine.StoreFlow(true, new ResultData(OUTPUT_MERGE_COMPLETE_PATH, new Dictionary<String, object>()));
                    }
                    FlowEngine.CurrentEngine.Done(data.FlowTrackingID, data.StepTrackingID, new ResultData[]{
                        new ResultData(OUTPUT_MERGE_COMPLETE_PATH, new Dictionary<String, object>())
                    });
                }
            }
        }

        /// <summary>
        /// Works in two passes over the filtered steps: the first pushes this step's data out, and
        /// the second pulls data in from waiting merge steps.
        /// </summary>
        private void Merge(FlowStateData stepData, List<RunningStepData> currentSteps,
            String stepTrackingData, String flowTrackingId)
        {
            foreach (var currentStep in GetSteps(currentSteps, stepTrackingData, flowTrackingId, false))
            {
                Boolean skipMergeStep = false;
                // Steps wrapping MergeStep, a type other than this class, are left untouched. A
                // step whose flow step is null is not skipped.
                if (currentStep.GetFlowStep(false) != null && currentStep.GetFlowStep(false).WrappedStep is MergeStep)
                {
                    skipMergeStep = true;
                }
                if (skipMergeStep == false)
                {
                    if (currentStep.FlowDataAtStepStart != null)
                    {
                        foreach (String name in stepData.DataNames)
                        {
                            // The "Flow Data" entry is never copied, and only names that hold a
                            // value are copied.
                            if (stepData.ContainsValue(name) && !"Flow Data".Equals(name))
                            {
                                currentStep.FlowDataAtStepStart[name] = stepData[name];
                            }
                        }
                    }
                }
            }
            // Existing values in this step's data win. If this step has X=1 and another merge has
            // X=2 and Y=3, the result is X=1 and Y=3.
            foreach (var currentStep in GetSteps(currentSteps, stepTrackingData, flowTrackingId, true))
            {
                if (currentStep.FlowDataAtStepStart != null)
                {
                    foreach (String name in currentStep.FlowDataAtStepStart.DataNames)
                    {
                        if (!stepData.ContainsValue(name))
                        {
                            stepData[name] = currentStep.FlowDataAtStepStart[name];
                        }
                    }
                }

                // Removing the absorbed merge's run data stops it from being counted by later
                // Start calls.
                FlowEngine.CurrentEngine.GetTopFlowTrackingData().RemoveStepRunData(currentStep, false, true);
            }
        }

        /// <summary>
        /// Returns every collected step except the one with the given tracking id. When mergeSteps
        /// is true, it returns only those among them that wrap a SimpleMergeStep. The
        /// flowTrackingId argument is not used in the filter.
        /// </summary>
        public RunningStepData[] GetSteps(List<RunningStepData> currentSteps, String stepTrackingId,
                                    String flowTrackingId, Boolean mergeSteps)
        {
            if (mergeSteps == false)
            {
                return currentSteps.Where((s) => s.StepTrackingId != stepTrackingId).ToArray();
            }
            else
            {
                return currentSteps.Where((s) => s.StepTrackingId != stepTrackingId
                        && s.GetFlowStep(false).WrappedStep is SimpleMergeStep
                        ).ToArray();
            }
        }

        /// <summary>
        /// Default look of the step: background and border share one colour with a 1-unit border,
        /// and the image is a stored merge icon.
        /// </summary>
        public FlowStepShapeSettings DefaultShapeSettings
        {
            get
            {
                return new FlowStepShapeSettings()
                {
                    ShapeSettings = new FlowStepCustomShapeSettings()
                    {
                        OverrideBackgroundColor = true,
                        BackgroundColor = "#8FA9D3",
                        OverrideBorderColor = true,
                        BorderColor = "#8FA9D3",
                        OverrideBorderWidth = true,
                        BorderWidth = 1,
                    },
                    HasImage = true,
                    Image = new ImageInfo()
                    {
                        ImageId = "flow step images|merge_white.svg",
                        ImageType = ImageInfoType.StoredImage,
                    }
                };
            }
        }

        /// <summary>
        /// Returns 65535, the largest ushort value.
        /// </summary>
        public ushort ExecutionOrder
        {
            get
            {
                return ushort.MaxValue;
            }
        }
    }
}
