/*
 * A rule step that decides its result by running another flow synchronously. The anchor value
 * fills the flow's first input by sort order, and the remaining flow inputs become this step's own
 * inputs. The flow registration is loaded lazily from configuration storage and cached in
 * flowEntity until FlowId changes. Run requires a flow and an anchor, restores the caller's
 * current engine afterwards and accepts only a single bool result. Validation and element usages
 * both refer to the chosen flow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    [Writable]
    public sealed class EvaluateRuleFlowStep : AbstractRuleStep, IValidationSource, IElementLinkProvider
    {
        public const string ANCHOR_DATA_NAME = "Anchor";

        /// <summary>
        /// Shown as the flow name, verb and value text when no id is set or the registration cannot
        /// be loaded.
        /// </summary>
        private const string MISSING_FLOW = "[No Flow Selected]";

        private ElementRegistration flowEntity;


        [WritableValue]
        private string flowId;

        public EvaluateRuleFlowStep()
        {
            this.VerbInfo = "";
        }

        /// <summary>
        /// Defines the id of the flow to be run.
        /// </summary>
        [PropertyHidden()]
        public string FlowId
        {
            get
            {
                return flowId;
            }
            set
            {
                // Setting the id of the already cached flow is ignored, which keeps the cache. Any
                // other value, including null, clears the cache so GetFlow reloads it on next
                // access.
                if ((flowEntity != null) && flowEntity.ComponentRegistrationId == value)
                    return;

                flowId = value;
                flowEntity = null;
                OnPropertyChanged("FlowId");
            }
        }

        [PropertyClassification(10, "Flow Name", "Evaluate Flow")]
        [TorveNor.Design.Properties.Attributes.ReadonlyEditor()]
        public string FlowName
        {
            get
            {
                return GetFlowName();
            }
            // Writes are discarded; the name always comes from the current flow registration.
            set { }
        }

        private string GetFlowName()
        {
            if (flowId == null)
                return MISSING_FLOW;

            ElementRegistration registration = this.GetFlow();
            if (registration != null)
                return registration.EntityName;

            return MISSING_FLOW;
        }

        private ElementRegistration GetFlow()
        {
            // A blank id or a failed lookup leaves the cache null, so the lookup is retried on
            // each call until it returns a registration.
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
            // The flow is cleared when there was no previous anchor, or when a new anchor's type
            // differs from the old one or the old type was null. Changing to a null anchor keeps
            // the flow.
            if ((oldData == null) || ((newData != null) && 
                                      (
                                          (oldData.Type == null) || (!oldData.Type.Equals(newData.Type))))
                                        )
            {
                FlowId = null;
                OnPropertyChanged("Flow");
            }
        }

        public override DataDescription[] InputData
        {
            get
            {
                ElementRegistration registration = GetFlow();
                
                if (registration == null || registration.InputData == null)
                    return new DataDescription[0];

                // Skip(1) drops the lowest-sorted flow input because Run fills it from the anchor.
                // For example, flow inputs sorted A, B, C give this step the inputs B and C.
                return registration.InputData.OrderBy(i => i.SortIndex).Skip(1).ToArray();
            }
        }

        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return GetFlowName();
        }

        public override string GetValueInfo(IInputMapping[] mappings)
        {
            DataDescription[] inputData = this.InputData;
            if ((inputData == null) || (inputData.Length == 0))
                return "[no parameters]";

            // Each input is rendered as "[name] text", with "[no mapping]" when no non-null
            // mapping targets that name. The parts are joined with commas.
            List<string> mappedValues = new (inputData.Length);
            foreach (var dd in inputData)
            {
                IInputMapping mapping = (mappings ?? new IInputMapping[0]).FirstOrDefault(m => (m != null) && m.InputDataName == dd.Name);
                string mappingText = "[no mapping]";
                if (mapping != null)
                    mappingText = GetValueInfo(mapping);

                mappedValues.Add($"[{dd.Name}] {mappingText}");
            }

            return String.Join(", ", mappedValues);
        }


        public override bool Run(RuleStepExecutionData data)
        {
            if (string.IsNullOrWhiteSpace(FlowId))
                throw new LoggedException("Flow not specified.");

            if (AnchorData == null)
                throw new LoggedException("Anchor Data not specified.");

            // All inputs are taken here, including the first, in the same sort order as InputData,
            // so index 0 is the input that InputData skips.
            DataDescription[] datas = GetFlow().InputData.OrderBy(i => i.SortIndex).ToArray();

            FlowEngine parent = FlowEngine.GetCurrentEngine(false);
            FlowCompletedInstruction completed;

            try
            {
                string debuggingId;
                // The debug context gets the tracking id's debugging id when that id is registered
                // with debug storage, and null otherwise.
                using (DebugRuleContext.CreateDebugRuleContext(
                    DebugDataStorage.IsTrackingIdRegistered(data.RuleTrackingId, out debuggingId).Let(r => 
                        r 
                            ? debuggingId
                            : null)))
                {
                    completed = FlowEngine.StartSyncFlow(flowId, 
                        datas.Select((DataDescription i, int index) => {
                            string name = i.Name;
                            // Index 0 is read from the step data under the anchor's name but
                            // passed to the flow under the flow input's own name. Missing keys
                            // send null.
                            if (index == 0)
                                name = AnchorData.Name;
                            return new DataPair(i.Name, data.Data.ContainsKey(name) ? data.Data[name] : null);
                        }).ToArray());
                }
            }
            finally
            {
                // The caller's engine is restored in finally, so it comes back even when the flow
                // throws.
                FlowEngine.CurrentEngine = parent;
            }
            // A null, empty, multi-valued, null-valued or non-bool result raises a LoggedException
            // instead of being converted.
            if ((completed == null) || completed.ResultData.IsEmpty() || (completed.ResultData.Length > 1) ||
                (completed.ResultData[0].OutputValue == null) || (!(completed.ResultData[0].OutputValue is bool)))
                throw new LoggedException("Flow " + flowId + " return value is not correct. Flow must return a single bool value.");
            return (bool)completed.ResultData[0].OutputValue;
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // Only a missing or unloadable flow is reported here; the flow's outputs are not
            // checked.
            if (GetFlow() == null)
                issues.Add(new ValidationIssue(this, "No Flow selected.", string.Empty, BreakLevel.Fatal, "FlowId"));

            return issues.ToArray();
        }

        public ElementUsageData[] GetElementUsages()
        {
            return new ElementUsageData[] { new ElementUsageData() { Role = ElementUsageRole.Flow, ToEntityId = FlowId } };
        }

        #endregion
    }
}
