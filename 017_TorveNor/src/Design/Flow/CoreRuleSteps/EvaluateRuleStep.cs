/*
 * A rule step that passes the anchor value as the sole input to a chosen flow, runs that flow
 * synchronously and returns its single bool result. The flow registration is loaded lazily and
 * cached, and so is a validation message about it; changing FlowId clears both caches. Validation
 * checks that a flow is selected and that every outcome has exactly one output of native bool
 * type. Run checks the input count at execution time through the flow execution service. The step
 * exposes no inputs of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    [Writable]
    public sealed class EvaluateRuleStep: AbstractRuleStep, IValidationSource, IElementLinkProvider
    {
        public const string ANCHOR_DATA_NAME = "Anchor";

        private const string MISSING_FLOW = "[Pick Flow]";

        private ElementRegistration flowEntity;
        /// <summary>
        /// Cached validation message: null means not yet computed, and empty means the flow passed.
        /// </summary>
        private string flowEntityValidation;

        [WritableValue]
        private string flowId;

        public EvaluateRuleStep()
        {
            this.VerbInfo = "";
        }

        /// <summary>
        /// Defines the id of the flow to be run.
        /// </summary>
        [PropertyClassification(0, "Flow", "Evaluate")]
        [PickEvaluationFlow()]
        public string FlowId
        {
            get
            {
                return flowId;
            }
            set
            {
                // Setting the cached flow's own id does nothing. Any other value clears both
                // caches, so the flow is reloaded and validated again.
                if ((flowEntity != null) && flowEntity.ComponentRegistrationId == value)
                    return;

                flowId = value;
                flowEntity = null;
                flowEntityValidation = null;
                OnPropertyChanged("FlowId");
            }
        }

        private string GetFlowName()
        {
            if (flowId == null)
                return MISSING_FLOW;

            ElementRegistration registration = this.GetFlow();
            if (registration != null)
                return registration.EntityName ;

            return MISSING_FLOW;
        }

        private ElementRegistration GetFlow()
        {
            if ((flowEntity == null) && !String.IsNullOrWhiteSpace(flowId))
            {
                flowEntity = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), flowId, false);
            }
            return flowEntity;
        }


        #region RuleStep Members

        protected override void OnAnchorDataChanged(DataDescription oldData, DataDescription newData)
        {
            base.OnAnchorDataChanged(oldData, newData);
            // The flow is dropped when there was no previous anchor, or when a non-null new
            // anchor's type differs from the old one under the != operator.
            if ((oldData == null) || ((newData != null) && (oldData.Type != newData.Type)))
            {
                FlowId = null;
                OnPropertyChanged("Flow");
            }
        }

        public override DataDescription[] InputData
        {
            get
            {
                // The anchor is the only value sent to the flow, so no extra inputs are mapped.
                return new DataDescription[0];
            }
        }

        public override string GetValueInfo(IInputMapping[] mappings)
        {
            return GetFlowName();
        }

        public override bool Run(RuleStepExecutionData data)
        {
            // Falls back to the name Anchor when no anchor data is set.
            object toCheck = data.GetData<object>(AnchorData == null ? ANCHOR_DATA_NAME : AnchorData.Name);

            DataDescription[] datas = TorveNor.Design.Flow.Service.Execution.FlowExecutionService.Instance.GetFlowInputs(UserContextHolder.GetCurrent(), flowId);
            // The flow must have exactly one input. Whatever that input is named, it receives the
            // anchor value.
            if (datas.Length > 1)
                throw new LoggedException("Flow " + flowId + " has more than one input");
            if (datas.Length == 0)
                throw new LoggedException("Flow " + flowId + " has no input");

            FlowEngine parent = FlowEngine.GetCurrentEngine(false);
            FlowCompletedInstruction completed;
            
            try
            {
                completed = FlowEngine.StartSyncFlow(flowId, new DataPair[] { new DataPair(datas[0].Name, toCheck) });
            } 
            finally 
            {
                // Restores the caller's engine even when the sub-flow throws.
                FlowEngine.CurrentEngine = parent;
            }
            // Anything other than exactly one non-null bool result raises a LoggedException.
            if ((completed == null) || completed.ResultData.IsEmpty() || (completed.ResultData.Length > 1) || 
                (completed.ResultData[0].OutputValue == null) || (!(completed.ResultData[0].OutputValue is bool)))
                throw new LoggedException("Flow " + flowId + " return value is not correct. Flow must return a single bool value.");
            return (bool)completed.ResultData[0].OutputValue;
        }

        public ValidationIssue[] GetValidationIssues()
        {
            if (flowEntityValidation == null)
            {
                // Marked as computed before loading, so the check runs once per flow selection
                // until FlowId changes.
                flowEntityValidation = String.Empty; 
                ElementRegistration registration = GetFlow();
                if (registration == null)
                {
                    flowEntityValidation = "No flow selected.";
                }
                else
                {
                    bool hasCorrectOutput = true;
                    // Every outcome must qualify. For example, a flow with one outcome returning a
                    // single bool and another returning a bool plus a string fails, and a flow
                    // with no outcomes fails too.
                    if ((registration.OutcomeData == null) || (registration.OutcomeData.Length == 0))
                        hasCorrectOutput = false;
                    else
                        foreach (OutcomeScenarioData outcome in registration.OutcomeData)
                            if ((outcome == null) || (outcome.OutputData == null) || (outcome.OutputData.Length != 1) ||
                                (!(outcome.OutputData[0].Type is QuameVex)) || (((QuameVex)outcome.OutputData[0].Type).ToNativeType() != typeof(bool)))
                                hasCorrectOutput = false;

                    if (!hasCorrectOutput)
                        flowEntityValidation = "Selected flow doesn't have a single boolean output value.";
                }
            }

            List<ValidationIssue> issues = new List<ValidationIssue>();
            // An empty message, meaning the flow passed, adds no issue.
            if (!String.IsNullOrWhiteSpace(flowEntityValidation))
                issues.Add(new ValidationIssue(this, flowEntityValidation, string.Empty, BreakLevel.Fatal, "FlowId"));
            return issues.ToArray();
        }

        public ElementUsageData[] GetElementUsages()
        {
            return new ElementUsageData[] { new ElementUsageData() { Role = ElementUsageRole.EvaluateFlow, ToEntityId = FlowId } };
        }

        #endregion
    }
}
