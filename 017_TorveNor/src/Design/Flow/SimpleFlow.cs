/*
 * Implements the behavior of a "Simple Flow": a linear or branching sequence of steps that the
 * designer lays out automatically and keeps structurally complete. Design-time hooks (load, step
 * added, link added, structure change, behavior assigned) all end in UpdateLayout, which sizes
 * steps, positions them as a tree when the layout is constrained, and restyles the start step.
 * Structural repair happens in EnsureStructure: BeforeRemoveStep records a branch being deleted in
 * thread-static fields, and AfterStructureChange then removes that branch, inserts merge steps for
 * new branches, closes dangling outcomes and prunes unreachable steps. At run time the class
 * starts linked subflows and reports a single "done" outcome.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using NorbeTix.UI.Utilities;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.CodeDom;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// The "layout_constrained" extra-data flag on each flow chooses between the auto-arranged tree
    /// view and free editing; most hooks read it through IsFlowLayoutConstrained.
    /// </summary>
    public class SimpleFlow : DefaultFlowBehavior, IFlowBehaviorWithToolbox, IContextProviderFlowBehavior
    {
        /// <summary>
        /// These thread-static fields carry a pending branch removal from BeforeRemoveStep to
        /// EnsureStructure. They work only because both calls run on the same thread, and
        /// EnsureStructure resets them once the removal is done.
        /// </summary>
        [ThreadStatic] private static FlowStep hookToStep;
        [ThreadStatic] private static FlowStep removedBranch;
        [ThreadStatic] private static FlowStep removedMerge;
        /// <summary>
        /// Steps strictly between the removed branch and its merge, gathered breadth-first in
        /// BeforeRemoveStep.
        /// </summary>
        [ThreadStatic] private static FlowStep[] stepsInBranch;
        [ThreadStatic] private static FlowStep stepBeforeBranch;
        /// <summary>
        /// Outcome name on stepBeforeBranch that led into the removed branch; it is reused when the
        /// gap is rewired.
        /// </summary>
        [ThreadStatic] private static string beforeStepPath;
        
        /// <summary>
        /// Extra-data key. A missing or non-bool value counts as constrained; only an explicit
        /// false turns the constraint off.
        /// </summary>
        public const string LAYOUT_CONSTRAINED = "layout_constrained";
        
        public virtual string StartStepNameForEmptyFlow { get { return "Start Step"; } }
        public virtual string StartStepName { get { return "Start Step"; } }

        /// <summary>
        /// The type comparison is exact, so derived behaviors report false even though they inherit
        /// everything else.
        /// </summary>
        public override bool AllowDesignPattern
        {
            get
            {
                return GetType() == typeof(SimpleFlow);
            }
        }

        public override string GetDescription()
        {
            return "Simple flows are a linear sequence of steps.  " +
                   "Simple flows are easy to use, and are meant to allow a user to change the order and the type of steps in " +
                   "a business process without all of the flexibility of a normal flow.  Simple flows are built as a constrained " +
                   "sequence of Simple Flow Steps.";
        }

        /// <summary>
        /// The toolbox catalog is resolved through the static edit-session id and the flow's first
        /// StartStep. If there is no session or no start step, an empty array comes back rather
        /// than null.
        /// </summary>
        public virtual FlowStepToolboxInformation[] StepCatalogForDrag(Flow f)
        {
            if (!string.IsNullOrWhiteSpace(FlowEditService.flowSessionId))
            {
                FlowStep stepStart = f.GetStepsOfType(typeof(StartStep)).FirstOrDefault();
                if (stepStart != null)
                {
                    return FlowEditService.Instance.GetToolboxInformationForStep(UserContextHolder.GetCurrent(), FlowEditService.flowSessionId, stepStart.Id);
                }
            }

            return new FlowStepToolboxInformation[0];
        }

        #region Flow Behavior Methods
        
        public const string NAME = "Simple Flow";

	    public override bool IsUserSettable { get { return true; } }
        public override string Name { get { return NAME; } }
        public override string Category { get { return "Simple"; } }
        public override string CreateGalleryImage { get { return "behavior icons|flow-simple.svg"; } }
        public override string FlowDesignerCustomCss
        {
            get
            {
                return "custom-simple-flow";
            }
        }

        public override bool CanChangeBehavior { get { return false; } }
        
        /// <summary>
        /// For each step that wraps a SimpleFlowLinkedFlowStep, the registered subflow is loaded
        /// and its configured StartFlowId is read. If that names a loadable flow, it is started
        /// with its own state data.
        /// </summary>
        public override void OnFlowStarted(Flow f, AbstractFlowTrackingData data)
        {
            base.OnFlowStarted(f, data);
            foreach (FlowStep fs in f.Steps)
            {
                SimpleFlowLinkedFlowStep step = fs.WrappedStep as SimpleFlowLinkedFlowStep;
                if (step != null)
                {
                    var subflow = FlowEngine.LoadFlowByID(step.RegistrationId);
                    var editor = new ConfigurableFlowSharedDataEditor(subflow);
                    var triggeredFlowId = editor.StartFlowId;
                    if (!string.IsNullOrEmpty(triggeredFlowId))
                    {
                        var flowToStart = FlowEngine.LoadFlowByID(triggeredFlowId);
                        if (flowToStart != null)
                        {
                            // The new state copies the last state of this run and then adds the
                            // folder, tracking id, this flow's id and the launching step's id, so
                            // the started flow can find its origin.
                            var newFlowStateData = new FlowStateData(data.LastFlowStateData);
                            newFlowStateData[ConfigurableStartBehavior.FOLDER_ID] = data.GetTopTrackingData().PersistentFolderId;
                            newFlowStateData[ConfigurableStartBehavior.FLOW_TRACKING_ID] = data.FullFlowTrackingID;
                            newFlowStateData[ConfigurableStartBehavior.FLOW_ID] = f.Id;
                            newFlowStateData[ConfigurableStartBehavior.FLOW_STEP_ID] = fs.Id;
                            newFlowStateData[FlowEngine.PERSISTENT_FOLDER_ID_NAME] = data.GetTopTrackingData().PersistentFolderId;
                            FlowEngine.Start(flowToStart, newFlowStateData);
                        }
                    }
                }
            }
        }
        
        public override FlowDesignStyle GetFlowDesignStyle(Flow f)
        {
            return FlowDesignStyle.Constrained;
        }

        public override string GetStepCatalogTitle(Flow f)
        {
            return "Quick Add Gallery";
        }

        public override string GetStepCatalogSearchWatermark(Flow f)
        {
            return null;
        }

        /// <summary>
        /// Three groups of features are collected. Editing panels require either an administrator
        /// account or the AllowCreateModules folder permission. Manual link and move features
        /// appear only when the layout is free. The steps toolbox is always included.
        /// </summary>
        public override FlowDesignerFeature[] GetVisibleDesignerFeatures(Flow f)
        {
            string folderId = f.Source?.EntityFolderID;
            var retVal = new List<FlowDesignerFeature>();
            if (folderId != null)
            {
                // The permission check uses the root user context for both the caller and the
                // account, not the current context, and it runs only when the flow's source has a
                // folder id.
                FolderPermission perm = FolderService.GetAccountEffectivePermissionInternal(UserContextHolder.GetRootUserContext(), folderId, UserContextHolder.GetRootUserContext().GetAccount().AccountID);
                // Bit test: this is true only if the AllowCreateModules flag is set within the
                // effective permission mask.
                bool isModule = (FolderPermission.AllowCreateModules == (FolderPermission.AllowCreateModules & perm));
                if (UserContextHolder.GetRootUserContext().GetAccount().IsAdministrator() || isModule)
                {
                    retVal.AddRange(new[]
                    {
                    FlowDesignerFeature.CreateCheckpoints,
                    FlowDesignerFeature.DataPanel,
                    FlowDesignerFeature.Debug,
                    FlowDesignerFeature.InfoPanel,
                    FlowDesignerFeature.Integration,
                    FlowDesignerFeature.SamplePanel,
                    FlowDesignerFeature.StepEditMenu,
                    FlowDesignerFeature.StepPropertiesPanel,
                    FlowDesignerFeature.ProtoPropertyGrid,
                    FlowDesignerFeature.StepsByTypePanel,
                    FlowDesignerFeature.FlowName,
                    FlowDesignerFeature.CloseCrossSign
                     });
                }
            }
           
            // In the constrained layout positions and links are recomputed on every update, so
            // manual reshaping features are hidden.
            if (!IsFlowLayoutConstrained(f))
            {
                retVal.AddRange(new[]
                {
                    FlowDesignerFeature.CanMoveSteps,
                    FlowDesignerFeature.CanReshapeLinks,
                    FlowDesignerFeature.CanRePortLinks,
                    FlowDesignerFeature.CanReLinkLinks,
                    FlowDesignerFeature.CanRemoveLinks
                });
            }

            retVal.Add(FlowDesignerFeature.StepsToolbox);
            
            return retVal.ToArray();
        }

        /// <summary>
        /// A newly assigned flow whose start step has outcomes but no outgoing link is given a
        /// direct link from its first outcome to the first end step, with both shapes set to
        /// Square. The layout is then refreshed.
        /// </summary>
        public override void OnBehaviorAssigned(Flow f)
        {
            base.OnBehaviorAssigned(f);
            var startStep = f.GetStepsOfType(typeof(StartStep)).FirstOrDefault();
            
            if (startStep != null && startStep.HasOutcomes && f.GetOutboundConnectionsFromStep(startStep).IsEmpty())
            {
                var endStep = f.GetStepsOfType(typeof(EndStep)).FirstOrDefault();
                if (endStep != null)
                {
                    f.AddStepConnection(startStep, startStep.OutcomeScenarios.First().ExitPointName, 42, endStep, 42, Array.Empty<StepConnectionWaypoint>());
                    startStep.ShapeSettings.ShapeType = FlowStepShapeType.Square;
                    endStep.ShapeSettings.ShapeType = FlowStepShapeType.Square;
                }
            }
            
            UpdateLayout(f);
        }

        public override FlowToolboxStyle GetFlowToolboxStyle(Flow f)
        {
            return FlowToolboxStyle.Gallery;
        }

        public IFlowEntityFactory GetRootToolbox(Flow flow)
        {
            return new SimpleFlowStepFactory();
		}

        /// <summary>
        /// Start and end steps may never be deleted. In the constrained layout, deleting either
        /// half of a branch/merge pair records the pair, the step feeding the branch, the step
        /// after the merge and every step in between, so EnsureStructure can remove the whole block
        /// and join the gap.
        /// </summary>
        public override void BeforeRemoveStep(Flow f, FlowStep fs)
        {
            base.BeforeRemoveStep(f, fs);
            if (fs.WrappedStep is StartStep || fs.WrappedStep is EndStep)
            {
                throw new BusinessRuleException("Cannot delete start and end steps directly from a simple flow.");
            }

            // Only constrained flows get this bookkeeping. In free layout a branch or merge is
            // removed alone.
            if (IsFlowLayoutConstrained(f) && (fs.WrappedStep is SimpleBranchStep || fs.WrappedStep is SimpleMergeStep))
            {
                var allSteps = new List<FlowStep>();
                if (fs.WrappedStep is SimpleBranchStep)
                {
                    // The matching merge is found by its ForBranchStep id. Going the other way, a
                    // merge looks up its branch by that same id.
                    removedBranch = fs;
                    removedMerge = f.Steps.FirstOrDefault(ms => ms.WrappedStep is SimpleMergeStep && (ms.WrappedStep as SimpleMergeStep).ForBranchStep == fs.Id);
                }
                else
                {
                    removedMerge = fs;
                    removedBranch = f.GetStepById((removedMerge.WrappedStep as SimpleMergeStep)?.ForBranchStep);
                }

                if (removedBranch != null)
                {
                    // Only the first inbound connection is kept. If the branch has several
                    // predecessors, only one is rewired afterwards.
                    beforeStepPath = f.GetInboundConnectionsFromStep(removedBranch)?.FirstOrDefault()?.FromOutcomeName;
                    stepBeforeBranch = f.GetInboundConnectionsFromStep(removedBranch)?.FirstOrDefault()?.FromStep;
                }

                if (removedMerge != null)
                {
                    hookToStep = f.GetOutboundConnectionsFromStep(removedMerge)?.FirstOrDefault()?.ToStep;
                }

                // Breadth-first walk from the branch's outgoing links. It never enqueues a link
                // into a merge step, so the walk stops at merge boundaries and collects only the
                // branch interior.
                var queue = new Queue<StepConnection>();
                foreach (var sc in f.GetOutboundConnectionsFromStep(removedBranch))
                {
                    if (!(sc.ToStep.WrappedStep is SimpleMergeStep))
                    {
                        queue.Enqueue(sc);
                    }
                }
                

                while (queue.Count != 0)
                {
                    var current = queue.Dequeue();
                    allSteps.Add(current.ToStep);
                    foreach (var step in f.GetOutboundConnectionsFromStep(current.ToStep))
                    {
                        if (!(step.ToStep.WrappedStep is SimpleMergeStep))
                        {
                            queue.Enqueue(step);
                        }
                    }
                }

                // Stored for EnsureStructure. Stale values from an earlier, unfinished removal are
                // overwritten here.
                stepsInBranch = allSteps.ToArray();
            }
        }

        /// <summary>
        /// Structure is repaired before layout, so the layout always sees a complete graph.
        /// </summary>
        public override void AfterStructureChange(Flow f, FlowStep affectedStep)
        {
            base.AfterStructureChange(f, affectedStep);
            EnsureStructure(f, affectedStep);
            UpdateLayout(f);
        }
        
        /// <summary>
        /// Reentrancy guard keyed by flow id. EnsureStructure itself adds and removes steps and
        /// links, which can trigger hooks that call back into it; the guard makes those nested
        /// calls do nothing.
        /// </summary>
        static readonly SyncDictionary<string, string> runningEnsure = new SyncDictionary<string, string>();

        /// <summary>
        /// Deletes a step and then, depth-first, everything it linked to. The outbound connections
        /// are read before RemoveStep so the children are still known after removal.
        /// </summary>
        private static void RemoveRecursively(Flow f, FlowStep step)
        {
            var childs = f.GetOutboundConnectionsFromStep(step);
            f.RemoveStep(step);
            if (childs.IsNotEmpty())
            {
                foreach (var child in childs)
                {
                    RemoveRecursively(f, child.ToStep);
                }
            }
        }

        /// <summary>
        /// Runs only for constrained flows, with a non-null affected step, when no other
        /// EnsureStructure is active for the same flow. It finishes any pending branch removal,
        /// then either wraps a new branch with a merge or gives every unconnected outcome a target,
        /// and finally removes unreachable steps.
        /// </summary>
        internal static void EnsureStructure(Flow flow, FlowStep affectedStep)
        {
            if (flow != null && IsFlowLayoutConstrained(flow) && affectedStep != null && !runningEnsure.ContainsKey(flow.Id))
            {
                // The flow id is registered before any change, so changes made below that re-enter
                // this method are ignored.
                runningEnsure[flow.Id] = flow.Id;
                try
                {
                    // Removal recorded by BeforeRemoveStep: the branch, its merge and all interior
                    // steps are deleted, and the predecessor is linked straight to the step that
                    // followed the merge.
                    if (removedBranch != null)
                    {
                        flow.RemoveStep(removedBranch);
                        flow.RemoveStep(removedMerge);
                        Array.ForEach(stepsInBranch, (step) => flow.RemoveStep(step));

                        // If either end of the gap is missing, no link is added. Any step left
                        // without inbound links is then pruned by the orphan pass below.
                        if (stepBeforeBranch != null && hookToStep != null)
                        {
                            flow.AddStepConnection(stepBeforeBranch, beforeStepPath, 42, hookToStep, 42, Array.Empty<StepConnectionWaypoint>());
                        }
                        // The pending-removal state is cleared so a later structure change on this
                        // thread does not repeat it.
                        removedBranch = null;
                        removedMerge = null;
                        stepsInBranch = null;
                        stepBeforeBranch = null;
                        hookToStep = null;
                        beforeStepPath = null;
                    }

                    // The affected step must be a branch that is still in the flow. This is the
                    // "branch just inserted" case: whatever the branch pointed to becomes the step
                    // after a new merge.
                    if (affectedStep?.WrappedStep is SimpleBranchStep && flow.Steps.FirstOrDefault(s => affectedStep.Id == s.Id) != null)
                    {
                        StepConnection[] branchOutbounds = flow.GetOutboundConnectionsFromStep(affectedStep);
                        // The branch's first current target becomes the continuation after the
                        // merge. If the branch had no target, a fresh "Done" end step is created
                        // instead.
                        FlowStep branchesEnd = branchOutbounds.FirstOrDefault()?.ToStep;
                        if (branchesEnd == null)
                        {
                            branchesEnd = new FlowStep(new EndStep("Done")) { Width = 23, Height = 42 };
                            flow.AddStep(branchesEnd);
                        }

                        if (branchOutbounds.IsNotEmpty())
                        {
                            // Old outgoing links are dropped so that every branch outcome can be
                            // sent to the merge.
                            Array.ForEach(branchOutbounds, (sc) => flow.RemoveStepConnection(sc));
                        }

                        // The merge stores the branch id. That id is how BeforeRemoveStep, this
                        // method and the layout pair a branch with its merge.
                        var merge = new FlowStep(new SimpleMergeStep(affectedStep.Id)) { Name = "Merge Process" };
                        flow.AddStep(merge);

                        // Each branch outcome initially leads straight to the merge, giving empty
                        // paths that the user can fill.
                        foreach (var outscenario in affectedStep.OutcomeScenarios)
                        {
                            flow.AddStepConnection(affectedStep, outscenario.ExitPointName, 42, merge, 42, Array.Empty<StepConnectionWaypoint>());
                        }

                        // The merge's "Done" outcome continues to whatever followed the branch
                        // before, or to the new end step.
                        flow.AddStepConnection(merge, "Done", 42, branchesEnd, 42, Array.Empty<StepConnectionWaypoint>());
                    }
                    else
                    {
                        // Otherwise every outcome of every step that has no outgoing link is given
                        // a target. A branch outcome goes to its merge. An outcome inside a branch
                        // goes to the enclosing branch's merge. Any other outcome gets a new end
                        // step.
                        foreach (var step in flow.Steps)
                        {
                            var outcomes = step.OutcomeScenarios.Select(scenario => scenario.ExitPointName).ToArray();
                            foreach (var outcome in outcomes)
                            {
                                if (flow.GetOutboundConnectionsFromStep(step, outcome).IsEmpty())
                                {
                                    // A branch path that was emptied, for example after its last
                                    // step was deleted, reconnects directly to the branch's own
                                    // merge.
                                    if (step.WrappedStep is SimpleBranchStep)
                                    {
                                        // find the corresponding merge step
                                        var merge = flow.Steps.FirstOrDefault(ms => ms.WrappedStep is SimpleMergeStep && (ms.WrappedStep as SimpleMergeStep).ForBranchStep == step.Id);
                                        if (merge != null)
                                        {
                                            flow.AddStepConnection(step, outcome, 42, merge, 42, Array.Empty<StepConnectionWaypoint>());
                                        }
                                    }
                                    else
                                    {
                                        // GetStepsBeforeStep is searched for the first branch
                                        // among the step's predecessors. Its merge closes the
                                        // dangling outcome, so the step stays inside that branch.
                                        var previousBranch = step.GetStepsBeforeStep()?.FirstOrDefault(s => s.Step?.WrappedStep is SimpleBranchStep)?.Step;
                                        if (previousBranch != null)
                                        {
                                            var m = flow.Steps.FirstOrDefault(s => s.WrappedStep is SimpleMergeStep ms && ms.ForBranchStep == previousBranch.Id);
                                            if (m != null)
                                            {
                                                flow.AddStepConnection(step, outcome, 42, m, 42, Array.Empty<StepConnectionWaypoint>());
                                            }
                                        }
                                        else
                                        {
                                            // End steps get unique outcome names "Done 1", "Done
                                            // 2" and so on. For example, if "Done 1" and "Done 2"
                                            // exist, the loop stops at "Done 3".
                                            int currentEndStepNameSuffix = 1;
                                            string currentName = "Done " + currentEndStepNameSuffix;
                                            var existingEndSteps = flow.GetStepsOfType(typeof(EndStep)).Select(ess => ess.WrappedStep).OfType<EndStep>().ToArray();
                                            while (existingEndSteps.Any(ee => ee.OutcomeName == currentName))
                                            {
                                                ++currentEndStepNameSuffix;
                                                currentName = "Done " + currentEndStepNameSuffix;
                                            }
                                            var endstep = new FlowStep(new EndStep(currentName));
                                            if (!IsFlowLayoutConstrained(flow))
                                            {
                                                endstep.Y = affectedStep.Y + affectedStep.HeightProxy + 100;
                                                string _;
                                                endstep.X = affectedStep.X + affectedStep.WidthProxy / 2 - outcomes.Length * 100 / 2 + ArrayUtilities.IndexOf(outcomes, outcome, (x, y) => x == y, out _) * 100;
                                            }

                                            endstep.ShapeSettings =
                                                endstep
                                                    .ShapeSettings; // to reset the shape settings. don't remove until we have moved to instances
                                            flow.AddStep(endstep);
                                            flow.AddStepConnection(step, outcome, 42, endstep, 42, Array.Empty<StepConnectionWaypoint>());
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Steps other than the start step that have no inbound links are removed
                    // together with their descendants. Passes repeat until one removes nothing,
                    // because a removal can leave further steps without inbound links.
                    bool removedOrphan;
                    do
                    {
                        removedOrphan = false;
                        foreach (var step in flow.Steps)
                        {
                            // The Contains check skips steps that RemoveRecursively already
                            // deleted earlier in the same pass.
                            if (flow.Steps.Contains(step) && !(step.WrappedStep is StartStep) && flow.GetInboundConnectionsFromStep(step).IsEmpty())
                            {
                                RemoveRecursively(flow, step);
                                removedOrphan = true;
                            }
                        }
                    } while (removedOrphan);
                }
                finally //make sure to do it no matter what so it won't hang the server in case of an error
                {
                    var ret = "";
                    // Releasing the guard lets the next structure change for this flow run the
                    // repair again.
                    runningEnsure.TryRemove(flow.Id, out ret);
                }
            }
        }

        /// <summary>
        /// In free layout, removing a link also deletes its target step if nothing else leads to
        /// it, unless that target is an end step. In constrained layout, EnsureStructure does this
        /// cleanup instead.
        /// </summary>
        public override void AfterLinkRemoved(FlowStep from, string fromPath, FlowStep to)
        {
            base.AfterLinkRemoved(from, fromPath, to);
            if (!IsFlowLayoutConstrained(to?.Flow))
            {
                // only remove the end if there are no other connections
                if (to?.Flow != null &&
                    !(to.WrappedStep is EndStep) &&
                    to.Flow.GetInboundConnectionsFromStep(to).IsEmpty())
                {
                    to.Flow.RemoveStep(to);
                }
            }
        }

        /// <summary>
        /// A context provider is offered only while the layout is constrained. It combines
        /// reflection over the flow with the FlowUnconstrainer property, so the designer can show a
        /// "Constrained Layout" switch.
        /// </summary>
        public IContextProvider GetContextProvider(Flow flow)
        {
            if (!IsFlowLayoutConstrained(flow))
            {
                return null;
            }

            var provider = new BlenderContextProvider();
            provider.AddProvider(new ReflectionContextProvider(flow));
            provider.AddProvider(new ReflectionContextProvider(new FlowUnconstrainer(flow)));
            return provider;
        }


        /// <summary>
        /// Wraps a flow so that its layout constraint appears as an editable bool property.
        /// </summary>
        private class FlowUnconstrainer
        {
            private readonly Flow flow;

            public FlowUnconstrainer(Flow flow)
            {
                this.flow = flow;
            }

            [PropertyClassification(10, "Constrained Layout", new[] { "Layout" })]
            public bool ConstrainedLayout
            {
                get
                {
                    return IsFlowLayoutConstrained(flow);
                }
                // Only false has any effect. It writes the flag and, if a designer session is
                // open, sends a reload notification so the editor reopens in free layout.
                // Assigning true leaves the flow unchanged.
                set
                {
                    if (!value)
                    {
                        flow.SetExtraData(LAYOUT_CONSTRAINED, false);
                        if (!string.IsNullOrWhiteSpace(flow.EditSessionId))
                        {
                            ClientEventsService.SendEvent(flow.EditSessionId, new FlowServiceReloadDesignerNotification(flow.Id));
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// The flow always declares exactly one output, "done". It carries the first defined
        /// output's data, or an empty description list when none is defined.
        /// </summary>
        public override TorveNor.Design.Flow.Mapping.OutcomeScenarioData[] GetDeclaredFlowOutputs(Flow f, TorveNor.Design.Flow.Mapping.OutcomeScenarioData[] definedOutputs)
        {
            return new[]
            {
                new OutcomeScenarioData("done", definedOutputs?.FirstOrDefault()?.OutputData ?? new DataDescription[0])
            };
        }

        #endregion

        #region Global Helpers

        /// <summary>
        /// Whatever outcome the run ended with, the result is renamed to "done" while its data
        /// pairs are kept, matching GetDeclaredFlowOutputs.
        /// </summary>
        public override ResultData ProcessFlowEnd(Flow f, ResultData proposedResult)
        {
            return new ResultData("done", proposedResult.ToDataPairs());
        }

        /// <summary>
        /// A null flow counts as unconstrained. Otherwise only a stored bool false unconstrains; a
        /// missing or non-bool value means constrained.
        /// </summary>
        private static bool IsFlowLayoutConstrained(Flow flow)
        {
            if (flow != null)
            {
                object flowConstraint = flow.GetExtraData(LAYOUT_CONSTRAINED);

                return !(flowConstraint is bool) || (bool)flowConstraint;
            }

            return false;
        }

        #endregion

        #region Update Flow Layout

        /// <summary>
        /// Layout is refreshed after load and after every step or link addition, so positions never
        /// go stale in the constrained view.
        /// </summary>
        public override void FlowLoaded(Flow flow)
        {
            base.FlowLoaded(flow);
            UpdateLayout(flow);
        }

        public override void OnLinkAdded(Flow flow, StepConnection connection)
        {
            base.OnLinkAdded(flow, connection);
            UpdateLayout(flow);
        }

        public override void AfterStepAdded(Flow flow, FlowStep step)
        {
            base.AfterStepAdded(flow, step);
            UpdateLayout(flow);
        }

        /// <summary>
        /// Sets a default background if none is set and resizes every step. In constrained mode it
        /// arranges the tree, then restyles the start step depending on whether the flow is nearly
        /// empty.
        /// </summary>
        private void UpdateLayout(Flow flow)
        {
            if (flow.FlowDesignerBackground == null)
            {
                flow.FlowDesignerBackground = (DesignerColor)"whitesmoke";
            }
            
            foreach (FlowStep step in flow.Steps)
            {
                SetConstrainedSize(step);
            }

            // Free layouts keep user positions. Only sizes and start-step styling are touched.
            if (IsFlowLayoutConstrained(flow))
            {
                UpdateConstrainedLayout(flow);
            }
            
            FlowStep startStep = flow.GetStepsOfType(typeof(StartStep))?.FirstOrDefault();

            // Two or fewer steps means the start step stands alone or with a single end step, so
            // the empty-flow name and colors are used.
            if (startStep != null && flow.Steps.Length <= 2)
            {
                if (startStep.Name != StartStepNameForEmptyFlow || startStep.ShapeSettings?.ShapeSettings?.BorderColor?.ColorName != "#00A5B4")
                {
                    startStep.Name = StartStepNameForEmptyFlow;

                    // The style is reapplied only when the name or border color differs from the
                    // target, so repeated layout passes do not rewrite settings that already
                    // match.
                    startStep.ShapeSettings = startStep.ShapeSettings.AlsoOrCreate<FlowStepShapeSettings>(
                        ss =>
                        {
                            ss.ShapeType = FlowStepShapeType.SimpleFlowShape;
                            ss.ShapeSettings = ss.ShapeSettings.AlsoOrCreate<FlowStepCustomShapeSettings>(
                                s =>
                                {
                                    s.BackgroundColor = "#FFFFFF";
                                    s.BorderColor = "#00A5B4";
                                });
                            ss.FontAttributes.AlsoOrCreate<FlowLabelAttributes>(
                                fa =>
                                {
                                    fa.LabelColor = "#00A5B4";

                                });
                        });
                }
            }
            else if (startStep != null)
            {
                // With more steps the regular start-step name and color scheme apply, under the
                // same check against the current name and border color.
                if (startStep.Name != StartStepName || startStep.ShapeSettings?.ShapeSettings?.BorderColor?.ColorName != "#8075FF")
                {
                    startStep.Name = StartStepName;

                    startStep.ShapeSettings = startStep.ShapeSettings.AlsoOrCreate<FlowStepShapeSettings>(
                        ss =>
                        {
                            ss.ShapeType = FlowStepShapeType.SimpleFlowShape;
                            ss.ShapeSettings = ss.ShapeSettings.AlsoOrCreate<FlowStepCustomShapeSettings>(
                                s =>
                                {
                                    s.BackgroundColor = "#8075FF";
                                    s.BorderColor = "#8075FF";
                                });
                            ss.FontAttributes.AlsoOrCreate<FlowLabelAttributes>(
                                fa =>
                                {
                                    fa.LabelColor = "#8075FF";
                                });
                        });
                }
            }
        }

        
        // constrained implementation
        private static void SetConstrainedSize(FlowStep step)
        {
            // Non-end steps are given the fixed 268 by 68 size in the simple flow shape. The size
            // is written to the shape settings, the real size and the proxy size together, so
            // rendering and layout measure the same box.
            if (!(step.WrappedStep is EndStep) && step.WidthProxy != 268 && step.HeightProxy != 68)
            {
                var settings = step.ShapeSettings ?? new FlowStepShapeSettings(step);
                settings.ShapeType = FlowStepShapeType.SimpleFlowShape;
                step.WidthProxy = step.Width = (settings.Width = 268).Value;
                step.HeightProxy = step.Height = (settings.Height = 68).Value;
                step.ShapeSettings = settings;
            }
        }


        /// <summary>
        /// Mutable node of the layout tree built from the start step. Widths are horizontal extents
        /// of whole subtrees; FirstChildOffset is where the first child's subtree begins relative
        /// to this node's center.
        /// </summary>
        private class FlowStepTreeNode
        {
            public readonly FlowStep Step;
            /// <summary>
            /// Width of the subtree under this node, always at least the step's own WidthProxy. It
            /// is filled in by ComputeNodeOffsets.
            /// </summary>
            public int TotalWidth;
            public FlowStepTreeNode[] Children;
            public readonly int Level;
            /// <summary>
            /// Gap left after this subtree before the next sibling's subtree begins.
            /// </summary>
            public int PaddingRight;
            public int FirstChildOffset;
            /// <summary>
            /// Outcome of the parent step that led to this node; null for the root.
            /// </summary>
            public readonly string FromPath;

            public FlowStepTreeNode(FlowStep step, FlowStepTreeNode[] children, string fromPath, int level)
            {
                Step = step;
                TotalWidth = 0;
                Children = children;
                Level = level;
                PaddingRight = 0;
                FirstChildOffset = 0;
                FromPath = fromPath;
            }

            /// <summary>
            /// Derived from the first-child offset. A leaf keeps offset 0, so its LeftWidth is 0
            /// and its RightWidth is its whole width.
            /// </summary>
            public int LeftWidth => -FirstChildOffset;
            public int RightWidth => TotalWidth - LeftWidth;

            /// <summary>
            /// The deepest node in this subtree, found by comparing each child's own deepest level.
            /// When that comparison yields nothing, the node itself is used.
            /// </summary>
            public FlowStepTreeNode MaxLevel => Children.FindMax((a, b) => a.MaxLevel.Level - b.MaxLevel.Level)?.MaxLevel ?? this;
        }

        /// <summary>
        /// Builds a tree from the start step, computes subtree widths bottom-up and then assigns X
        /// and Y top-down, centered at 0. Afterwards every link's ports are chosen by outcome
        /// position and its waypoints are cleared.
        /// </summary>
        private static void UpdateConstrainedLayout(Flow flow)
        {
            // Post-order pass: children are measured first, because the parent's offset and width
            // depend on their TotalWidth and LeftWidth.
            void ComputeNodeOffsets(FlowStepTreeNode root)
            {
                FlowStepTreeNode[] children = root.Children;
                foreach (var child in children)
                {
                    ComputeNodeOffsets(child);
                }

                int firstChildOffset = 0;

                // The first child's offset depends on the number of children. For one child it
                // depends on which of two exits it hangs from. For two children a gap of at least
                // 75 is kept. With three or more, 75 is placed between each pair and the row is
                // centered.
                switch (children.Length)
                {
                    case 0:
                        break;
                    case 1:
                        string[] exitPoints = root.Step.OutcomeScenarios?.Select(s => s.ExitPointName).ToArray() ?? new string[0];

                        // A lone child under a two-outcome step is shifted toward the side of the
                        // exit it came from. The first exit places it using a negative margin of
                        // half the parent width plus 25; the other exit uses the positive margin.
                        if (exitPoints.Length == 2)
                        {
                            if (exitPoints[0] == children[0].FromPath)
                            {
                                var leftMargin = -(root.Step.WidthProxy / 2 + 25);
                                firstChildOffset = -(children[0].TotalWidth / 2 + leftMargin);
                            }
                            else
                            {
                                var rightMargin = (root.Step.WidthProxy / 2 + 25);
                                firstChildOffset = (children[0].TotalWidth / 2 + rightMargin);
                            }
                        }
                        else
                        {
                            // Any other lone child is centered under its parent.
                            firstChildOffset = -children[0].LeftWidth;
                        }

                        break;
                    // The two children are aimed at points half the parent width plus 25 to the
                    // left and right. For a 268-wide parent that is ±159.
                    case 2:
                    {
                        var left = children[0];
                        var right = children[1];
                        var positiveOffset = root.Step.WidthProxy / 2 + 25;
                        var negativeOffset = -positiveOffset;

                        // Space between the left subtree's right edge and the right subtree's left
                        // edge. For two 268-wide leaves it is 318 − 268 = 50, which is below 75,
                        // so each side moves out by (75 − 50) / 2 = 12, giving offsets of ±171 and
                        // a margin of 75.
                        var childrenMargin = positiveOffset - negativeOffset - (left.RightWidth + right.LeftWidth);
                        if (childrenMargin < 75)
                        {
                            var move = (75 - childrenMargin) / 2;
                            negativeOffset -= move;
                            positiveOffset += move;
                            childrenMargin = 75;
                        }

                        left.PaddingRight = childrenMargin;
                        right.PaddingRight = 0;

                        // The left subtree starts at its target center minus its LeftWidth.
                        firstChildOffset = negativeOffset - left.LeftWidth;
                        children[0] = left;
                        children[1] = right;
                        break;
                    }
                    default:
                        // All children but the last get a 75 gap after them, and the row is
                        // centered. For three 268-wide leaves the total is 3·268 + 150 = 954, so
                        // the first child starts at −477.
                        for (int i = 0; i < children.Length - 1; i++)
                        {
                            FlowStepTreeNode step = children[i];
                            step.PaddingRight = 75;
                            children[i] = step;
                        }

                        firstChildOffset = -children.Sum(x => x.TotalWidth + x.PaddingRight) / 2;

                        break;
                }

                // A node is as wide as its children's row including gaps, but never narrower than
                // its own step.
                root.TotalWidth = Math.Max(children.Sum(x => x.TotalWidth + x.PaddingRight), root.Step.WidthProxy);
                root.FirstChildOffset = firstChildOffset;
            }


            // Places the node's step centered on centerX at top. It then walks its children left
            // to right from centerX + FirstChildOffset, centering each one at its left edge plus
            // its LeftWidth, one row lower.
            FlowStepTreeNode LayoutNodeTree(FlowStepTreeNode node, int centerX, int top, int levelHeight)
            {
                node.Step.Y = top;
                node.Step.X = centerX - (node.Step.WidthProxy / 2);

                int currLeftEdge = centerX + node.FirstChildOffset;

                // Each row sits below the previous one by the tallest step height in the flow plus
                // 100, so all rows are evenly spaced.
                top += levelHeight + 100;

                var children = node.Children ?? new FlowStepTreeNode[0];
                foreach (var subTree in children)
                {
                    LayoutNodeTree(subTree, currLeftEdge + subTree.LeftWidth, top, levelHeight);
                    // The next sibling starts after this subtree's width plus its right padding.
                    currLeftEdge += subTree.TotalWidth + subTree.PaddingRight;
                }

                return node;
            }


            // Builds the layout tree. An ordinary step gets one child per next step, but paths
            // into a merge are left out. A branch gets one subtree per path, and its matching
            // merge is attached below the deepest node of those paths, so the merge row sits under
            // the longest path.
            FlowStepTreeNode BuildTree(FlowStep step, string fromPath, int level)
            {
                string[] allpaths = step.OutcomeScenarios?.Select(os => os.ExitPointName).ToArray() ?? new string[0];

                if (step.WrappedStep is SimpleBranchStep)
                {
                    // Each branch outcome gives either a real subtree or a null placeholder, used
                    // when the path is empty or goes straight into a merge. Placeholders are
                    // dropped when the node is built.
                    var subTrees = allpaths.SelectMany(o =>
                    {
                        FlowStep[] outboundSteps = flow.GetNextSteps(step, o);
                        return (outboundSteps?.Length ?? 0) < 1 || outboundSteps?[0].WrappedStep is SimpleMergeStep
                            ? new[] { (o, null as FlowStepTreeNode) }
                            : outboundSteps?.Select(n => (o, BuildTree(n, o, level + 1)));
                    }).ToArray();
                    // Finds the deepest node across all branch paths, with its level. It stays (0,
                    // null) when every path is empty.
                    var maxLevel = subTrees.Aggregate((0, (FlowStepTreeNode) null), (orig, current) =>
                    {
                        int currentLevel = current.Item2?.MaxLevel.Level ?? 0;
                        return orig.Item1 >= currentLevel ? orig : (currentLevel, current.Item2?.MaxLevel);
                    });
                    
                    // The matching merge is found by following first outcomes from the branch.
                    // Nested branches raise the counter and their merges lower it, so only a merge
                    // reached at depth zero ends the walk.
                    FlowStep finalizePoint = flow.GetNextSteps(step, step.OutcomeScenarios?.FirstOrDefault()?.ExitPointName)?.FirstOrDefault();
                    int nestLevel = 0;
                    while (finalizePoint != null && (nestLevel != 0 || !(finalizePoint.WrappedStep is SimpleMergeStep)))
                    {
                        if (finalizePoint.WrappedStep is SimpleBranchStep)
                        {
                            nestLevel++;
                        }
                        else if (finalizePoint.WrappedStep is SimpleMergeStep)
                        {
                            nestLevel--;
                        }

                        finalizePoint = flow.GetNextSteps(finalizePoint, finalizePoint.OutcomeScenarios?.FirstOrDefault()?.ExitPointName)?.FirstOrDefault();
                    }

                    var paddingRight = 75;
                    // The last subtree gets no right padding and the others get 75, which
                    // ComputeNodeOffsets may later change.
                    var foundRoot = new FlowStepTreeNode(step, subTrees.Where(s => s.Item2 != null).Select((s, index) => s.Item2.Also(nd => nd.PaddingRight = index >= subTrees.Length - 1 ? 0 : paddingRight)).ToArray(), fromPath, level);

                    // The merge subtree becomes the only child of the deepest path node, or of the
                    // branch itself when all paths are empty. Any existing children of that node
                    // are replaced.
                    if (finalizePoint?.WrappedStep is SimpleMergeStep)
                    {
                        (maxLevel.Item2 ?? foundRoot).Children = new[]
                        {
                            BuildTree(finalizePoint, (maxLevel.Item2 ?? foundRoot).Step.OutcomeScenarios?.FirstOrDefault()?.ExitPointName, maxLevel.Item1 + 1)
                        };
                    }

                    return foundRoot;
                }
                else
                {
                    var outcomes = new List<FlowStepTreeNode>();

                    foreach (string outcome in allpaths)
                    {
                        var possibleNexts = flow.GetNextSteps(step, outcome);

                        // A next-step list that is exactly one merge is skipped. The merge is
                        // placed by its branch, which avoids placing it once for each path.
                        if (possibleNexts != null && (possibleNexts.Length != 1 || !(possibleNexts[0].WrappedStep is SimpleMergeStep)))
                        {
                            outcomes.AddRange(possibleNexts.Select(c => BuildTree(c, outcome, level + 1)));
                        }
                        
                    }

                    return new FlowStepTreeNode(step, outcomes.ToArray(), fromPath, level);
                }
            }

            FlowStep startStep = flow.GetStepsOfType(typeof(StartStep))?.FirstOrDefault();

            if (startStep != null)
            {
                // Row height comes from the tallest HeightProxy among all steps, and the root is
                // centered at X 0, Y 0.
                LayoutNodeTree(BuildTree(startStep, null, 0).Also(ComputeNodeOffsets), 0, 0, flow.Steps.Max(s => s.HeightProxy));

                foreach (var link in flow.StepConnections)
                {
                    // For multi-outcome steps the source port follows the outcome's position: the
                    // first outcome uses port 3, the last port 1, and any middle outcome port 2.
                    // An outcome name that is not found also gets port 3.
                    if (link.FromStep.OutcomeScenarios.Length > 1)
                    {
                        var indexOfOutcome = link.FromStep.OutcomeScenarios.Select(s => s.ExitPointName).ToList().IndexOf(link.FromOutcomeName);
                        if (indexOfOutcome <= 0)
                        {
                            link.FromPortNumber = 3;
                        }
                        else if (indexOfOutcome >= link.FromStep.OutcomeScenarios.Length - 1)
                        {
                            link.FromPortNumber = 1;
                        }
                        else
                        {
                            link.FromPortNumber = 2;
                        }
                        
                        // allow wiring back to beginning of branch
                        if (link.ToStep.WrappedStep is SimpleMergeStep)
                        {
                            // Links into a merge enter on the same port number when it is 1 or 3,
                            // so side paths can run back into the merge from the side. All other
                            // targets use port 0.
                            link.ToPortNumber = link.FromPortNumber is 1 or 3 ? link.FromPortNumber : 0;
                        }
                        else
                        {
                            link.ToPortNumber = 0;
                        }
                    }
                    else
                    {
                        link.FromPortNumber = 2;

                        link.ToPortNumber = 0;
                    }

                    // Waypoints are cleared and closest-port routing is turned off, so links
                    // follow the fixed ports over the new positions.
                    link.HWaypoints = link.Waypoints = null;
                    link.ConnectClosestPorts = false;
                }
            }
        }
        #endregion
    }
}
