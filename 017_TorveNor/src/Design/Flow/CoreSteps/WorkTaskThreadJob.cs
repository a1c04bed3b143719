/*
 * Thread job that runs the child flow for one item of a batch and reports into the batch's shared
 * work state. Its Id joins the batch id and item index, so "b1" and 3 give "b1-3". Only the batch
 * id, index, step data, flow data and flow id are marked writable. The flow, step, state and
 * expected total are held in memory only.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Threading;
using Serilog.Events;
using System;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// This object is used by RunTransformFlowForList.  This object is a thread job created
    /// in order to call a flow with the given parameters.
    /// </summary>
    [Writable]
    public class WorkTaskThreadJob : IThreadJob
    {
        [WritableValue]
        string _batchId;
        public String Id { get { return _batchId + "-" + _batchIndex; } }
        [WritableValue]
        private int _batchIndex;
        [WritableValue]
        private StepStartData _data;
        private Flow _flow;
        private FlowStep _flowStep;
        private RunTransformFlowForList.WorkState _state;
        [WritableValue]
        private DataPair[] _flowData;
        [WritableValue]
        private String _flowId;
        private int _totalExpected;

        public WorkTaskThreadJob() { }

        public WorkTaskThreadJob(string batchId, int batchIndex, StepStartData data, Flow flow, FlowStep flowStep,
            RunTransformFlowForList.WorkState state, DataPair[] flowData, String flowId, int totalExpected)
        {
            this._batchId = batchId;
            this._batchIndex = batchIndex;
            this._data = data;
            this._flow = flow;
            this._flowStep = flowStep;
            this._state = state;
            _flowData = flowData;
            _flowId = flowId;
            _totalExpected = totalExpected;
        }

        public void Run()
        {
            // Once any item has failed, the shared state is flagged, so later jobs return without
            // running.
            if (_state != null && _state.EndedInError)
            {
                return;
            }
            try
            {
                FlowCompletedInstruction result =
                    FlowEngine.StartSyncFlow(FlowEngine.GetFlow(_flowId), new FlowStateData(_flowData));
                if (_state == null)
                {
                    throw new LoggedException("Must have either state or callback");
                }
                // Each successful run appends one entry: the first output value of a "Done" result
                // that has data, or null otherwise.
                if (result.ResultName == "Done" && result.ResultData != null &&
                    result.ResultData.Length > 0)
                {
                    _state.OutputList.Add(result.ResultData[0].OutputValue);
                }
                else
                {
                    _state.OutputList.Add(null);
                }
            }
            catch (Exception ex)
            {
                // An exception marks the batch as errored and keeps the exception in the state
                // instead of rethrowing it. Without a state there is nowhere to record it, so the
                // job throws.
                if (_state == null)
                {
                    throw new LoggedException("Must have either state or callback");
                }
                _state.EndedInError = true;
                _state.ItemException = ex;
            }
        }
    }
}
