/*
 * Output mapping that converts a step result by running another flow and then mapping that flow's
 * outputs. Mapping looks up the flow named by TargetId, passes the result in as its first input
 * and runs it synchronously. It then collects the flow's result data by name and hands each named
 * output to a target mapping as a one-value result. Validation checks the target mappings against
 * the target's outcome data through a step wrapper that adds that outcome's output data to the
 * step's data. The target is reported as a converter-flow usage, and the target mappings also
 * serve as the sub-mappings for data-use checks and renames.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation.Rules;


namespace TorveNor.Design.Flow.Mapping.OutputImpl
{
    [Writable]
    public sealed class RunStepOrFlowOutputMapping : OutputMappingBase, IFlowAwareMapping, IComplexOutputMapping, IElementLinkProvider
    {
        Log log = new Log(typeof (RunStepOrFlowOutputMapping));

        /// <summary>
        /// Backing field for TargetOutputMappings; SubMappings returns the same array.
        /// </summary>
        private IOutputMapping[] targetOuputMappings;

        public ValidationIssue[] GetValidationIssues(IFlowStepWrapper step, DataDescription mappedData)
        {
            // The registration is null when TargetId is blank or the lookup finds nothing, and in
            // that case null outcome data goes on to validation.
            ElementRegistration reg = string.IsNullOrWhiteSpace(this.TargetId) ? null : ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), this.TargetId); 

            // The target mappings are validated against a wrapped step whose data also includes
            // the target's outcome outputs.
            return this.TargetOutputMappings.GetValidationIssues(new FlowStepWrapperDataProvider(step, this.TargetId), reg?.OutcomeData); 
        }

        /// <summary>
        /// Step wrapper that forwards every member to the original step except
        /// GetDataDescriptionsForStep, which appends extra data descriptions; it re-raises the
        /// original's property changes with itself as sender.
        /// </summary>
        private sealed class FlowStepWrapperDataProvider : IFlowStepWrapper
        {
            private IFlowStepWrapper original;
            private DataDescription[] additionalInputs;

            public FlowStepWrapperDataProvider( IFlowStepWrapper original, string registrationId)
            {
                this.original = original;
                this.original.PropertyChanged += new PropertyChangedEventHandler(OnOriginalPropertyChanged);

                if (!string.IsNullOrWhiteSpace(registrationId))
                {
                    ElementRegistration reg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), registrationId);
                    // Extra data is taken only when the registration has exactly one outcome;
                    // otherwise the wrapper adds nothing, matching the one-outcome rule enforced
                    // when mapping runs.
                    if (reg != null && reg.OutcomeData != null && reg.OutcomeData.Length == 1)
                        additionalInputs = reg.OutcomeData[0]?.OutputData;
                }
            }

            private void OnOriginalPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                PropertyChanged?.Invoke(this, e);
            }

            #region IFlowStepWrapper Members

            public AbstractFlowStep InnerStep
            {
                get { return original.InnerStep; }
            }

            public DataDescription[] InputData
            {
                get { return original.InputData; }
            }

            public IInputMapping[] InputMapping
            {
                get { return original.InputMapping; }
                set { original.InputMapping = value; }
            }

            public OutcomeScenarioData[] OutcomeScenarios
            {
                get { return original.OutcomeScenarios; }
            }

            public IOutputMapping[] OutputMapping
            {
                get { return original.OutputMapping; }
                set { original.OutputMapping = value; }
            }

            public DataDescription GetDataDescriptionForMapping(object rawMapping)
            {
                return original.GetDataDescriptionForMapping(rawMapping);
            }

            public DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
            {
                return original.GetDataDescriptionInfo(data);
            }

            public OutcomeScenarioInformation GetOutcomeScenarioInfo(OutcomeScenarioData data)
            {
                return original.GetOutcomeScenarioInfo(data);
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public DataDescription[] GetDataDescriptionsForStep(DataDescriptionType dataDescriptionType)
            {
                // A null list from the original counts as empty; original [a, b] plus extra [x]
                // gives [a, b, x].
                return (original.GetDataDescriptionsForStep(dataDescriptionType) ?? new DataDescription[0])
                    .Concat(additionalInputs ?? new DataDescription[0])
                    .ToArray();
            }

            #endregion
        }

        [WritableValue]
        public string TargetId { get; set; }

        [WritableValue]
        public IOutputMapping[] TargetOutputMappings
        {
            get { return this.targetOuputMappings; }
            set
            {
                // As with PropertiesOutputMapping, the revalidation flag is raised only when both
                // the old and new arrays exist and their lengths differ.
                if (this.targetOuputMappings != null && value != null && this.targetOuputMappings.Length != value.Length) 
                    ReRunFlowValidation = true;
   
                this.targetOuputMappings = value;
            }
        }

        public override void DoMapping(String resultValueName, FlowStateData overallData, ResultData resultData, String flowId, String stepId, DataPair[] stepInputData)
        {

            // The current engine is saved first; if there is none, the debug context gets no
            // tracking id.
            FlowEngine backup = FlowEngine.GetCurrentEngine(false);
            using (DebugFlowContext.CreateDebugContext(backup?.FlowTrackingID))
            {
                try
                {

                    // The target must exist, have input data and have exactly one outcome
                    // scenario, or a logged exception ends the mapping before the flow runs.
                    Flow flow = FlowEngine.GetFlow(this.TargetId);
                    if (flow == null)
                        throw new LoggedException($"Flow '{this.TargetId}' was not found");

                    if (ArrayUtilities.IsEmpty(flow.InputData))
                        throw new LoggedException($"flow '{this.TargetId}' has no input data");

                    if (ArrayUtilities.IsEmpty(flow.OutcomeScenarios) || flow.OutcomeScenarios.Length > 1)
                        throw new LoggedException("invalid flow return data. Flow must return one, and only one outcome scenario.");

                    object value = resultData[resultValueName];

                    Dictionary<string, object> inputs = new Dictionary<string, object>();
                    // Only the target's first input gets the result value; any other inputs
                    // receive nothing.
                    inputs[flow.InputData[0].Name] = value;
                
                    log.Debug("starting flow '{0}'", this.TargetId);
                    // The target flow runs synchronously with a fresh state built from that single
                    // input.
                    FlowCompletedInstruction result = FlowEngine.StartSyncFlow(flow, new FlowStateData(inputs));
                    if (result == null)
                    {
                        throw new LoggedException(string.Format("no instruction was returned executing converter flow '{0}'", this.TargetId));
                    }

                    var outputs = new Dictionary<string, object>();
                    // Missing result data counts as none; two outputs with the same name make
                    // Dictionary.Add throw.
                    foreach (DataPair data in result.ResultData ?? new DataPair[0])
                    {
                        outputs.Add(data.Name, data.OutputValue);
                    }

                    if (!ArrayUtilities.IsEmpty(this.TargetOutputMappings))
                    {
                        foreach (IOutputMapping subMapping in this.TargetOutputMappings)
                        {
                            // Every target mapping must name an existing flow output, or the
                            // mapping stops with a logged exception; target mappings that already
                            // ran keep their writes.
                            if (!outputs.ContainsKey(subMapping.OutputDataName))
                            {
                                throw new LoggedException($"flow output '{subMapping.OutputDataName}' was not found");
                            }

                            object subValue = outputs[subMapping.OutputDataName];
                            // The sub-mapping sees a one-value result under the output's name with
                            // the outer result path, and gets the outer flow, step and inputs; for
                            // an output "age", only "age" is passed on.
                            ResultData subResultData = new ResultData(resultData.ResultPath);
                            subResultData[subMapping.OutputDataName] = subValue;

                            subMapping.DoMapping(subMapping.OutputDataName, overallData, subResultData, flowId, stepId, stepInputData);
                        }
                    }
                }
                finally
                {
                    // Restoring the saved engine in finally makes the caller's engine current
                    // again, even when the nested run or a sub-mapping throws.
                    FlowEngine.CurrentEngine = backup;
                }
            }
        }

        #region IOutputMapping Members

        /// <summary>
        /// Concatenates the output descriptions of all target mappings; with none set, the result
        /// is empty.
        /// </summary>
        public override DataDescription[] GetDataDescriptionForOutput()
        {
            List<DataDescription> rtns = new List<DataDescription>();
            if (this.TargetOutputMappings != null)
            {
                foreach (IOutputMapping mapping in TargetOutputMappings ?? new IOutputMapping[0])
                {
                    rtns.AddRange(mapping.GetDataDescriptionForOutput());
                }
            }
            return rtns.ToArray();
        }

        /// <summary>
        /// True when any target mapping uses the name.
        /// </summary>
        public override bool UsesData(string name)
        {
            if (this.SubMappings.IsNotEmpty())
            {
                foreach (IOutputMapping mapping in SubMappings)
                {
                    if (mapping.UsesData(name))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override void ChangeDataName(string fromName, string toName)
        {
            if (this.SubMappings.IsNotEmpty())
            {
                Array.ForEach(SubMappings, s => s.ChangeDataName(fromName, toName));
            }
        }

        /// <summary>
        /// Read-only alias for TargetOutputMappings, so data-use checks and renames reach the
        /// target mappings.
        /// </summary>
        public IOutputMapping[] SubMappings
        {
            get
            {
                return TargetOutputMappings;
            }
        }

        /// <summary>
        /// Returns null, not an empty array, when no target is set.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            if (!string.IsNullOrWhiteSpace(this.TargetId))
            { 
                return new ElementUsageData[] { new ElementUsageData() { ToEntityId = this.TargetId, Role = ElementUsageRole.ConverterFlow } };
            }
            return null;
        }
        #endregion

        public RunStepOrFlowOutputMapping()
            : base()
        {

        }
    }
}
