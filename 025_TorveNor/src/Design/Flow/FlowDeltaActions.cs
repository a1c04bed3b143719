/*
 * Delta actions that record single changes to flow tracking data so they can be written out and
 * applied later. Each action targets the tracking data named by its ActionFlowTrackingId. PreSave
 * lets an action take state from the top tracking data just before it is saved, and
 * ProcessFlowAction applies the recorded change to the tracking data it is given.
 * FlowDeltaAction<T> adds one serialized Data payload for the simple actions; the other classes
 * implement IFlowDeltaAction directly.
 */
using System;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;


namespace TorveNor.Design.Flow
{
    [Writable]
    public abstract class FlowDeltaAction<T> : IFlowDeltaAction
    {
        /// <summary>
        /// Static fields of a generic class belong to each closed type, so each
        /// FlowDeltaAction&lt;T&gt; type has its own Log, all named "Flow Engine".
        /// </summary>
        protected static Log log = new Log("Flow Engine");

        [WritableValue]
        string _actionFlowTrackingId;

        [WritableValue]
        T data;      

        protected FlowDeltaAction()
        {
        }

        #region IDeltaFlowAction Members

        public abstract void ProcessFlowAction(AbstractFlowTrackingData data);

        public virtual void PreSave(PrimaryFlowTrackingData data)
        {
        }

        public string ActionFlowTrackingId
        {
            get { return _actionFlowTrackingId; }
            set { _actionFlowTrackingId = value; }
        }

        public T Data
        {
            get { return this.data; }
            set { this.data = value; }
        }

        #endregion
        /// <summary>
        /// If Data.ToString throws, the exception is swallowed and the text is returned without the
        /// data part.
        /// </summary>
        public override string ToString()
        {
            if (this.Data != null)
            {
                try
                {
                    return GetType().ToString() + " for " + this.ActionFlowTrackingId + " with data " +
                           this.Data.ToString();
                }
                catch
                {
                    return GetType().ToString() + " for " + this.ActionFlowTrackingId;
                }
            }
            return GetType().ToString() + " for " + this.ActionFlowTrackingId;
        }
    }

    /// <summary>
    /// A header action that carries the top data's total step count and the list of queued steps.
    /// </summary>
    [Writable]
    public class StoreDeltaHeaderData : IFlowDeltaAction, IBeforeWrite
    {
        [WritableValue]
        long stepCount;

        [WritableValue]
        PendingStepData[] stepsToBeRun;

        public StoreDeltaHeaderData()
        {
        }

        public StoreDeltaHeaderData(String trackingDataId)
        {
            ActionFlowTrackingId = trackingDataId;
        }
        #region IWritable Members

        /// <summary>
        /// ToArray takes a copy, so steps queued after PreSave do not change what is written.
        /// </summary>
        public void PreSave(PrimaryFlowTrackingData data)
        {
            stepCount = data.GetTopTrackingData().totalStepCount;
            stepsToBeRun = data.allQueuedSteps.ToArray();
        }

        /// <summary>
        /// The count is always overwritten, but the queue is replaced as a whole only when a
        /// snapshot was captured; otherwise it is left as it is.
        /// </summary>
        public void ProcessFlowAction(AbstractFlowTrackingData data)
        {
            data.GetTopTrackingData().totalStepCount = stepCount;
            if (stepsToBeRun != null)
            {
                data.GetTopTrackingData().allQueuedSteps.Clear();
                data.GetTopTrackingData().allQueuedSteps.AddRange(stepsToBeRun);
            }
        }

        [WritableValue]
        public string ActionFlowTrackingId { get; set; }

        #endregion

        /// <summary>
        /// Just before writing, only the step count is refreshed, from the top data found by
        /// ActionFlowTrackingId; the queued steps remain as captured in PreSave.
        /// </summary>
        public void BeforeWrite()
        {
            stepCount = FlowEngine.GetTopFlowTrackingData(ActionFlowTrackingId).totalStepCount;
        }
    }

    [Writable]
    public class RemoveChildTrackingData : IFlowDeltaAction
    {
        #region IDeltaFlowAction Members

        public void ProcessFlowAction(AbstractFlowTrackingData data)
        {
            // Only child tracking data is removed, by its parent; any other kind of tracking data
            // is ignored.
            if (data is ChildFlowTrackingData)
            {
                (data as ChildFlowTrackingData).ParentTrackingData.RemoveChildTrackingData(data, true, false);
            }
        }

        public void PreSave(PrimaryFlowTrackingData data)
        {
        }

        [WritableValue]
        public string ActionFlowTrackingId { get; set; }

        #endregion

        public override string ToString()
        {
            return GetType().ToString() + " for " + this.ActionFlowTrackingId;
        }
    }

    [Writable]
    public class FlowRemovedDeltaAction : IFlowDeltaAction
    {
        #region IDeltaFlowAction Members

        /// <summary>
        /// Applying this action does nothing; it carries only the tracking id.
        /// </summary>
        public void ProcessFlowAction(AbstractFlowTrackingData data)
        {
        }

        public void PreSave(PrimaryFlowTrackingData data)
        {
        }

        [WritableValue]
        public string ActionFlowTrackingId { get; set; }

        #endregion

        public override string ToString()
        {
            return GetType().ToString() + " for " + this.ActionFlowTrackingId;
        }
    }

    [Writable]
    public class SetFlowResult : FlowDeltaAction<AbstractResultState>
    {
        public override void ProcessFlowAction(AbstractFlowTrackingData data)
        {
            // Replaces the result with the recorded state.
            data.result = Data;
        }
    }

    [Writable]
    public class RemovePendingStep : FlowDeltaAction<String>
    {
        public override void ProcessFlowAction(AbstractFlowTrackingData data)
        {
            // The loop runs over a copy because Remove changes the list. The break means that only
            // the first step with a matching id is removed.
            foreach (PendingStepData pendingItem in data.GetTopTrackingData().allQueuedSteps.ToArray())
            {
                if (pendingItem.StepTrackingId == Data)
                {
                    data.GetTopTrackingData().allQueuedSteps.Remove(pendingItem);
                    break;
                }
            }
        }
    }

    [Writable]
    public class UpdateRunningStepData : FlowDeltaAction<RunningStepData>
    {
        public UpdateRunningStepData()
        {
        }

        public override void ProcessFlowAction(AbstractFlowTrackingData data)
        {
            // The target comes from Data.FlowTrackingId, not from the data parameter.
            AbstractFlowTrackingData childDataFromDelta = FlowEngine.GetFlowTrackingData(Data.FlowTrackingId);
            childDataFromDelta.AddStepRunData(Data, false);
            // LastFlowStateData is replaced only when a start-of-step state was recorded.
            if (Data.FlowDataAtStepStart != null)
            {
                childDataFromDelta.LastFlowStateData = Data.FlowDataAtStepStart;
            }
        }
    }
}
