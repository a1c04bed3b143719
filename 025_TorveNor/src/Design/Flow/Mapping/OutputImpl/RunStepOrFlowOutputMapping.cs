/*
 * Runs another flow, identified by TargetId, on the step result. The value becomes that flow's
 * first input, the flow runs synchronously, and its result data is collected by name. Each entry
 * of TargetOutputMappings then takes the flow output named by its OutputDataName and maps it into
 * the caller's flow state. The run takes place inside a debug context tied to the current engine's
 * tracking id, and the previous engine is restored afterwards. TargetOutputMappings also serves as
 * SubMappings, and TargetId is reported as an element link with the role "Converter Flow".
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Mapping.OutputImpl
{
    /// <summary>
    /// The RunStepOrFlow output mapping... receives a file, subprocess, or flow id, and runs it
    /// with the current step input to create step output.
    /// </summary>
    [Writable]
    public sealed class RunStepOrFlowOutputMapping : OutputMappingBase, IComplexOutputMapping, IElementLinkProvider
    {
        #region Private Variables
        IOutputMapping[] targetOuputMappings;
        /// <summary>
        /// The log is per instance and records which target flow is being started.
        /// </summary>
        private Log log = new Log(typeof(RunStepOrFlowOutputMapping));
        #endregion

        #region Construction
        public RunStepOrFlowOutputMapping()
            : base()
        {

        }
        #endregion
        #region UsesData
        public override bool UsesData(string name)
        {
            // Delegates to the target output mappings through SubMappings; an empty array yields
            // false.
            if (SubMappings.IsNotEmpty())
            {
                foreach (IOutputMapping m in SubMappings)
                {
                    if (m.UsesData(name))
                        return true;
                }
            }
            return false;
        }
        public override void ChangeDataName(string fromName, string toName)
        {
            if (SubMappings.IsNotEmpty())
            {
                Array.ForEach(SubMappings, s => s.ChangeDataName(fromName, toName));
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// The id of the entity to receive the flow 
        /// </summary>
        [WritableValue]
        public string TargetId { get; set; }

        /// <summary>
        /// SubMappings
        /// 
        /// An array of IOutputMapping's that will be evaluated in this type
        /// </summary>
        [WritableValue]
        public IOutputMapping[] TargetOutputMappings
        {
            get { return targetOuputMappings; }
            set
            {
                // Only a change in length between two non-null arrays flags revalidation; the flag
                // is thread-static on OutputMappingBase.
                if (targetOuputMappings != null && value != null && targetOuputMappings.Length != value.Length)
                {
                    OutputMappingBase.ReRunFlowValidation = true;
                }
                targetOuputMappings = value;
            }
        }
        #endregion
        #region Methods
        public override void DoMapping(string resultValueName, FlowStateData overallData, ResultData resultData, string flowId, string stepId, DataPair[] stepInputData)
        {
            // start Debug Context, so we can link the to the child flow with our parent trackingID
            FlowEngine oldEngine = FlowEngine.GetCurrentEngine(false);
            // With no current engine, the tracking id is null. The debug context is disposed when
            // the mapping finishes, whether it succeeds or throws.
            using (DebugFlowContext.CreateDebugContext(oldEngine?.FlowTrackingID))
            {
                try
                {
                    // get the converter flow.
                    Flow converterFlow = FlowEngine.GetFlow(this.TargetId);
                    // Preconditions checked in order: the flow exists, it has at least one input,
                    // and it has exactly one outcome scenario. Any failure throws before the flow
                    // is started.
                    if (converterFlow == null)
                        throw new Exception(String.Format("Flow '{0}' was not found", this.TargetId));
                    if (converterFlow.InputData.IsEmpty())
                        throw new Exception(String.Format("flow '{0}' has no input data", this.TargetId));
                    if (converterFlow.OutcomeScenarios.IsEmpty() || converterFlow.OutcomeScenarios.Length > 1)
                        throw new Exception("invalid flow return data. Flow must return one, and only one outcome scenario.");

                    // create the data to start the converter flow
                    string valueName = resultValueName;
                    object value = resultData[valueName];
                    // Only the first declared input receives the value; any further inputs are
                    // left out of the dictionary.
                    Dictionary<string, object> flowInputData = new Dictionary<string, object>();
                    // fake input data name as "the mapping's resultValueName parameter"
                    flowInputData[converterFlow.InputData[0].Name] = value;

                    // run the converter flow                
                    log.Debug("starting flow '{0}'", this.TargetId);
                    // The target flow gets its own FlowStateData, built only from the input
                    // dictionary, not from the caller's flow state.
                    FlowCompletedInstruction flowResult = FlowEngine.StartSyncFlow(converterFlow, new FlowStateData(flowInputData));
                    if (flowResult == null)
                        throw new Exception(String.Format("no instruction was returned executing converter flow '{0}'", this.TargetId));

                    // collect the output data into a dictionary.
                    Dictionary<string, object> flowOutputs = new Dictionary<string, object>();
                    // Null result data counts as no outputs. Dictionary.Add throws if two outputs
                    // share a name.
                    foreach (DataPair dp in flowResult.ResultData ?? new DataPair[0])
                    {
                        flowOutputs.Add(dp.Name, dp.OutputValue);
                    }

                    // run the ourput mappings (if any)
                    if (!TargetOutputMappings.IsEmpty())
                    {
                        foreach (IOutputMapping om in this.TargetOutputMappings)
                        {
                            // A missing output throws, and mappings earlier in the array have
                            // already written to overallData by then.
                            if (!flowOutputs.ContainsKey(om.OutputDataName))
                                throw new Exception(String.Format("flow output '{0}' was not found", om.OutputDataName));
                            object val = flowOutputs[om.OutputDataName];

                            // A fresh ResultData with the caller's path holds only this output
                            // under its own name, which is also passed as resultValueName.
                            ResultData elementResultData = new ResultData(resultData.ResultPath);
                            elementResultData[om.OutputDataName] = val;

                            om.DoMapping(om.OutputDataName, overallData, elementResultData, flowId, stepId, stepInputData);
                        }
                    }
                }
                finally
                {
                    // Puts back the engine seen before the run, even when the run or a mapping
                    // throws.
                    FlowEngine.CurrentEngine = oldEngine;
                }
            }
        }
        public override DataDescription[] GetDataDescriptionForOutput()
        {
            List<DataDescription> dataDescriptions = new List<DataDescription>();
            if (TargetOutputMappings != null && TargetOutputMappings.Length > 0)
            {
                foreach (IOutputMapping subMapping in TargetOutputMappings)
                {
                    // The descriptions of all target output mappings are concatenated in array
                    // order.
                    dataDescriptions.AddRange(subMapping.GetDataDescriptionForOutput());
                }
            }
            return dataDescriptions.ToArray();
        }
        #endregion

        #region IComplexOutputMapping Members

        public IOutputMapping[] SubMappings
        {
            // This is a read-only alias, so code that handles complex mappings through SubMappings
            // sees the target output mappings.
            get { return TargetOutputMappings; }
        }

        #endregion

        #region IElementLinkProvider Members

        public ElementUsageData[] GetElementUsages()
        {
            // A blank TargetId reports null rather than an empty array; otherwise a single usage
            // points at the target flow.
            return String.IsNullOrWhiteSpace(this.TargetId) ? null : (new [] { new ElementUsageData() { ToEntityId = TargetId, Role = "Converter Flow"} });
        }

        #endregion
    }
}
