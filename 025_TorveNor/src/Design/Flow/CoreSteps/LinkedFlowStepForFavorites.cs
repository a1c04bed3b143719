/*
 * Runs another flow from inside a flow. LinkedFlowStep hands Start to RunLinkedFlow from
 * BaseLinkedFlowStep, passing the RunFlowAsyncAndWait setting. On completion it stores the first
 * result in the flow step's result cache with an expiry. Its editor properties offer a
 * pick-or-create editor only while RegistrationId is blank. LinkedFlowStepForFavorites is a sealed
 * variant that always names a create-flow editor.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps
{

    /// <summary>
    /// Registered as "Run Flow"; only the default editor choice differs from LinkedFlowStep.
    /// </summary>
    [EmbeddedElement]
    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Run Flow", "Flows")]
    public sealed class LinkedFlowStepForFavorites : LinkedFlowStep   
    {
        public LinkedFlowStepForFavorites() : base() { }

        public override string DefaultEditorClass
        {
            get
            {
                // Returned whether or not a registration is set, unlike the base, which returns an
                // empty string once one exists.
                return "Silverdark.Designers.Flows.Editors.CreateFlowDefaultEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
            }
        }
    }

    [EmbeddedElement]
    [Writable]
    [AutoRegisterStep("[Pick or Create Flow]", "Flows")]
    public class LinkedFlowStep : BaseLinkedFlowStep, IAsyncStep, IStepWithDefaultEditor, IStepWithDefaultHtmlEditor
    {
        /// <summary>
        /// Passed to RunLinkedFlow on each start.
        /// </summary>
        [WritableValue]
        private bool runAsync = false;

        [PropertyClassification(1, "Run Flow Async and Wait", new string[] { "Advanced" })]
        public bool RunFlowAsyncAndWait
        {
            get { return runAsync; }
            set { runAsync = value; }
        }

        #region IAsyncStep Members

        public LinkedFlowStep()
            : base()
        {
        }

        public LinkedFlowStep(string flowId, bool avoidRefreshingRegistration)
            : base(flowId, avoidRefreshingRegistration)
        {
        }

        public LinkedFlowStep(string flowId)
            : base(flowId)
        {
        }

        public LinkedFlowStep(ElementRegistration flowData)
            : base(flowData)
        {
        }

        public void Start(StepStartData data)
        {
            //causes of run -- 1) user designtime selects the flow they want to source use -- manual run button causes the rT flow selection, 2) dynamic preexisting rT flow selection
            if (AllowRuntimeSelection)
            {
                string rT_flowId = GetRegistrationID(data);
            }
            RunLinkedFlow(data, runAsync);  // else design time or inbound routing selection takes precedence
        }

        public void Cancel(RunningStepData runningStepData, string reason)
        {
            // Cancelling only writes a debug log entry.
            new Log("Linked Flow").Debug("Linked Flow Step Canceled: " + reason);
        }

        public void Cancel(RunningStepData runningStepData, string reason, bool isGlobal)
        {
            // A non-global cancel throws, while a global cancel falls through to the logging
            // overload.
            if (!isGlobal)
            {
                throw new Exception("Cannot cancel merge because flow has an active sub flow and the merge step is configured to be an inflow merge and not a global merge.");
            }
            Cancel(runningStepData, reason);
        }

        public void OnComplete(RunningStepData runningStepData, params ResultData[] resultData)
        {
            // Caches a result only when start data, at least one result and the flow step's cache
            // all exist.
            if (runningStepData.StepStartData != null && resultData != null && resultData.Length > 0)
            {
                foreach (DataPair pair in runningStepData.StepStartData)
                {
                    // The pair with this name supplies the cache key in its OutputValue. Each such
                    // pair writes the first result, which expires at the current time plus
                    // FlowStep.CacheTimeSpan.
                    if (pair.Name == "flow step cache data key name")
                    {
                        if (runningStepData.GetFlowStep(false).FlowResultCache != null)
                        {
                            if (resultData != null && resultData.Length > 0)
                                runningStepData.GetFlowStep(false).FlowResultCache[(string)pair.OutputValue] = new Tuple<ResultData, DateTime>(resultData[0],
                                    DateUtilities.Now().Add(FlowStep.CacheTimeSpan));
                        }
                    }
                }
            }
        }

        #endregion

        #region IStepWithDefaultEditor Members

        public virtual string DefaultEditorClass
        {
            get
            {
                // Names the pick editor while no flow is chosen, and returns empty once
                // RegistrationId is set. The favorites variant overrides this.
                if (string.IsNullOrWhiteSpace(this.RegistrationId))
                    return "Silverdark.Designers.Flows.Editors.PickFlowDefaultEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
                return string.Empty;
            }
        }

        public DataPair[] GetDefaultEditorData()
        {
            return new DataPair[0];
        }

        #endregion

        #region IStepWithDefaultHtmlEditor Members

        public string DefaultHtmlEditorClass
        {
            get
            {
                return string.IsNullOrWhiteSpace(this.RegistrationId) ? "$DP.Designers.Flows.CreateOrPickEditor" : string.Empty;
            }
        }

        public DataPair[] GetDefaultHtmlEditorData()
        {
            // Once a flow is chosen, the HTML editor gets no data. Before that, it is told the
            // element type is Flow.
            if (!string.IsNullOrWhiteSpace(this.RegistrationId))
                return new DataPair[0];
            return new DataPair[] { new DataPair("elementType", ElementType.Flow.ToString()) };
        }

        #endregion

        internal NorbeTix.UI.Utilities.DesignerColor OverrideColor { get; set; }
        internal ServiceLayer.Services.Image.ImageInfo OverrideImage { get; set; }
    }
}
