/*
 * Base for rule chain steps. It hides canvas layout and action properties from the property
 * editor, supplies a default DMN shape look, and holds the completion and run-eligibility logic.
 * Subclasses implement Start and call the static CompleteStep, which writes results into flow
 * state, records one outcome result per path, moves the running step into history and refreshes
 * debugger visuals. ShouldRun lets a step run only once every inbound source has completed on the
 * connected outcome and the step is not already finished, running or queued. The ResetName hook
 * runs after loading and before saving.
 */
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Annotations;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Debugging.Events;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Statistics;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.RuleChaining
{
    [CategoryInDialog(new string[] { "Configuration Defaults" }, Collapsed = true, InDialog = false)]
	[Writable]
	public abstract class RuleChainBaseStep : BaseAnnotationStep, IStepWithDefaultShapeSettings, 
                                                    IKeepStartData, IVolunteerToRunStep, TorveNor.Design.ConfigurationStorage.IReadComplete,
                                                    TorveNor.Design.ConfigurationStorage.IBeforeWrite
    {

        #region General Properties

        [PropertyHidden]
        public override int X { get { return base.X; } set { base.X = value; } }
        [PropertyHidden]
        public override int Y { get { return base.Y; } set { base.Y = value; } }
        [PropertyHidden]
        public override int Width { get { return base.Width; } set { base.Width = value; } }
        [PropertyHidden]
        public override int Height { get { return base.Height; } set { base.Height = value; } }
        [PropertyHidden]
        public override MetricDefinition MetricActionSource { get { return base.MetricActionSource; } set { base.MetricActionSource = value; } }
        [PropertyHidden]
        public override string FlowId { get { return base.FlowId; } set { base.FlowId = value; } }
        [PropertyHidden]
        public override string FlowActionName { get { return base.FlowActionName; } set { base.FlowActionName = value; } }
        [PropertyHidden]
        public override ActionSource ActionSource { get { return base.ActionSource; } set { base.ActionSource = value; } }
        [PropertyHidden]
        public override int ZOrder { get { return base.ZOrder; } set { base.ZOrder = value; } }

        // Combines reflection over this step and over the hosting FlowStep into a single context
        // provider.
        public override IContextProvider GetContextProvider(FlowStep fs)
        {
            BlenderContextProvider providers = new BlenderContextProvider();
            providers.AddProvider(new ReflectionContextProvider(this));
            providers.AddProvider(new ReflectionContextProvider(fs));
            return providers;
        }
        #endregion

        #region Shapes

        // Builds a fresh settings object on each read, based on the FlowStep when one is attached:
        // a 184x100 shape with a 36x36 image and fixed colours.
        public virtual FlowStepShapeSettings DefaultShapeSettings
        {
            get
            {
                var settings = this.FlowStep != null ? new FlowStepShapeSettings(this.FlowStep) : new FlowStepShapeSettings();
                settings.Width = 184;
                settings.Height = 100;
                settings.ShapeType = GetShapeType();
                settings.HasImage = true;
                settings.Image = GetImageInfo();
                settings.ImageWidth = 36;
                settings.ImageHeight = 36;
                settings.ShapeSettings = new FlowStepCustomShapeSettings
                {
                    OverrideBackgroundColor = true,
                    BackgroundColor = DesignerColor.Solid("#407AC0"),
                    OverrideBorderColor = true,
                    BorderColor = DesignerColor.Solid("#C2C2C2"),
                    OverrideBorderWidth = true,
                    BorderWidth = 1
                };
                return settings;
            }
        }

        // Null means no image; subclasses override this to supply one.
        protected virtual ImageInfo GetImageInfo()
        {
            return null;
        }
        [PropertyHidden]
        public override String[] OutcomePaths { get { return base.OutcomePaths; } set { base.OutcomePaths = value; } }
        #endregion

        #region Execution

        public abstract void Start(StepStartData data);

        // Writes each result into LastFlowStateData by name and builds one ResultData per outcome
        // path, each carrying all results. It then sets a CompletedResult, adds the step to the
        // top-level history and removes it from the running steps. With outcomes null or empty a
        // single "Done" result is produced.
        public static void CompleteStep(StepStartData stepdata, AbstractFlowTrackingData trackingdata, ServiceLayer.Services.ContextData.DataPair[] results, string[] outcomes)
        {
            // Null results count as empty; a later pair with the same name overwrites an earlier
            // one.
            Array.ForEach(results ?? new ServiceLayer.Services.ContextData.DataPair[0], v => trackingdata.LastFlowStateData[v.Name] = v.OutputValue);

            RunningStepData stepdata2 = trackingdata.GetFlowStepRunData(stepdata.StepTrackingID);

            // Set outcomes

            ResultData[] rd = null;
            if (outcomes == null || outcomes.Length == 0)
            {
                rd = new[] { "Done" }.Select(od => new ResultData(od, results)).ToArray();
            } else
            {
                rd = outcomes.Select(od => new ResultData(od, results)).ToArray();
            }
            stepdata2.Result = new CompletedResult(rd);
            // This history entry is what ProcessHistoricalShouldRun looks up when deciding whether
            // downstream steps may run.
            trackingdata.GetTopTrackingData().AddHistoricalStep(stepdata2, trackingdata);
            trackingdata.RemoveStepRunData(stepdata2, false, true);
            // Debugger updates happen only when the tracking data carries a non-blank debugging
            // id.
            if (!string.IsNullOrWhiteSpace(trackingdata.DebuggingId))
            {
                SetCompleteViewForDebugger(stepdata, trackingdata, stepdata2, rd);
            }
        }
        // Marks the step's visuals complete and recolours its shape in the debug flow instance to
        // an orange fill with a black border of width 2. It then registers the outcome-followed
        // event.
        private static void SetCompleteViewForDebugger(StepStartData stepdata, AbstractFlowTrackingData trackingdata, RunningStepData runningData, ResultData[] resultData)
        {
            OutcomeFollowedEvent outcomeEvent = new OutcomeFollowedEvent(trackingdata.FullFlowTrackingID, runningData.FlowStepId, TorveNor.Design.Flow.Service.Debugging.Events.Outcome.GetOutcomes(resultData));

            DebugDataStorage.UpdateFlowStepVisuals(trackingdata.DebuggingId, stepdata.StepTrackingID, true, null, null, null, true);
            // When no debug flow instance or step is found, recolouring is skipped but the event
            // is still registered.
            var flowInstance = DebugDataStorage.FindFlowInstance(trackingdata.DebuggingId)?.GetStepById(runningData.FlowStepId);
            if (flowInstance != null)
            {
                var settings = flowInstance.ShapeSettings;
                settings.ShapeSettings.OverrideBackgroundColor = true;
                settings.ShapeSettings.BackgroundColor = DesignerColor.Solid("#FF8C00");
                settings.ShapeSettings.OverrideBorderColor = true;
                settings.ShapeSettings.BorderColor = DesignerColor.Solid("black");
                settings.ShapeSettings.OverrideBorderWidth = true;
                settings.ShapeSettings.BorderWidth = 2;
                flowInstance.ShapeSettings = settings;
            }
            DebugDataStorage.RegisterLegacyEvent(trackingdata.DebuggingId, outcomeEvent, runningData, resultData);
        }
        #endregion

        [PropertyClassification(99, "Name", "Settings")]
        public string Name
        {
            get { return this.FlowStep?.Name; }
            // The setter needs an attached FlowStep, while the getter returns null without one.
            set { this.FlowStep.Name = value; ResetName(); }
        }
        protected virtual void ResetName() { }
        [WritableValue]
        string description = null;

        [PropertyClassification(100, "Description", "Settings")]
        [LongTextPropertyEditor]
        public string Description
        {
            get { return description; }
            set { ChangeProperty(ref description, value); }
        }

        protected virtual FlowStepShapeType GetShapeType()
        {
            return FlowStepShapeType.DMNDecision;
        }
        public bool KeepData(Flow f, FlowStep s, StepStartData data)
        {
            return true;
        }

        /// <summary>
        /// This step can be remembered 
        /// </summary>
        public bool CanRemember()
        {
            return true;
        }


        public virtual bool ShouldRun(AbstractFlowTrackingData trackingData)
        {
            return ProcessHistoricalShouldRun(this.Flow, this.FlowStep, trackingData);
        }

        // Returns false if the step is already in history, currently running or queued. Otherwise
        // every inbound connection must have a historical run of its source step whose
        // CompletedResult contains a result path equal to the connection's outcome name. With A
        // linked to B on "Yes" and A completed only on "No", B does not run; a step with no
        // inbound connections runs if it has not run yet.
        public static bool ProcessHistoricalShouldRun(Flow f, FlowStep fs, AbstractFlowTrackingData trackingData)
        {
            StepConnection[] connectionsComingIn = f.GetInboundConnectionsFromStep(fs);

            ConcurrentDictionary<string, RunningStepData> historicalSteps = trackingData.GetTopTrackingData().GetHistoricalDataForFlow(trackingData.FullFlowTrackingID);

            // Skip already ran steps
            if (historicalSteps.Values.FirstOrDefault(d => d.GetFlowStep().Id == fs.Id) != null)
            {
                return false;
            }
            if (trackingData.GetTopTrackingData().GetCurrentSteps().FirstOrDefault(s => s.GetFlowStep().Id == fs.Id) != null)
            {
                return false;
            }
            if (trackingData.GetTopTrackingData().GetAllQueuedSteps().FirstOrDefault(s => s.StepId == fs.Id) != null)
            {
                return false;
            }
            foreach (StepConnection c in connectionsComingIn)
            {
                if (historicalSteps.Values.FirstOrDefault(d => d.GetFlowStep().Id == c.FromStep.Id && d.Result is CompletedResult && ((CompletedResult)d.Result).Results.FirstOrDefault(r => r.ResultPath == c.FromOutcomeName) != null) == null)
                {
                    return false;
                }
            }
            return true;
        }

        // Together with the history check in ProcessHistoricalShouldRun, a step runs at most once
        // per tracked flow.
        public bool CanRunMultipleTimes(AbstractFlowTrackingData trackingData)
        {
            return false;
        }

        // Called after the step is read from storage, giving subclasses a chance to recompute
        // their name.
        public void ReadComplete()
        {
            ResetName();
        }

        // Called before the step is written to storage, for the same name refresh.
        public void BeforeWrite()
        {
            ResetName();
        }

        // Warns when the wrapped decision step declares an output whose name matches a fact from
        // this flow's rule chain but whose type name or list flag differs. Only the first mismatch
        // is named, and base issues are appended after it.
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // If this has a current step in this flow that has an existing output with a different type, warn
            var currentStep = this.FlowStep?.WrappedStep as AbstractRuleChainBaseDecisionStep;
            if (currentStep != null)
            {
                var currentStepOutputs = currentStep?.GetOutputData();
                if (currentStepOutputs != null)
                {
                    var dupes = RuleChainEngine.GetFactsFromRuleChain(this.Flow.Id)?
                        .Where(f => currentStepOutputs.Any(c => c.Name == f.Name && (f.Type?.GetTypeName() != c.Type?.GetTypeName() || f.IsList != c.IsList)));
                    if (dupes != null && dupes.Any())
                    {
                        issues.Add(new ValidationIssue(currentStep, "Another step outputs '" + dupes.First().Name + "' but has declared it as a different type", null, BreakLevel.Warning));
                    }
                  
                }
            }
            issues.AddRange(base.GetValidationIssues() ?? new ValidationIssue[0]);
            return issues.ToArray();
        }
    }
}
