/*
 * Each class here is a flow delta action: it holds one payload in Data and, when ProcessFlowAction
 * is called with tracking data, applies that single change to it. Most actions write to the record
 * returned by GetTopTrackingData. AddRunningStepData, RemoveRunningStep, AddChildTrackingData and
 * SetProcesIdDelta instead change the tracking data they are given. AddRunningStepData also folds
 * the step's starting flow data into the last known flow state through MergeData before it
 * registers the step.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities;
using Newtonsoft.Json;
using TorveNor.Design.Flow.Service.Execution;



namespace TorveNor.Design.Flow
{
    [Writable]
    public class AddRunningStepData: FlowDeltaAction<RunningStepData>
    {
        /// <summary>
        /// When the step carries starting flow data, that data is merged into the existing last
        /// flow state, keeping any values already there, or it becomes the last flow state if there
        /// is none yet.
        /// </summary>
        public override void ProcessFlowAction(AbstractFlowTrackingData data)
        {



            if (Data.FlowDataAtStepStart != null)
            {
                if(data.LastFlowStateData != null && Data.FlowDataAtStepStart != null)
                {
                    MergeData(data.LastFlowStateData, Data.FlowDataAtStepStart);
                }else if (data.LastFlowStateData == null && Data.FlowDataAtStepStart != null)
                {
                    data.LastFlowStateData = Data.FlowDataAtStepStart;
                }
                log.Debug("[add] setting last flow state data for step " + Data.StepTrackingId + "   "+data.FlowTrackingID);
                // DataNames may be null, so the log writes the word null instead of joining the
                // names.
                log.Debug("data " + (Data.FlowDataAtStepStart.DataNames == null ? "null" : string.Join(",", Data.FlowDataAtStepStart.DataNames)));
            }
            else
            {
                log.Debug("[add]no data "+Data.StepTrackingId);
            }

            // Runs whether or not starting data was present, so every step is added, and always
            // after any merge has finished.
            data.AddStepRunData(Data, false);
        }
        /// <summary>
        /// Copies into the target only the names it does not already hold, so existing values win.
        /// For example, a target holding A and a source holding A and B gains only B. Values are
        /// taken without resolving references. A null target, a null source, or a source with no
        /// names leaves the target unchanged.
        /// </summary>
        internal static void MergeData(FlowStateData into, FlowStateData other)
        {
            if (into == null || other == null) return;
            if(other.DataNames != null){
                foreach (var dataName in other.DataNames)
                {
                    if (!into.ContainsValue(dataName))
                    {
                        into[dataName] = other.GetDataWithoutResolvingReference(dataName);
                    }
                }
            }
        }
    }

    [Writable]
    public class AddHistoricalStep: FlowDeltaAction<RunningStepData>
    {
        public override void ProcessFlowAction(AbstractFlowTrackingData data)
        {
            data.GetTopTrackingData().AddHistoricalStepInternal(Data);
        }
    }

    [Writable]
    public class RemoveHistoricaSteps: FlowDeltaAction<string[]>
    {
        /// <summary>
        /// Each id is matched against a snapshot array of historical steps, so removing entries
        /// does not change the collection being enumerated. Every entry with that id is removed,
        /// not just the first. A null or empty id array does nothing.
        /// </summary>
        public override void ProcessFlowAction(AbstractFlowTrackingData data)
        {
            if (Data != null && Data.Length != 0)
            {
                foreach (var id in Data)
                {
                    foreach (var rsd in data.GetTopTrackingData().allHistoricalSteps.ToArray())
                    {
                        if (rsd.StepTrackingId == id)
                        {
                            data.GetTopTrackingData().RemoveHistoricalStepInternal(rsd);
                        }
                    }
                }
            }
        }
    }

    [Writable]
    public class RemoveRunningStep: FlowDeltaAction<string>
    {
        public override void ProcessFlowAction(AbstractFlowTrackingData data)
        {
            // Iterates a copy so the removal inside the loop is allowed; only the first step with
            // a matching tracking id is removed, then the loop stops.
            foreach (var r in data.StepRunData.ToArray())
            {
                if (r.StepTrackingId == Data)
                {
                    data.RemoveStepRunData(r,false,false);
                    break;
                }
            }
        }
    }

    [Writable]
    public class AddChildTrackingData: FlowDeltaAction<ChildFlowTrackingData>
    {
        public override void ProcessFlowAction(AbstractFlowTrackingData data)
        {
            data.AddChildTrackingData(Data,false);
        }
    }
    [Writable]
    public class SetPercentageComplete: FlowDeltaAction<int>
    {
        public override void ProcessFlowAction(AbstractFlowTrackingData data)
        {
            data.GetTopTrackingData().percentComplete = Data;
        }
    }
    [Writable]
    public class SetStatus: FlowDeltaAction<string>
    {
        public override void ProcessFlowAction(AbstractFlowTrackingData data)
        {
            data.GetTopTrackingData().status = Data;
        }
    }

    [Writable]
    public class SetEndTime: FlowDeltaAction<DateTime>
    {
        public override void ProcessFlowAction(AbstractFlowTrackingData data)
        {
            data.GetTopTrackingData().endTime = Data;
        }
    }
    [Writable]
    public class SetProcesIdDelta: FlowDeltaAction<string>
    {
        public override void ProcessFlowAction(AbstractFlowTrackingData data)
        {
            data.processId = Data;
        }
    }

    [Writable]
    public class SetChildProcesIndexDelta: FlowDeltaAction<int>
    {
        public override void ProcessFlowAction(AbstractFlowTrackingData data)
        {
            data.GetTopTrackingData().subProcessCurrentIndex = Data;
        }
    }
    [Writable]
    public class SetPersistenceFolder: FlowDeltaAction<string>
    {
        public override void ProcessFlowAction(AbstractFlowTrackingData data)
        {
            data.GetTopTrackingData().persistentFolderId = Data;
        }
    }

    [Writable]
    public class RemoveExecutionData: FlowDeltaAction<string>
    {
        public override void ProcessFlowAction(AbstractFlowTrackingData data)
        {
            data.GetTopTrackingData().executionData.Remove(Data);
        }
    }
}
